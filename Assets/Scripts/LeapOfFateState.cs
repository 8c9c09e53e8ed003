/// <summary>
/// Inactive is 0, so an unset field reads Inactive, and SlowDown, Slowed and SpeedUp take 1 to 3.
/// </summary>
public enum LeapOfFateState
{
    Inactive, SlowDown, Slowed, SpeedUp
}
