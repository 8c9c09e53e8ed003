/*
 * Drives the load of a game level: level data from DataLoader plus the chapter's decoration
 * scenes, loaded additively. Awake resets the static flags, mutes the game camera's listener,
 * defers the data load by one frame and starts the scene loads. The static LevelLoadingCompleted
 * callback sets mLoadingPlatformCompleted. Update waits for that and for every scene load, then
 * runs SetCurrentDecoration and SetSpriteAndReady, which sets mLoadingCompleted. SkipLevel and
 * BackToMenu work on the same statics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelLoader : MonoBehaviour 
{
    #region fields
    private AsyncOperation mChapterDecoLoading_1 = null;
    private AsyncOperation mChapterDecoLoading_2 = null;
    private AsyncOperation mChapterDecoLoading_3 = null;
    #endregion

    /// <summary>
    /// Static so the static LevelLoadingCompleted callback can turn the listener back on.
    /// </summary>
    private static AudioListener mAudioListener = null;

    private int mCullingMask = 0;

    public static bool mLoadingCompleted = false;
    public static bool mLoadingPlatformCompleted = false;

    public static bool mRestartInProgress = false;

    private static bool mIsLoadingBonusLevel = false;
    /// <summary>
    /// Keeps Update from starting SetSpriteAndReady twice while it waits its one frame.
    /// </summary>
    private static bool mCoRoutineStarted = false;
    /// <summary>
    /// Decoration roots found by name. The list is cleared in Awake but kept across SkipLevel,
    /// which does not reload the scenes.
    /// </summary>
    private static List<GameObject> mDeco = new List<GameObject>();

    void Awake()
    {
        mLoadingCompleted = false;
        mLoadingPlatformCompleted = false;
        mRestartInProgress = false;
        mCoRoutineStarted = false;
        DataLoader.mLoadingStartTime = Time.realtimeSinceStartup;
        GameObject mainCamera = GameObject.Find("Game Camera");
        mAudioListener = mainCamera.GetComponent<AudioListener>();
        mAudioListener.enabled = false;

        StartCoroutine(LoadLevelOnNextFrame());

        ParamsObject paramsObj = DataLoader.GetOrCreateParamObject();
        // Chapter 1 counts as the bonus case and loads only the Chapter_8-1 scene.
        if (paramsObj.CurrentChapter == 1)
        {
            mIsLoadingBonusLevel = true;
        }
        else
        {
            mIsLoadingBonusLevel = false;
        }

        mDeco.Clear();

        if (!mIsLoadingBonusLevel)
        {
            // Chapter 3, for example, loads Chapter_3-1, Chapter_3-2 and Chapter_3-3.
            mChapterDecoLoading_1 = Application.LoadLevelAdditiveAsync("Chapter_" + paramsObj.CurrentChapter + "-1");                       
            mChapterDecoLoading_2 = Application.LoadLevelAdditiveAsync("Chapter_" + paramsObj.CurrentChapter + "-2");
            mChapterDecoLoading_3 = Application.LoadLevelAdditiveAsync("Chapter_" + paramsObj.CurrentChapter + "-3");
        }
        else
        {
            mChapterDecoLoading_1 = Application.LoadLevelAdditiveAsync("Chapter_8-1");
            // Update reads only the first handle in the bonus case, so these nulls are never
            // dereferenced.
            mChapterDecoLoading_2 = null;
            mChapterDecoLoading_3 = null;
        }
    }

    #region private methods

    IEnumerator LoadLevelOnNextFrame()
    {
        // The data load starts one frame after Awake.
        yield return null;

        ParamsObject paramsObj = DataLoader.GetOrCreateParamObject();
        DataLoader.Instance.LoadLevel(paramsObj.LevelToLoad, ProjectConfig.IsLevelEditor,
                                      new DataLoader.LevelLoadedDelegate(LevelLoadingCompleted));
    }

    #endregion

    public static void LevelLoadingCompleted()
    {
        CameraSwitcher.Instance.DeactivateMenuCamera();
        mAudioListener.enabled = true;
        mLoadingPlatformCompleted = true;
    }

    public static void SetCurrentDecoration()
    {
        ParamsObject paramsObj = DataLoader.GetOrCreateParamObject();
        if (paramsObj.CurrentChapter == 1)
        {
            mIsLoadingBonusLevel = true;
        }
        else
        {
            mIsLoadingBonusLevel = false;
        }

        int deco = 1;

        if (!mIsLoadingBonusLevel)
        {
            // Each root found is added once, so repeated calls after SkipLevel do not grow the
            // list.
            for (int i = 1; i < 4; ++i)
            {
                GameObject go = GameObject.Find("Chapter_" + paramsObj.CurrentChapter + "-" + i);   
                if (go != null && !mDeco.Contains(go))
                {
                    mDeco.Add(go);
                }
            }

            // Levels cycle through the three decorations: level 4 gets 1, level 5 gets 2 and level
            // 6 gets 3.
            if (paramsObj.CurrentLevel % 3 == 1)
            {
                deco = 1;
            }
            else if (paramsObj.CurrentLevel % 3 == 2)
            {
                deco = 2;
            }
            else if (paramsObj.CurrentLevel % 3 == 0)
            {
                deco = 3;
            }
        }
        else
        {
            mDeco.Add(GameObject.Find("Chapter_8-1"));
        }

        if (!mIsLoadingBonusLevel)
        {
            // Position in mDeco stands for the decoration number, which holds while all three
            // roots were found in order. Only the chosen root stays active, and its name goes to
            // ParalaxManager.
            for (int i = 0; i < mDeco.Count; ++i)
            {
                if (mDeco[i] != null)
                {
                    mDeco[i].SetActiveRecursively(i + 1 == deco ? true : false);
                }

                if (i == deco - 1)
                {
                    ParalaxManager.Instance.SetCurrentGroup("Chapter_" + paramsObj.CurrentChapter + "-" + (i + 1));
                }
            }
        }
        else
        {
            ParalaxManager.Instance.SetCurrentGroup("Chapter_8-1");
        }
    }

    public static void SetNextLevelInProfile()
    {
        ParamsObject paramsObj = DataLoader.GetOrCreateParamObject();
        // The last level of a chapter unlocks nothing.
        if (paramsObj.CurrentLevel != ProjectConfig.LevelPerChapter)
        {
            Profile.Instance.SetLastUnlockedLevel(paramsObj.CurrentChapter, paramsObj.CurrentLevel + 1);
            Profile.Instance.SaveToDisk();
        }
    }
    public static void SkipLevel()
    {
        LevelLoader levelLoader = GameObject.Find("PlatformsContainer").GetComponent<LevelLoader>();

        // Stops any pending load coroutine and clears the flags so Update waits again for the new
        // level.
        levelLoader.StopAllCoroutines();
        mLoadingCompleted = false;
        mLoadingPlatformCompleted = false;
        mCoRoutineStarted = false;
        DataLoader.mLoadingStartTime = Time.realtimeSinceStartup;

        // Unlocks from the level just finished, so this call must come before the increment.
        SetNextLevelInProfile();
        ParamsObject paramsObj = DataLoader.GetOrCreateParamObject();
        paramsObj.CurrentLevel += 1;

        GameController.Instance.ClearAll(false);

        // The old level's platforms are destroyed. The decoration scenes stay loaded, and Update
        // picks the new decoration from mDeco once the data load calls back.
        foreach (Transform child in GameObject.Find("PlatformsContainer").transform)
        {
            Destroy(child.gameObject);
        }

        FrontPlaneGenerator.instance.ClearPlane();

        DataLoader.Instance.LoadLevel(paramsObj.LevelToLoad, ProjectConfig.IsLevelEditor,
                                      new DataLoader.LevelLoadedDelegate(LevelLoadingCompleted));
    }

    public static void BackToMenu(string screenName)
    {
        ParamsObject paramsObj = DataLoader.GetOrCreateParamObject();
        paramsObj.ScreenToDisplay = screenName;

        ColorManager.Instance.Reset();
        LoadingScreen.NextAction = LoadingScreen.EnumNextAction.None;
        ScreenManager.Instance.SwitchToLoadingScreen(false);
        Application.LoadLevel("MenuLoader");
        CameraSwitcher.Instance.ActivateMenuCamera();

        PauseManager.Instance.ResumeGame();
    }

    public void Update()
    {
        // Nothing to do once loading has finished or while a restart runs.
        if (mLoadingCompleted || mRestartInProgress)
        {
            return;
        }

        if (mLoadingPlatformCompleted)
        {
            // Load 3 background is not busy on ressource
            if ((!mIsLoadingBonusLevel && mChapterDecoLoading_1.isDone
                 && mChapterDecoLoading_2.isDone && mChapterDecoLoading_3.isDone)
                || (mIsLoadingBonusLevel && mChapterDecoLoading_1.isDone))
            {
                if (!mCoRoutineStarted)
                {
                    SetCurrentDecoration();
                    StartCoroutine(SetSpriteAndReady());
                    mCoRoutineStarted = true;
                }
            }
        }
    }

    private IEnumerator SetSpriteAndReady()
    {
        GameController.Instance.InitSprites();

        // One frame passes after InitSprites before the level counts as loaded.
        yield return null;

        mCoRoutineStarted = false;
        mLoadingCompleted = true;
    }
}
