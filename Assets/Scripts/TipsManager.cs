using UnityEngine;

/// <summary>
/// Picks the tip the loading screen shows: for a tutorial level its own tip, otherwise one of the
/// generic tips at random. A level's tip stays showing (and the level intro waits) until Hide, when
/// the player taps the loaded level; a generic tip, shown on the way back to the menu, does not hold
/// anything.
/// </summary>
public class TipsManager
{
    private static TipsManager mInstance;

    public static TipsManager Instance
    {
        get { return mInstance ?? (mInstance = new TipsManager()); }
    }

    public bool IsShowing { get; private set; }

    public string Title { get; private set; }
    public string Text { get; private set; }

    public void SetTips(bool IsGeneric, bool IsFromMenu, int Chapter, int Level)
    {
        if (!IsGeneric && Chapter == 2 && Level >= 1 && Level <= ProjectConfig.LevelCountByChapter[1])
        {
            Title = TagManager.instance.Get("T_TIPS_TUTO_TITLE_" + Level);
            Text = TagManager.instance.Get("T_TIPS_TUTO_" + Level);
        }
        else
        {
            int tip = Random.Range(1, 7);
            Title = TagManager.instance.Get("T_TIPS_GENERIC_" + tip + "_TITLE");
            Text = TagManager.instance.Get("T_TIPS_GENERIC_" + tip);
        }
        IsShowing = !IsGeneric;
    }

    public void Hide()
    {
        IsShowing = false;
    }
}
