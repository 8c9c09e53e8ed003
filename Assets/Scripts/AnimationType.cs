/// <summary>
/// Kinds of player animation. The names are joined into clip names ("IdleGround" + "Left").
/// </summary>
public enum AnimationType
{
    None, Landing, IdleGround, IdleWall, IdleCeiling, Momentum, Pendulum, Stretch, Fall, Slingshot,
    Rebound, ReboundMomentum, ReboundFall, Slide, WakeUp, Sleep, Ending
}
