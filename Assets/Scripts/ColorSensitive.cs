/*
 * Switches an element's collider and movement on or off, depending on whether its color matches
 * the player's. Grey elements are never touched. Changes only apply in play mode or during a level
 * editor simulation. Awake registers the element with ColorManager during play, and subclasses can
 * override the specific actions.
 */
using UnityEngine;
public class ColorSensitive : ColorWearerBase {

    public bool IsColorActive = true;

	public override void RegisterElement()
    {
        GameController.Instance.RegisterElementScript<ColorSensitive>(ElementType.ColorSensitive, this, gameObject.GetInstanceID());
    }
	
	/// <summary>
	/// Registration is skipped in the editor and when no ColorManager exists.
	/// </summary>
	public virtual void Awake() { if (Application.isPlaying && ColorManager.Instance != null) ColorManager.Instance.AddClient(this);}
	
	public override void Reset()
	{
		base.Reset();
		// Activating and then deactivating against the same player color leaves exactly one of the
		// two actions applied, since an element either matches or does not.
		ActiveElementsOfColor(GameController.Instance.Player.GetController<PlayerColorController>(PlayerControllerList.Color).CurrentColor);
		DesactiveElementsOfNotColor(GameController.Instance.Player.GetController<PlayerColorController>(PlayerControllerList.Color).CurrentColor);
	}
	
	public override void Initialize()
    {
        base.Initialize();

        // No non-grey color equals Grey, so every non-grey element starts inactive.
        DesactiveElementsOfNotColor(CameleonColor.Grey);
	}
	
	public virtual void ActiveElementsOfColor(CameleonColor PlayerColor)
    {
        if (myColor == CameleonColor.Grey) return;

		if (ProjectConfig.IsLevelEditorSimulation ||
			!ProjectConfig.IsLevelEditor)
		{
			if (PlayerColor == myColor)
			{
				IsColorActive = true;
                SpecificActivatingActions();
			}	
		}
	}

    public virtual void SpecificActivatingActions()
    {
        // Looks up sibling components that are registered under this same game object's instance
        // ID; either may be absent.
        PhysicElement tPhysicElement = GameController.Instance.GetElementScript<PhysicElement>(ElementType.PhysicElement, gameObject.GetInstanceID());
        if (tPhysicElement != null)
        {
            tPhysicElement.IsColliderActive = true;
        }

        MovingElement tMovingElement = GameController.Instance.GetElementScript<MovingElement>(ElementType.MovingElement, gameObject.GetInstanceID());
        if (tMovingElement != null)
        {
            tMovingElement.IsActive = true;
        }
    }

    public virtual void DesactiveElementsOfNotColor(CameleonColor PlayerColor)
	{
        if (myColor == CameleonColor.Grey) return;

		if (ProjectConfig.IsLevelEditorSimulation ||
			!ProjectConfig.IsLevelEditor)
		{
			if (myColor != PlayerColor)
			{
				IsColorActive = false;
                SpecifiDesactivatingActions();
			}
		}
	}

    public virtual void SpecifiDesactivatingActions()
    {
        PhysicElement tPhysicElement = GameController.Instance.GetElementScript<PhysicElement>(ElementType.PhysicElement, gameObject.GetInstanceID());
        if (tPhysicElement != null)
        {
            tPhysicElement.IsColliderActive = false;
        }

        MovingElement tMovingElement = GameController.Instance.GetElementScript<MovingElement>(ElementType.MovingElement, gameObject.GetInstanceID());
        if (tMovingElement != null)
        {
            tMovingElement.IsActive = false;
        }
    }
	
}
