/*
 * Trigger volume that sets the player's color to its own for as long as the player stays inside.
 * Only colors ordered before Grey in the enum do this.
 */
using UnityEngine;

public class ColorChanger : ColorWearerBase {

    public override void RegisterElement()
    {
        GameController.Instance.RegisterElementScript<ColorChanger>(ElementType.ColorChanger, this, gameObject.GetInstanceID());
    }

    void OnTriggerStay(Collider other)
	{
        // Compares enum order, so Grey and every value declared after it never change the player.
        if (myColor < CameleonColor.Grey)
        {
            if (other.tag == "Player")
            {
                TriggerColorChange();
            }
        }
	}

    public bool TriggerColorChange()
    {
        // Returns the player color controller's result for the change.
        return GameController.Instance.Player.GetController<PlayerColorController>(PlayerControllerList.Color).SetColor(myColor);
    }
}
