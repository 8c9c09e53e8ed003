/*
 * Sets up a grass piece for either the level editor or play, then picks its texture band from its
 * name. In editor mode outside simulation, a new piece gets a MoveComponent and a PrefabID with
 * its resource path, while a piece that already has a MoveComponent is moved to z = -8. Outside
 * the editor its BoxCollider is removed. Only scale is saved, as three lines between GrassElement
 * tags.
 */
using UnityEngine;
using System.Globalization;
using System.IO;

public class GrassElement : BaseElement 
{
    public override void RegisterElement()
    {
        
    }


    public override void Start()
    {
        if (ProjectConfig.IsLevelEditor && !ProjectConfig.IsLevelEditorSimulation)
        {
            if (gameObject.GetComponent<MoveComponent>() == null)
            {
                gameObject.AddComponent<MoveComponent>();

                PrefabID prefabID = gameObject.AddComponent<PrefabID>();
                prefabID.Prefab_ID = "GameElements/Grass/" + name;
            }
            else
            {
                Vector3 pos = gameObject.transform.position;
                pos.z = -8f;
                gameObject.transform.position = pos;
            }
        }
        else
        {
            Destroy(gameObject.GetComponent<BoxCollider>());
        }

        UpdateUVMapping();
    }

    private void UpdateUVMapping()
    {
        float u = 0f;
        // The name picks a quarter of the texture height. The checks run in order, so "-1" wins
        // over the later ones, and a name with none of them gets 0, like "-4".
        if (name.Contains("-1"))
        {
            u = 0.75f;
        }
        else if (name.Contains("-2"))
        {
            u = 0.5f;
        }
        else if (name.Contains("-3"))
        {
            u = 0.25f;
        }
        else if (name.Contains("-4"))
        {
            u = 0.0f;
        }
        
        MeshFilter mesh = renderer.GetComponent<MeshFilter>();
        // MeshFilter.mesh gives this object its own mesh instance, so the new UVs do not touch
        // other pieces using the same asset.
        Vector2[] uv = mesh.mesh.uv;
        Vector2[] newUV = new Vector2[uv.Length];
        
        for (int i = 0; i < uv.Length; i++)
        {
            newUV[i] = uv[i];

            // Vertices whose v rounds to 0 move to the band's bottom and those rounding to 1 to
            // its top: for "-2", u = 0.5, so v goes from 0 to 0.5 and from 1 to 0.75.
            if (Mathf.RoundToInt(uv[i].y) == 0)
            {
                newUV[i].y = u;
            }
            if (Mathf.RoundToInt(uv[i].y) == 1)
            {
                newUV[i].y = u + 0.25f;
            }
        }
        
        mesh.mesh.uv = newUV;
    }
    
    public override void Clone(BaseElement elem)
    {
        base.Clone(elem);
        elem.gameObject.transform.localScale = this.transform.localScale;
        elem.gameObject.transform.eulerAngles = this.transform.eulerAngles;
    }

    public override void SerializeComponentData(TextWriter writer)
    {
        base.SerializeComponentData(writer);
        writer.WriteLine("<GrassElement>");
        // The float goes through decimal so the text never uses exponent notation, and invariant
        // culture keeps '.' as the separator.
        writer.WriteLine(((decimal)transform.localScale.x).ToString(CultureInfo.InvariantCulture));
        writer.WriteLine(((decimal)transform.localScale.y).ToString(CultureInfo.InvariantCulture));
        writer.WriteLine(((decimal)transform.localScale.z).ToString(CultureInfo.InvariantCulture));
        writer.WriteLine("</GrassElement>");
    }

    public override void DeserializeComponentData(TextReader reader)
    {
        base.DeserializeComponentData(reader);
        // Skips the opening tag; the three reads follow the write order and the last ReadLine
        // consumes the closing tag.
        reader.ReadLine();

        ParamsObject paramsObj = DataLoader.GetOrCreateParamObject();

        float scaleX = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        float scaleY = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        float scaleZ = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        reader.ReadLine();

        transform.localScale = new Vector3(scaleX, scaleY, scaleZ);

    }
}
