/// <summary>
/// Shows a tip while a level loads: a generic tip, or the one for a chapter and level. The level
/// intro waits while IsShowing. Declared from its callers; no behaviour yet.
/// </summary>
public class TipsManager
{
    private static TipsManager mInstance;

    public static TipsManager Instance
    {
        get { return mInstance ?? (mInstance = new TipsManager()); }
    }

    public bool IsShowing { get; private set; }

    public void SetTips(bool IsGeneric, bool IsFromMenu, int Chapter, int Level)
    {
    }
}
