/*
 * A tutorial marker element that can be linked to another BaseElement, around which it draws a red
 * wire sphere in the editor. Start runs its own setup instead of base.Start: it registers the
 * element, records the initial position, places the sprite and parents to PlatformsContainer when
 * the element has no parent. In the level editor outside simulation, it also adds a PrefabID and
 * removes any MoveComponent. Serialization stores the tuto ID and IsOnElement, and deserializing
 * also keeps the highest ID seen in a static field. Reset restores only the position and the
 * sprite.
 */
using UnityEngine;
using System.IO;

public class TutoBaseElement : BaseElement
{
	public BaseElement myTutorialLinkedElement = null;
	public OTSprite mySprite = null;

	public bool IsOnElement = true; // Special offset

	// Tuto id & associated trigger
	public int myTutoID = -1;
	protected bool mIsConditionOK = true;


    /// <summary>
    /// Shared by every instance; starts at -1 and is raised to the largest myTutoID deserialized so
    /// far.
    /// </summary>
    private static int TutoLastID = -1;

    public override void RegisterElement()
    {
        GameController.Instance.RegisterElementScript<TutoBaseElement>(ElementType.TutoElement, this, gameObject.GetInstanceID());
    }

    public override bool IsUpdatable()
    {
        return true;
    }

    public override void Start()
    {		
        RegisterElement();
        mTransform = gameObject.transform;
        mInitPosition = mTransform.position;

        SetupSprites();
        SetSpritesPosition(true);

        if (mTransform.parent == null)
        {
            mTransform.parent = GameObject.Find("PlatformsContainer").transform;
        }

        // Level Designer - Prefab_ID
        if (ProjectConfig.IsLevelEditor && !ProjectConfig.IsLevelEditorSimulation)
        {
            if (gameObject.GetComponent<PrefabID>() == null)
            {
                PrefabID prefabID = gameObject.AddComponent<PrefabID>();
                // The prefab path is built from the GameObject's name.
                prefabID.Prefab_ID = "LevelEditor/Elements/Misc/" + this.name;
            }
            if (gameObject.GetComponent<MoveComponent>() != null)
            {
                LevelDesignerInit.RemoveComponents(gameObject.GetComponent<MoveComponent>());
                Destroy(gameObject.GetComponent<MoveComponent>());
            }
        }
    }
	
    /// <summary>
    /// Left empty, so base Initialize does not run for tutorial elements.
    /// </summary>
    public override void Initialize()
    {		
    }
	
	public virtual void SetLinkedElement(BaseElement Element)
	{
		myTutorialLinkedElement = Element;
	}

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        if (myTutorialLinkedElement != null)
        {
            Gizmos.DrawWireSphere(myTutorialLinkedElement.transform.position, 2);
        }
    }
	
	public override void SerializeComponentData(System.IO.TextWriter writer)
	{
        base.SerializeComponentData(writer);
        writer.WriteLine("<TutoElement>");
		writer.WriteLine(myTutoID);
        // A bool writes as "True" or "False", which bool.Parse in DeserializeComponentData
        // accepts.
        writer.WriteLine(IsOnElement);
        writer.WriteLine("</TutoElement>");
	}
	
	public override void DeserializeComponentData(System.IO.TextReader reader)
	{
		base.DeserializeComponentData(reader);
        reader.ReadLine();
        myTutoID = int.Parse(reader.ReadLine());
        IsOnElement = bool.Parse(reader.ReadLine());
        reader.ReadLine();

        if (TutoLastID < myTutoID)
            TutoLastID = myTutoID;
	}

    public override void Reset()
    {
        // mTransform is assigned in Start, so it is null if Reset runs before that.
        if (mTransform != null)
        {
            mTransform.position = mInitPosition;           
        }
        SetSpritesPosition(true);
    }

    protected override void SetSpritesPosition(bool AtInit)
    {
        if (mySprite != null)
        {
            mySprite.SetLogicalPosition(AtInit, mTransform.position);
        }
    }

    /// <summary>
    /// Always positions the sprite with AtInit set to true.
    /// </summary>
    public override void MoveSprites()
    {
        SetSpritesPosition(true);
    }
}
