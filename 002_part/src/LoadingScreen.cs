/// <summary>
/// The loading screen between menus and levels. NextAction tells it what to do once the level is
/// loaded. Declared from its callers; no behaviour yet.
/// </summary>
public class LoadingScreen
{
    public enum EnumNextAction
    {
        None, GoInGame, SkipLevel
    }

    public static EnumNextAction NextAction = EnumNextAction.None;
}
