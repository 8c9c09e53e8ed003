/// <summary>
/// Picks one of the three axes, X, Y or Z, valued 0 to 2.
/// </summary>
public enum RotationAxis
{
    X, Y, Z
}
