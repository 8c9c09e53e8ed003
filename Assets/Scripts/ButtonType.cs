/// <summary>
/// Tutorial button kinds, parsed by name from level data.
/// </summary>
public enum ButtonType
{
    ReleaseBug, PendulumSwing
}
