/// <summary>
/// Platform decorations, parsed by name from level data.
/// </summary>
public enum PlatformDecoration
{
    None, Ground, Grass, Wall, Ceiling
}
