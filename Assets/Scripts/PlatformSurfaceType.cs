/// <summary>
/// Surface kinds of platforms, parsed by name from level data. The plain (grey) surface is written
/// SlickSurface by the editor and tested as Normal by the tongue, FloorSurface by landing and
/// HardSurface by the slide: the four names are one value.
/// </summary>
public enum PlatformSurfaceType
{
    Normal, StickySurface, SpongySurface, PorousSurface, IcySurface,
    SlickSurface = Normal, FloorSurface = Normal, HardSurface = Normal
}
