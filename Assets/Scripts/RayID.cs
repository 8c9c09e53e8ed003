/// <summary>
/// Names three rays, Middle, Top and Bottom, valued 0, 1 and 2 in that order.
/// </summary>
public enum RayID
{
    Middle, Top, Bottom
}
