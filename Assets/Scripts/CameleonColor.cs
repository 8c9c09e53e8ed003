/// <summary>
/// Colours of the player and of coloured elements. The values index the six player textures,
/// and every colour a changer can give is ordered before Grey (ColorChanger tests "< Grey").
/// </summary>
public enum CameleonColor
{
    Default, ReboundType, StickyType, PorousType, SlideType, Grey
}
