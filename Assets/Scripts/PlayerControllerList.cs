/// <summary>
/// Selects a player sub-controller in PlayerController.GetController.
/// </summary>
public enum PlayerControllerList
{
    Animation, Tongue, Color
}
