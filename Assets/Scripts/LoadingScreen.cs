using UnityEngine;

/// <summary>
/// The loading screen between menus and levels, and the start of both scenes. On the first frame of
/// a scene, once every screen has registered, it hides them all (but the popups that stay active
/// when closed, such as the exit dialog) and shows the first one: in the menu, the screen a level
/// asked for (ParamsObject.ScreenToDisplay) or the main menu; in the game scene (it has a
/// LevelLoader), itself, with the tip until the level is loaded and the player taps, or in the level
/// editor the editor's screen. Loading is complete, for the back key, once that first screen is up.
/// NextAction tells it what to do when it is shown in the game scene: SkipLevel loads the next level
/// in place.
/// </summary>
public class LoadingScreen : ScreenBase
{
    public enum EnumNextAction
    {
        None, SkipLevel
    }

    public static EnumNextAction NextAction = EnumNextAction.None;

    /// <summary>
    /// Where the tip and the loading state are written, if the scene has them.
    /// </summary>
    public TextMesh TipTitle;
    public TextMesh TipText;
    public TextMesh LoadingText;

    bool mSceneStarted = false;
    bool mInGame = false;

    public override void OnActivate()
    {
        ScreenManager.Instance.isLoadingCompleted = false;
        Show(TipTitle, TipsManager.Instance.Title);
        Show(TipText, TipsManager.Instance.Text);
        Show(LoadingText, TagManager.instance.Get(Tags.Text.T_LOADING));
        if (NextAction == EnumNextAction.SkipLevel && mInGame)
        {
            NextAction = EnumNextAction.None;
            LevelLoader.SkipLevel();
        }
    }

    void Update()
    {
        if (!mSceneStarted)
        {
            mSceneStarted = true;
            StartScene();
        }
        else if (mInGame && ScreenManager.Instance.HaveFocus("LoadingScreen") && LevelLoader.mLoadingCompleted && !ScreenManager.Instance.isLoadingCompleted)
        {
            if (!TipsManager.Instance.IsShowing)
            {
                ScreenManager.Instance.isLoadingCompleted = true;
            }
            else if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began)
            {
                TipsManager.Instance.Hide();
            }
            else
            {
                Show(LoadingText, TagManager.instance.Get(Tags.Text.T_TAP_TO_START));
            }
        }
    }

    void StartScene()
    {
        foreach (ScreenBase screen in FindObjectsOfType(typeof(ScreenBase)))
        {
            PopupBase popup = screen as PopupBase;
            if (screen.transform.parent == null && (popup == null || popup.deactivateOnClose))
            {
                ScreenManager.Instance.DeactivateScreen(screen.name);
            }
        }

        mInGame = FindObjectOfType(typeof(LevelLoader)) != null;
        if (mInGame)
        {
            ScreenManager.Instance.SwitchScreen(ProjectConfig.IsLevelEditor ? "LevelDesignScreen" : "LoadingScreen");
            return;
        }

        ParamsObject parameters = DataLoader.GetOrCreateParamObject();
        string first = parameters.ScreenToDisplay.Length > 0 ? parameters.ScreenToDisplay : "MainScreen";
        parameters.ScreenToDisplay = string.Empty;
        ScreenManager.Instance.SwitchScreen(first);
        ScreenManager.Instance.isLoadingCompleted = true;
    }

    static void Show(TextMesh Label, string Text)
    {
        if (Label != null)
        {
            Label.text = Text;
        }
    }
}
