/// <summary>
/// Bug animations. Values 0 to 8 index BugElement.mAnimNames, in that array's order.
/// </summary>
public enum BugAnim
{
    Idle, Fly, IdleAlt1, IdleAlt2, IdleReactSplat, IdleSplat, FlyExit, FlyReactSplat, FlySplat, Unknown
}
