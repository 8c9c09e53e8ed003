/*
 * Defines a static hazard whose only saved state is its rotation. SerializeComponentData writes a
 * tagged block of three Euler angles, and DeserializeComponentData reads them back while skipping
 * fields that older level versions stored. RegisterElement has an empty body and does not call the
 * base. Start flattens z to 0 and sets the draw depth. In the level editor without simulation,
 * Start also adds editing components and a trigger box, and parents the object under
 * "PlatformsContainer".
 */
using UnityEngine;

using System.Globalization;
using System.IO;

public class DangerPostElement : BaseElement
{
    public OTSprite mySprite;

    public override void RegisterElement()
    {
    }

    public override void SerializeComponentData(TextWriter writer)
    {
        base.SerializeComponentData(writer);

        writer.WriteLine("<DangerPostElement>");

        // Casting to decimal writes plain digits, and the invariant culture writes a dot
        // separator, which matches the invariant float.Parse used on load.
        writer.WriteLine(((decimal)transform.eulerAngles.x).ToString(CultureInfo.InvariantCulture));
        writer.WriteLine(((decimal)transform.eulerAngles.y).ToString(CultureInfo.InvariantCulture));
        writer.WriteLine(((decimal)transform.eulerAngles.z).ToString(CultureInfo.InvariantCulture));

        writer.WriteLine("</DangerPostElement>");
    }

    public override void DeserializeComponentData(TextReader reader)
    {
        base.DeserializeComponentData(reader);

        ParamsObject par = DataLoader.GetOrCreateParamObject();

		// Files before version 3 have no block here, so nothing is read and the rotation stays as
		// it was.
		if (par.mCurrentLevelVersion >= 3)
		{
			reader.ReadLine(); //<someelement>

			// Versions 3 to 11 also stored a position after the tag; those three lines are read
			// and discarded.
			if (par.mCurrentLevelVersion < 12)
			{
				reader.ReadLine(); //position x
				reader.ReadLine(); //position y
				reader.ReadLine(); //position z
			}

			float rotationX = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
			float rotationY = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
			float rotationZ = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);

			reader.ReadLine(); //</someelement>

			transform.eulerAngles = new Vector3(rotationX, rotationY, rotationZ);
		}
    }


    public override void Start()
    {
        base.Start();

        // Keeps x and y and forces z to 0.
        transform.position = new Vector3(mTransform.position.x, mTransform.position.y, 0.0f);

        mySprite.depth = 9;

        if (ProjectConfig.IsLevelEditor && !ProjectConfig.IsLevelEditorSimulation)
        {
            // The components are added only when MoveComponent is missing, so an object that
            // already has one is left as is. The PrefabID path is built from the object's name.
            if (gameObject.GetComponent<MoveComponent>() == null)
            {
                gameObject.AddComponent<MoveComponent>();

                PrefabID p = gameObject.AddComponent<PrefabID>();
                p.Prefab_ID = "LevelEditor/Elements/Misc/" + name;
            }

            if (gameObject.GetComponent<BoxCollider>() == null)
            {
                // The trigger box takes the sprite's local x and y scale, with a depth of 1.
                BoxCollider c = gameObject.AddComponent<BoxCollider>();
                c.isTrigger = true;
                c.size = new Vector3(
                    mySprite.transform.localScale.x,
                    mySprite.transform.localScale.y,
                    1.0f);
            }

            if (mTransform.parent == null)
            {
                mTransform.parent = GameObject.Find("PlatformsContainer").transform;
            }
        }
    }
}
