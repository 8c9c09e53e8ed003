/// <summary>
/// The player behaviours; parsed by name from level data (tutorial elements).
/// </summary>
public enum BehaviorList
{
    None, Grounded, InAir, Pendulum, Rebound, Slide, ToPendulum, ToSurface
}
