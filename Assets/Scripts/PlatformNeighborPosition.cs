/// <summary>
/// The side slots of PlatformBaseElement.myNeighborhood, in the order of Neighborhood.
/// </summary>
public enum PlatformNeighborPosition
{
    Right, Left, Bottom, Top
}
