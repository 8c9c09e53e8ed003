using System.Collections.Generic;

/// <summary>
/// Build settings and game-design tables. Tables indexed by chapter take chapter - 1 (chapters
/// 1 to 7, see ChapterID). The test-mode and cheat gates stay off.
/// Declared from its callers: the tables and the store maps are not filled yet.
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
    public static bool IsPostOnFacebook = false;
    public static bool IsInAppTestMode = false;
    public static bool IsCheatEnable = false;

    public static int LevelPerChapter = 0;
    public static int[] LevelCountByChapter = new int[7];
    public static int[] PointToUnlockChapter = new int[7];
    /// <summary>
    /// Bonus level unlocked with each chapter; 0 for none.
    /// </summary>
    public static int[] BonusLevelUnlockAfterChapter = new int[7];
    /// <summary>
    /// Bonus level unlocked by the Facebook post of each chapter; 0 for none.
    /// </summary>
    public static int[] BonusLevelUnlockAfterChapterPost = new int[7];
    public static int[] AskForReviewLevelChapterOne = new int[0];

    /// <summary>
    /// The last chapter and level of the free version; the client config may overwrite them.
    /// </summary>
    public static int FreeVersionLastChapter = 0;
    public static int FreeVersionLastLevel = 0;

    /// <summary>
    /// Store button names to product ids.
    /// </summary>
    public static Dictionary<string, string> FenteRaStore_Gobber = new Dictionary<string, string>();
    public static Dictionary<string, string> BlooBuzzStore_Gobber = new Dictionary<string, string>();

    public static string URL_FACEBOOK_FENTERA = string.Empty;
}
