/*
 * Defines a path-following hazard that calls the player's EnterDangerTrigger while a
 * "Player"-tagged collider stays in its trigger and the element is active. Beyond the base data,
 * it saves its rotation and two optional decorations, bolt and pacifier, each with an offset.
 * DeserializeComponentData must read lines in the same order SerializeComponentData writes them,
 * and it adds version checks for older levels. SetupSprites takes frames from the "Legume"
 * container and deactivates disabled decorations. UpdateElement and SetSpritesPosition keep the
 * body and decoration sprites following the transform while it moves.
 */
using UnityEngine;

using System.Globalization;
using System.IO;

public class DangerousElement : MovingElement
{
    public OTSprite mySprite;
    public string mySpriteName;

    /// <summary>
    /// Each flag decides whether its decoration is saved with an offset, shown, and repositioned.
    /// </summary>
    public bool IsBolted;
    public bool IsSucked;
    public OTSprite myBoltSprite;
    public OTSprite myPacifierSprite;
    public string myBoltSpriteName = "bolt nut_01";
    public string myPacifierSpriteName = "suce-cactus_01";
    /// <summary>
    /// Offsets are added to the element's 2D position to place each decoration.
    /// </summary>
    public Vector2 myBoltSpriteOffset = Vector2.zero;
    public Vector2 myPacifierSpriteOffset = Vector2.zero;
    
    public override void RegisterElement()
    {
        GameController.Instance.RegisterElementScript(ElementType.DangerousElement, this, this.gameObject.GetInstanceID());
    }

    public override void SerializeComponentData(TextWriter writer)
    {
        base.SerializeComponentData(writer);

        writer.WriteLine("<DangerousElement>");

        writer.WriteLine(((decimal)transform.eulerAngles.x).ToString(CultureInfo.InvariantCulture));
        writer.WriteLine(((decimal)transform.eulerAngles.y).ToString(CultureInfo.InvariantCulture));
        writer.WriteLine(((decimal)transform.eulerAngles.z).ToString(CultureInfo.InvariantCulture));

        // WriteLine(bool) writes "True" or "False", which bool.Parse accepts on load.
        writer.WriteLine(IsBolted);
        // The offset lines are written only when the flag is set; the reader depends on this to
        // know how many lines follow.
        if (IsBolted)
        {
            writer.WriteLine(((decimal)myBoltSpriteOffset.x).ToString(CultureInfo.InvariantCulture));
            writer.WriteLine(((decimal)myBoltSpriteOffset.y).ToString(CultureInfo.InvariantCulture));
        }

        writer.WriteLine(IsSucked);
        if (IsSucked)
        {
            writer.WriteLine(((decimal)myPacifierSpriteOffset.x).ToString(CultureInfo.InvariantCulture));
            writer.WriteLine(((decimal)myPacifierSpriteOffset.y).ToString(CultureInfo.InvariantCulture));
        }

        writer.WriteLine("</DangerousElement>");
    }

    public override void DeserializeComponentData(TextReader reader)
    {
        base.DeserializeComponentData(reader);

        reader.ReadLine(); //<DangerousElement>

        ParamsObject par = DataLoader.GetOrCreateParamObject();

        // Levels before version 2 stored a position before the rotation; it is parsed and
        // discarded.
        if (par.mCurrentLevelVersion < 2)
        {
            float xx = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
            float yy = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
            float zz = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        }

        float rotationX = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        float rotationY = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        float rotationZ = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);


        // Version 14 added the bolt flag, and version 15 added the offsets and the pacifier flag.
        // For a version 14 file, the bolt offset keeps its current value. Below version 15,
        // IsSucked is not assigned and keeps whatever the object already had.
        if (par.mCurrentLevelVersion >= 14)
        {
            IsBolted = bool.Parse(reader.ReadLine());
        }
        else
        {
            IsBolted = false;
        }
        if (par.mCurrentLevelVersion >= 15)
        {
            if (IsBolted)
            {
                myBoltSpriteOffset.x = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
                myBoltSpriteOffset.y = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
            }

            IsSucked = bool.Parse(reader.ReadLine());
            if (IsSucked)
            {
                myPacifierSpriteOffset.x = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
                myPacifierSpriteOffset.y = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
            }
        }

        reader.ReadLine(); //</DangerousElement>

        // The rotation is applied only after the closing tag is consumed.
        transform.eulerAngles = new Vector3(rotationX, rotationY, rotationZ);
    }
    protected override void SetupSprites()
    {
        mySprite.spriteContainer = OT.ContainerByName("Legume");
        mySprite.frameIndex = OT.ContainerByName("Legume").GetFrameIndex(mySpriteName);
        // The bolt, body and pacifier use depths 7, 8 and 9, giving each a distinct draw layer.
        mySprite.depth = 8;

        if (IsBolted)
        {
            myBoltSprite.spriteContainer = OT.ContainerByName("Legume");
            myBoltSprite.frameIndex = OT.ContainerByName("Legume").GetFrameIndex(myBoltSpriteName);
            myBoltSprite.depth = 7;
            myBoltSprite.SetLogicalPosition(true, (Vector2)transform.position + myBoltSpriteOffset);
        }
        else
        {
            // A disabled decoration is turned off together with its children instead of being set
            // up.
            myBoltSprite.gameObject.SetActiveRecursively(false);
        }

        if (IsSucked)
        {
            myPacifierSprite.spriteContainer = OT.ContainerByName("Legume");
            myPacifierSprite.frameIndex = OT.ContainerByName("Legume").GetFrameIndex(myPacifierSpriteName);
            myPacifierSprite.depth = 9;
            myPacifierSprite.SetLogicalPosition(true, (Vector2)transform.position + myPacifierSpriteOffset);
        }
        else
        {
            myPacifierSprite.gameObject.SetActiveRecursively(false);
        }
    }

    public override bool IsUpdatable()
    {
        // Only elements with more than one waypoint are updated.
        return IsMovingObject();
    }

    public override void UpdateElement()
    {
        base.UpdateElement();

        if (IsCurrentlyMoving())
        {
            // Passing false lets SetSpritesPosition skip the repositioning for single-waypoint
            // elements.
            SetSpritesPosition(false);
        }
    }

    public void OnTriggerStay(Collider other)
    {
        // The frame is reassigned on every stay call, before the active check, so this happens
        // even when the element is inactive.
        mySprite.frameIndex = OT.ContainerByName("Legume").GetFrameIndex(mySpriteName);

        if (mIsActive)
        {
            if (other.tag == "Player")
            {
                GameController.Instance.Player.EnterDangerTrigger();
            }
        }
    }

    protected override void SetSpritesPosition(bool AtInit)
    {
        // At init the sprites are always placed; afterwards only path-following elements move
        // them. The decorations always pass true.
        if (AtInit || IsMovingObject())
        {
            Vector2 pos = mTransform.position;
            mySprite.SetLogicalPosition(AtInit, pos);

            if (IsBolted)
            {
                myBoltSprite.SetLogicalPosition(true, pos + myBoltSpriteOffset);
            }
            if (IsSucked)
            {
                myPacifierSprite.SetLogicalPosition(true, pos + myPacifierSpriteOffset);
            }
        }
    }

    public override void Start()
    {
        base.Start();
    }
}
