/*
 * Keeps a table from screen name to screen root GameObject and switches which root is active. The
 * table is mirrored in the parallel serialized lists mKeys and mValues. Deserialize folds those
 * lists back into the table when Instance finds the manager lazily instead of through Awake.
 * SwitchScreen deactivates the current root, activates the new one, then runs CheckForReward,
 * which may unlock chapters and show reward popups. ShowModalScreen either shows a popup at once,
 * pushing the screen it covers, or pushes it to wait; HideModalScreen pops mModalStack to decide
 * what gets focus next.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenManager : MonoBehaviour
{
    /* attributes *************************************************/
    private System.Collections.Hashtable mScreensRoot;

    [HideInInspector]
    [SerializeField]
    private List<string> mKeys;
    [HideInInspector]
    [SerializeField]
    private List<GameObject> mValues;
    [HideInInspector]
    [SerializeField]
    private string mCurrentScreen = "SplashScreen";

    Stack<ScreenInfo> mModalStack;
    bool _isLoadingCompleted;
	
    /* singleton *************************************************/
    private static ScreenManager mInstance = null;

    void Awake()
    {
        // Hack to re-deserialize the data in the editor and update prefab instance
        mKeys = new List<string>();
        mValues = new List<GameObject>();

        // Awake sets mInstance itself, so Instance skips Deserialize and the table starts empty
        // until screens call RegisterScreen.
        mInstance = this;
        Init();
    }

    protected void Init()
    {
        mScreensRoot = new System.Collections.Hashtable();
        mModalStack = new Stack<ScreenInfo>();
    }


    /* accessors ************************************************/
    public static ScreenManager Instance
    {
        get
        {
            // The lazy path only works if a GameObject named "ScreenManager" exists; otherwise
            // callers get null.
            if (mInstance == null)
            {

                if (GameObject.Find("ScreenManager") == null)
                {
                    return null;
                }

                mInstance = (GameObject.Find("ScreenManager")).GetComponent<ScreenManager>();
                mInstance.Init();
                mInstance.Deserialize();
            }

            return mInstance;
        }
    }

    /* public functions ************************************************/

    protected void Deserialize()
    {
        // Pairs keys and values by index, so mValues must be at least as long as mKeys.
        for (int i = 0; i < mKeys.Count; i++)
        {
            mScreensRoot[mKeys[i]] = mValues[i];
        }
    }

    public void RegisterScreen(ScreenBase obj)
    {
        // The Hashtable indexer replaces an entry with the same name, while both lists append
        // again.
        mScreensRoot[obj.ScreenRoot.name] = obj.ScreenRoot;
		
		mKeys.Add(obj.ScreenRoot.name);
        mValues.Add(obj.ScreenRoot);
    }

    public void UnregisterScreen(ScreenBase obj)
    {
        mKeys.Remove(obj.ScreenRoot.name);
        // The GameObject is read from the table before the table entry is removed, since the
        // lookup needs it.
        mValues.Remove((GameObject)mScreensRoot[obj.ScreenRoot.name]);
        mScreensRoot.Remove(obj.ScreenRoot.name);
    }

    public void DestroyScreen(string name)
    {
        // Destroy takes effect at the end of the frame, so the same table lookup still finds the
        // object for the mValues removal that follows.
        Destroy((GameObject)mScreensRoot[name]);
        mKeys.Remove(name);
        mValues.Remove((GameObject)mScreensRoot[name]);
        mScreensRoot.Remove(name);
    }

    public void DeactivateScreen(string name)
    {
        ((GameObject)mScreensRoot[name]).SetActiveRecursively(false);
        ((GameObject)mScreensRoot[name]).GetComponent<ScreenBase>().OnDeactivate();
    }

    public void DeactivateAllScreens()
    {
        foreach (System.Collections.DictionaryEntry screen in mScreensRoot)
        {
            ((GameObject)screen.Value).SetActiveRecursively(false);
            ((GameObject)screen.Value).GetComponent<ScreenBase>().OnDeactivate();
        }
    }

    public GameObject GetScreen(string ScreenName)
    {
        // Returns null for an unknown name, because the Hashtable indexer yields null for missing
        // keys.
        return (GameObject)mScreensRoot[ScreenName];
    }

    public GameObject GetCurrentScreen()
    {
        return (GameObject)mScreensRoot[mCurrentScreen];
    }

    public void ActivateScreen(string name)
    {
        ((GameObject)mScreensRoot[name]).SetActiveRecursively(true);
        ((GameObject)mScreensRoot[name]).GetComponent<ScreenBase>().OnActivate();
    }

    public GameObject SwitchToLoadingScreen( bool ToInGame )
    {
		ParamsObject parameters = DataLoader.GetOrCreateParamObject();
		if( ToInGame )
		{
			// When ToInGame is set from a screen outside this list, no tips are set before
			// switching.
			if( mCurrentScreen == "LevelsScreen" || mCurrentScreen == "MainScreen" || mCurrentScreen == "CutsceneScreen" || mCurrentScreen == "InGameScreen" || mCurrentScreen == "ScoreScreen" )
			{
				// LevelToLoad is read as "chapter-level", so "2-7" gives chapter 2 and level 7.
				// With SkipLevel from InGameScreen or ScoreScreen, the game is resumed and tips
				// are set for level 8.
				int chapter = int.Parse( parameters.LevelToLoad.Split('-')[0] );
				int level = int.Parse( parameters.LevelToLoad.Split('-')[1] );
				if( mCurrentScreen == "InGameScreen" || mCurrentScreen == "ScoreScreen" )
				{
					if( LoadingScreen.NextAction == LoadingScreen.EnumNextAction.SkipLevel )
					{
						PauseManager.Instance.ResumeGame();
						level++;
					}				
					TipsManager.Instance.SetTips( false, false, chapter, level );
				}
				else
					TipsManager.Instance.SetTips( false, true, chapter, level );
			}
		}
		else
			TipsManager.Instance.SetTips( true, true, -1, -1 );
        return SwitchScreen( "LoadingScreen" );
    }

    public GameObject SwitchScreen(string name)
    {
        // Switching to the screen already current does nothing and returns null, so OnActivate is
        // not run again.
        if (mCurrentScreen == name)
            return null;

        if (mScreensRoot.ContainsKey(name))
        {
            // The current screen may not be registered, for example the initial "SplashScreen", so
            // it is deactivated only if the table has it.
            if (mScreensRoot.ContainsKey(mCurrentScreen))
            {
                ((GameObject)mScreensRoot[mCurrentScreen]).SetActiveRecursively(false);
                ((GameObject)mScreensRoot[mCurrentScreen]).GetComponent<ScreenBase>().OnDeactivate();
            }

            mCurrentScreen = name;
            ((GameObject)mScreensRoot[mCurrentScreen]).SetActiveRecursively(true);
            ((GameObject)mScreensRoot[mCurrentScreen]).GetComponent<ScreenBase>().OnActivate();

            CheckForReward();

            return (GameObject)mScreensRoot[mCurrentScreen];
        }
        else
        {
            Debug.LogWarning("The screen `" + name + "` does not exist");
            return null;
        }
    }

    public GameObject ShowModalScreen(string name, bool displayNow)
    {
        return ShowModalScreen(name, displayNow, ScreenBase.ScreenLayout.None);
    }

    public GameObject ShowModalScreen(string name, bool displayNow, string text)
    {
        return ShowModalScreen(name, displayNow, ScreenBase.ScreenLayout.None, text);
    }

    public GameObject ShowModalScreen(string name, bool displayNow, ScreenBase.ScreenLayout layout)
    {
        return ShowModalScreen(name, displayNow, layout, string.Empty);
    }

    private GameObject ShowModalScreen(string name, bool displayNow, ScreenBase.ScreenLayout layout, string text)
    {
        // With nothing stacked, or with displayNow, the popup is shown now. The entry pushed
        // records the covered screen with layout None so HideModalScreen can return to it.
        if (mModalStack.Count == 0 || displayNow)
        {
            mModalStack.Push(new ScreenInfo(mCurrentScreen, ScreenBase.ScreenLayout.None, false));
            ((GameObject)mScreensRoot[name]).SetActiveRecursively(true);
            PopupBase popup = ((GameObject)mScreensRoot[name]).GetComponent<PopupBase>();
            popup.OnActivate();
            if (layout == ScreenBase.ScreenLayout.None)
                popup.SetupPopupLayout(text);

            else
                popup.SetupPopupLayout(layout);
            mCurrentScreen = name;
        }
        else
        {
            // Otherwise the popup waits on the stack with its layout. Text is not stored, so a
            // waiting popup is later set up from its layout only.
            mModalStack.Push(new ScreenInfo(name, layout, true));
        }
        return (GameObject)mScreensRoot[name];
    }

    public void HideModalScreen(bool deactivateScreen)
    {
        if (deactivateScreen)
            DeactivateScreen(mCurrentScreen);

        if (mModalStack.Count != 0)
        {
            // Example: Main shows A now (stack: Main), then B waits (stack: Main, B). The first
            // hide pops B and shows it as a popup because Main remains below it. The second hide
            // pops Main; the stack is now empty, so Main is only refreshed. Waiting popups
            // therefore come out last in, first out.
            ScreenInfo screen = mModalStack.Pop();

            mCurrentScreen = screen.screenName;
            if (mModalStack.Count != 0)
            {

                ((GameObject)mScreensRoot[mCurrentScreen]).SetActiveRecursively(true);
                PopupBase popup = ((GameObject)mScreensRoot[mCurrentScreen]).GetComponent<PopupBase>();
                popup.OnActivate();
                popup.SetupPopupLayout(screen.screenLayout);
            }
            else
            {
                ((GameObject)mScreensRoot[mCurrentScreen]).GetComponent<ScreenBase>().RefreshScreen();
            }
        }
    }

    public bool HaveFocus(string name)
    {
        return mCurrentScreen == name;
    }

    public string GetCurrentScreenName()
    {
        return mCurrentScreen;
    }

    public bool isLoadingCompleted
    {
        get
        {
            return _isLoadingCompleted;
        }
        set
        {
            _isLoadingCompleted = value;
        }
    }

    void CheckForReward()
    {
        // Rewards are checked only after switching to the chapters, main or levels screens.
        if ((mCurrentScreen == "ChaptersScreen") || (mCurrentScreen == "MainScreen") || (mCurrentScreen == "LevelsScreen"))
        {
            // Chapter 3 has its own rule: it unlocks once level 10 or beyond of chapter 2 is
            // unlocked.
            if (Profile.Instance.IsChapterLocked(3) && Profile.Instance.GetLastUnlockedLevel(2) >= 10)
            {
                Profile.Instance.UnlockChapter(3);
                Profile.Instance.SaveToDisk();

                ShowModalScreen("RewardScreen", false, ScreenBase.ScreenLayout.RewardUnlockChapter1);
            }

            // Also check for chapters 1-7
            for (int i = 7; i >= 1; --i)
            {
                // Because displayNow is false, the first reward shows at once only if no popup is
                // stacked. Later ones wait, so with chapters 6, 5 and 2 ready, 6 shows first, then
                // 2, then 5.
                if (Profile.Instance.IsChapterReadyToUnlock(i, Profile.Instance.GetGameMode()))
                {
                    Profile.Instance.UnlockChapter(i);
                    
					// BonusLevelUnlockAfterChapter is indexed from 0 by chapter, and a 0 entry
					// means no bonus level.
					int bonusLevel = ProjectConfig.BonusLevelUnlockAfterChapter[i-1];
					if( bonusLevel != 0 )
						Profile.Instance.UnlockBonusLevel( bonusLevel );
					
                    // The chapter is unlocked either way; only the reward popup depends on this
                    // condition.
                    if ((i-1) < ProjectConfig.FreeVersionLastChapter || Profile.HasPurchasedSomething() )
					{
						// Chapter rewards are laid out from RewardUnlockChapterBaseIndex, one per
						// chapter, as chapter 3 is RewardUnlockChapter1 above.
						ShowModalScreen("RewardScreen", false, ScreenBase.ScreenLayout.RewardUnlockChapterBaseIndex + (i - 1));
					}
                    Profile.Instance.SaveToDisk();
                }
            }
        }
    }
}
