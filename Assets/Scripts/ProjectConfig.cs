using System.Collections.Generic;

/// <summary>
/// Build settings and game-design tables. Tables indexed by chapter take chapter - 1 (chapters
/// 1 to 7, see ChapterID): 1 the bonus chapter, 2 the tutorial, 3 to 7 the story chapters. The
/// test-mode and cheat gates stay off.
/// </summary>
public static class ProjectConfig
{
    public static bool IsDebugActive = false;
    public static bool IsSoundDebugActive = false;
    public static bool IsLevelEditor = false;
    public static bool IsLevelEditorSimulation = false;
    public static bool isBuilding = false;
    public static bool IsPhoneDevice = false;
    public static bool IsPlaneGenerationActive = false;
    public static bool IsExternalSound = false;
    public static bool IsPostOnFacebook = true;
    public static bool IsInAppTestMode = false;
    public static bool IsCheatEnable = false;

    /// <summary>
    /// The most levels a chapter has.
    /// </summary>
    public static int LevelPerChapter = 10;
    public static int[] LevelCountByChapter = { 3, 10, 4, 4, 4, 4, 4 };
    /// <summary>
    /// Gold medals needed to unlock each chapter; 0 for a chapter unlocked otherwise (the bonus
    /// chapter by its bonus levels, the tutorial by Play, chapter 3 by the tutorial's last level).
    /// </summary>
    public static int[] PointToUnlockChapter = { 0, 0, 0, 3, 6, 9, 12 };
    /// <summary>
    /// Bonus level unlocked with each chapter; 0 for none.
    /// </summary>
    public static int[] BonusLevelUnlockAfterChapter = { 0, 0, 0, 1, 2, 3, 0 };
    /// <summary>
    /// Bonus level unlocked by the Facebook post of each chapter; 0 for none.
    /// </summary>
    public static int[] BonusLevelUnlockAfterChapterPost = { 0, 0, 1, 2, 3, 0, 0 };
    public static int[] AskForReviewLevelChapterOne = { 2 };

    /// <summary>
    /// The last chapter and level of the free version; the client config may overwrite them.
    /// </summary>
    public static int FreeVersionLastChapter = 3;
    public static int FreeVersionLastLevel = 4;

    /// <summary>
    /// Store button names to product ids.
    /// </summary>
    public static Dictionary<string, string> FenteRaStore_Gobber = new Dictionary<string, string>
    {
        { "Package1", "fenterastore.gobber.levelpack1" },
        { "Package2", "fenterastore.gobber.levelpack2" },
        { "Package3", "fenterastore.gobber.levelpack3" },
        { "ExpertMode", "fenterastore.gobber.expertmode" },
        { "FullGame", "fenterastore.gobber.gameunlock" },
    };
    public static Dictionary<string, string> BlooBuzzStore_Gobber = FenteRaStore_Gobber;

    public static string URL_FACEBOOK_FENTERA = "https://www.facebook.com/";
}
