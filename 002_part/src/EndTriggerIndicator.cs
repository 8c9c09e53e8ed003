using UnityEngine;

/// <summary>
/// The "eat me" marker of the level's end trigger. Declared from its callers; no behaviour yet.
/// </summary>
public class EndTriggerIndicator : MonoBehaviour
{
    public void Show()
    {
    }

    public void Hide(bool Immediately)
    {
    }

    public void UpdatePosition()
    {
    }
}
