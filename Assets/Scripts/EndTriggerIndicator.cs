using UnityEngine;

/// <summary>
/// The "eat me" marker of the level's end trigger, a HUD object docked to the screen: shown once
/// the level intro is over, hidden at the outro.
/// </summary>
public class EndTriggerIndicator : MonoBehaviour
{
    public void Show()
    {
        SetVisible(true);
    }

    public void Hide(bool Immediately)
    {
        SetVisible(false);
    }

    public void UpdatePosition()
    {
        Dock dock = GetComponent<Dock>();
        if (dock != null)
        {
            dock.UpdatePosition();
        }
    }

    void SetVisible(bool Visible)
    {
        foreach (Renderer part in GetComponentsInChildren<Renderer>())
        {
            part.enabled = Visible;
        }
    }
}
