/// <summary>
/// Slots of PlatformBaseElement.myNeighborhood. The first four match PlatformNeighborPosition and
/// the raw indices of TriangleElement (0 right, 1 left, 2 bottom, 3 top).
/// </summary>
public enum Neighborhood
{
    Right, Left, Bottom, Top, TopLeft, TopRight, BottomLeft, BottomRight
}
