/*
 * Prepares a ground piece for the level editor in Awake, so the setup is in place before its
 * Start, and stores its rotation and scale in the level file. In editor mode outside simulation it
 * adds a trigger BoxCollider if none exists. A new piece then gets a MoveComponent and a PrefabID
 * path, while an already set-up piece is moved to z = -7. Clone copies the same two transform
 * values onto the copy.
 */
using UnityEngine;
using System.Globalization;
using System.IO;

public class GroundElement : BaseElement
{
    public override void RegisterElement()
    {
        
    }


    public override void Start()
    {
        
    }

    public void Awake()
    {      
        if (ProjectConfig.IsLevelEditor && !ProjectConfig.IsLevelEditorSimulation)
        {
            if (gameObject.GetComponent<BoxCollider>() == null)
            {
                BoxCollider col = gameObject.AddComponent<BoxCollider>();
                // A trigger collider gives the piece bounds without physical collision response.
                col.isTrigger = true;
            }
            
            if (gameObject.GetComponent<MoveComponent>() == null)
            {
                gameObject.AddComponent<MoveComponent>();

                PrefabID prefabID = gameObject.AddComponent<PrefabID>();
                prefabID.Prefab_ID = "GameElements/Ground/" + name;
            }
            else
            {
                Vector3 pos = gameObject.transform.position;
                pos.z = -7f;
                gameObject.transform.position = pos;
            }
        }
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
        writer.WriteLine("<GroundElement>");
        // Six invariant-culture lines go between GroundElement tags: rotation x, y, z in degrees,
        // then scale x, y, z. A piece at rotation (0, 0, 90) and scale (2, 1, 1) writes 0, 0, 90,
        // 2, 1, 1.
        writer.WriteLine(((decimal)transform.eulerAngles.x).ToString(CultureInfo.InvariantCulture));
        writer.WriteLine(((decimal)transform.eulerAngles.y).ToString(CultureInfo.InvariantCulture));
        writer.WriteLine(((decimal)transform.eulerAngles.z).ToString(CultureInfo.InvariantCulture));
        writer.WriteLine(((decimal)transform.localScale.x).ToString(CultureInfo.InvariantCulture));
        writer.WriteLine(((decimal)transform.localScale.y).ToString(CultureInfo.InvariantCulture));
        writer.WriteLine(((decimal)transform.localScale.z).ToString(CultureInfo.InvariantCulture));
        writer.WriteLine("</GroundElement>");
    }

    public override void DeserializeComponentData(TextReader reader)
    {        
        base.DeserializeComponentData(reader);
        // Skips the opening tag; the six reads follow the write order and the last ReadLine
        // consumes the closing tag.
        reader.ReadLine();

        ParamsObject paramsObj = DataLoader.GetOrCreateParamObject();


        float rotX = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        float rotY = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        float rotZ = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        
        float scaleX = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        float scaleY = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        float scaleZ = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        reader.ReadLine();

        transform.eulerAngles = new Vector3(rotX, rotY, rotZ);
        transform.localScale = new Vector3(scaleX, scaleY, scaleZ);
    }
}
