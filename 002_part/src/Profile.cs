/// <summary>
/// The saved player profile: options, game mode, chapter and level progress, scores and medals,
/// purchases and Facebook posts. Level ids are "chapter-level"; chapters are numbered 1 to 7.
/// Declared from its callers; the methods have no behaviour yet.
/// </summary>
public class Profile
{
    private static Profile mInstance;

    public static Profile Instance
    {
        get { return mInstance ?? (mInstance = new Profile()); }
    }

    public static bool HasPurchasedSomething()
    {
        return false;
    }

    public static bool NewPricePolicyDisplayed()
    {
        return false;
    }

    public static void SetPricePolicyDisplayed()
    {
    }

    public GameMode GameMode
    {
        get { return GetGameMode(); }
    }

    public GameMode GetGameMode()
    {
        return GameMode.Easy;
    }

    public void ToggleExpertMode()
    {
    }

    public void SaveToDisk()
    {
    }

    public void UnlockProfile()
    {
    }

    #region Options
    public bool GetSoundEnabled()
    {
        return false;
    }

    public void ToggleSound()
    {
    }

    public bool GetMusicEnabled()
    {
        return false;
    }

    public void ToggleMusic()
    {
    }

    public bool GetLeftHandedOption()
    {
        return false;
    }

    public void ToggleHandedOption()
    {
    }

    public bool GetNewsletterSubscription()
    {
        return false;
    }

    public void SetNewsletterSubscription()
    {
    }
    #endregion

    #region Progress
    public bool IsChapterLocked(int Chapter)
    {
        return false;
    }

    public void UnlockChapter(int Chapter)
    {
    }

    public bool IsChapterReadyToUnlock(int Chapter, GameMode Mode)
    {
        return false;
    }

    public bool IsAllChapterCompleted(GameMode Mode)
    {
        return false;
    }

    public void SetLastSelectedChapter(int Chapter)
    {
    }

    public int GetLastUnlockedLevel(int Chapter)
    {
        return 0;
    }

    public void SetLastUnlockedLevel(int Chapter, int Level)
    {
    }

    public bool GetBonusLevelUnlocked(int Level)
    {
        return false;
    }

    public void UnlockBonusLevel(int Level)
    {
    }

    public int GetLevelScore(string LevelID, GameMode Mode)
    {
        return 0;
    }

    public void SetLevelScore(string LevelID, int Score, GameMode Mode)
    {
    }

    public void SetLevelMedal(string LevelID, ScoreManager.Medal Medal, GameMode Mode)
    {
    }

    public int GetPlayerPointsForChapter(int Chapter, GameMode Mode)
    {
        return 0;
    }
    #endregion

    #region Purchases and Facebook
    public bool IsItemPurchased(string ProductID)
    {
        return false;
    }

    public bool GetFacebookLoginUnlocked()
    {
        return false;
    }

    public bool IsFacebookPostSent(int Chapter)
    {
        return false;
    }
    #endregion
}
