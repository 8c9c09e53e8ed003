using UnityEngine;

/// <summary>
/// The level picker of the current chapter: one button a level, open up to the chapter's last
/// unlocked level (in the bonus chapter, each bonus level unlocked). Choosing a level starts it:
/// through the chapter's cutscene for its first level, else through the loading screen into the
/// game scene.
/// </summary>
public class LevelsScreen : ScreenBase
{
    /// <summary>
    /// The level buttons, level 1 first; those past the chapter's level count are hidden.
    /// </summary>
    public SpriteButton[] Levels;
    public TextMesh Title;

    public override void OnActivate()
    {
        PlayMusicIfNeeded();
        int chapter = DataLoader.GetOrCreateParamObject().CurrentChapter;
        Title.text = TagManager.instance.Get(TagHelper.GetChapterTitle(chapter));
        for (int i = 0; i < Levels.Length; i++)
        {
            Levels[i].gameObject.SetActiveRecursively(i < ProjectConfig.LevelCountByChapter[chapter - 1]);
            Levels[i].SetButtonState(IsLevelUnlocked(chapter, i + 1));
        }
    }

    static bool IsLevelUnlocked(int Chapter, int Level)
    {
        if (Chapter == 1)
        {
            return Profile.Instance.GetBonusLevelUnlocked(Level);
        }
        return Level <= Profile.Instance.GetLastUnlockedLevel(Chapter);
    }

    public void LevelClicked(string Level)
    {
        ParamsObject parameters = DataLoader.GetOrCreateParamObject();
        parameters.CurrentLevel = int.Parse(Level);
        if (parameters.CurrentChapter >= 2 && parameters.CurrentLevel == 1)
        {
            ScreenManager.Instance.SwitchScreen("CutsceneScreen");
        }
        else
        {
            LoadingScreen.NextAction = LoadingScreen.EnumNextAction.None;
            ScreenManager.Instance.SwitchToLoadingScreen(true);
            Application.LoadLevelAsync("InGame");
        }
    }

    public void BackClicked()
    {
        ScreenManager.Instance.SwitchScreen("ChaptersScreen");
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && ScreenManager.Instance.HaveFocus("LevelsScreen") && ScreenManager.Instance.isLoadingCompleted)
        {
            BackClicked();
        }
    }
}
