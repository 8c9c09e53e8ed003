/// <summary>
/// Depths (z) of level pieces; the value is used as the z position.
/// </summary>
public enum ElementDepth
{
    PlatformDecoOverSurface = -8
}
