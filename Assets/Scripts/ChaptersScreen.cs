using UnityEngine;

/// <summary>
/// The chapter picker: a swipe panel of chapter buttons, opened on the chapter last chosen. Each
/// button shows its chapter locked (with the gold medals it costs) or open (with the gold medals won),
/// and a full-version label past the free chapters. A chapter unlocked while the screen is shown
/// fades to open when the reward popup closes. Choosing an open chapter opens its levels; a locked
/// one tells how to unlock it, and a chapter of the full game offers the market.
/// </summary>
public class ChaptersScreen : ScreenBase
{
    public PanelSwipe Panel;
    public ChapterButton[] Chapters;

    public override void OnActivate()
    {
        PlayMusicIfNeeded();
        foreach (ChapterButton chapter in Chapters)
        {
            if (Profile.Instance.IsChapterLocked((int)chapter.chapterID))
            {
                chapter.ShowLockedElements();
            }
            else
            {
                chapter.ShowUnlockedElements();
            }

            if (IsInFullVersion((int)chapter.chapterID))
            {
                chapter.ShowFullVersionLabel();
            }
            else
            {
                chapter.HideFullVersionLabel();
            }
        }

        ParamsObject parameters = DataLoader.GetOrCreateParamObject();
        if (parameters.CurrentChapter == 0)
        {
            parameters.CurrentChapter = Profile.Instance.GetLastSelectedChapter();
        }
        Panel.StartOnChapter(parameters.CurrentChapter);
    }

    public override void RefreshScreen()
    {
        foreach (ChapterButton chapter in Chapters)
        {
            if (chapter.isCurrentlyLocked && !Profile.Instance.IsChapterLocked((int)chapter.chapterID))
            {
                chapter.SwitchToUnlockedDisplay();
            }
        }
    }

    static bool IsInFullVersion(int Chapter)
    {
        return Chapter > ProjectConfig.FreeVersionLastChapter && !Profile.HasPurchasedSomething();
    }

    public void ChapterClicked(string Chapter)
    {
        int chapter = int.Parse(Chapter);
        if (Profile.Instance.IsChapterLocked(chapter))
        {
            ScreenManager.Instance.ShowModalScreen("InfoScreen", true, ScreenLayout.InfoUnlockChapterBaseIndex + (chapter - 1));
        }
        else if (IsInFullVersion(chapter))
        {
            ScreenManager.Instance.ShowModalScreen("InfoScreen", true, ScreenLayout.InfoBuyChapter);
        }
        else
        {
            DataLoader.GetOrCreateParamObject().CurrentChapter = chapter;
            Profile.Instance.SetLastSelectedChapter(chapter);
            ScreenManager.Instance.SwitchScreen("LevelsScreen");
        }
    }

    public void BackClicked()
    {
        ScreenManager.Instance.SwitchScreen("MainScreen");
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && ScreenManager.Instance.HaveFocus("ChaptersScreen") && ScreenManager.Instance.isLoadingCompleted)
        {
            BackClicked();
        }
    }
}
