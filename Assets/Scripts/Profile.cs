using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The saved player profile: options, game mode, chapter and level progress, scores and medals,
/// purchases and Facebook posts. Level ids are "chapter-level"; chapters are numbered 1 to 7.
/// Kept as "key=value" lines in Profile.txt under the persistent data folder, read back on first
/// use. Purchases are recorded only from the store's success and restore events.
/// </summary>
public class Profile
{
    private static Profile mInstance;

    public static Profile Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new Profile();
                mInstance.LoadFromDisk();
                StoreManager.Instance.PurchaseSucceeded += mInstance.OnPurchaseSucceeded;
                StoreManager.Instance.RestoreSucceeded += mInstance.OnRestoreSucceeded;
            }
            return mInstance;
        }
    }

    private Dictionary<string, string> mValues = new Dictionary<string, string>();

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "Profile.txt"); }
    }

    #region Storage
    private string Get(string Key, string Default)
    {
        string value;
        return mValues.TryGetValue(Key, out value) ? value : Default;
    }

    private int GetInt(string Key)
    {
        return int.Parse(Get(Key, "0"));
    }

    private bool GetBool(string Key, bool Default)
    {
        return Get(Key, Default ? "1" : "0") == "1";
    }

    private void Set(string Key, object Value)
    {
        mValues[Key] = Value is bool ? ((bool)Value ? "1" : "0") : Value.ToString();
    }

    private void LoadFromDisk()
    {
        if (!File.Exists(FilePath))
        {
            return;
        }
        foreach (string line in File.ReadAllLines(FilePath))
        {
            int separator = line.IndexOf('=');
            if (separator > 0)
            {
                mValues[line.Substring(0, separator)] = line.Substring(separator + 1);
            }
        }
    }

    public void SaveToDisk()
    {
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, string> pair in mValues)
        {
            lines.Add(pair.Key + "=" + pair.Value);
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllLines(FilePath, lines.ToArray());
    }

    /// <summary>
    /// Forgets the progress (chapters, levels, scores, medals, Facebook posts); options and
    /// purchases stay.
    /// </summary>
    public void ResetProgress()
    {
        foreach (string key in new List<string>(mValues.Keys))
        {
            if (key.StartsWith("Chapter.") || key.StartsWith("Level.") || key.StartsWith("Bonus.") || key.StartsWith("Score.")
                || key.StartsWith("Medal.") || key.StartsWith("Post.") || key == "LastSelectedChapter")
            {
                mValues.Remove(key);
            }
        }
    }

    /// <summary>
    /// Opens every chapter, level and bonus level.
    /// </summary>
    public void UnlockProfile()
    {
        for (int chapter = 1; chapter <= ProjectConfig.LevelCountByChapter.Length; chapter++)
        {
            UnlockChapter(chapter);
            SetLastUnlockedLevel(chapter, ProjectConfig.LevelCountByChapter[chapter - 1]);
        }
        for (int level = 1; level <= ProjectConfig.LevelCountByChapter[0]; level++)
        {
            UnlockBonusLevel(level);
        }
    }
    #endregion

    public static bool HasPurchasedSomething()
    {
        foreach (string key in Instance.mValues.Keys)
        {
            if (key.StartsWith("Purchase."))
            {
                return true;
            }
        }
        return false;
    }

    public static bool NewPricePolicyDisplayed()
    {
        return Instance.GetBool("PricePolicyDisplayed", false);
    }

    public static void SetPricePolicyDisplayed()
    {
        Instance.Set("PricePolicyDisplayed", true);
    }

    public GameMode GameMode
    {
        get { return GetGameMode(); }
    }

    public GameMode GetGameMode()
    {
        return (GameMode)Enum.Parse(typeof(GameMode), Get("GameMode", "Easy"));
    }

    public void ToggleExpertMode()
    {
        Set("GameMode", GetGameMode() == GameMode.Expert ? GameMode.Easy : GameMode.Expert);
    }

    #region Options
    public bool GetSoundEnabled()
    {
        return GetBool("Sound", true);
    }

    public void ToggleSound()
    {
        Set("Sound", !GetSoundEnabled());
    }

    public bool GetMusicEnabled()
    {
        return GetBool("Music", true);
    }

    public void ToggleMusic()
    {
        Set("Music", !GetMusicEnabled());
    }

    public bool GetLeftHandedOption()
    {
        return GetBool("LeftHanded", false);
    }

    public void ToggleHandedOption()
    {
        Set("LeftHanded", !GetLeftHandedOption());
    }

    public bool GetNewsletterSubscription()
    {
        return GetBool("Newsletter", false);
    }

    public void SetNewsletterSubscription()
    {
        Set("Newsletter", true);
    }
    #endregion

    #region Progress
    public bool IsChapterLocked(int Chapter)
    {
        return !GetBool("Chapter." + Chapter, false);
    }

    /// <summary>
    /// Opens the chapter at its first level at least.
    /// </summary>
    public void UnlockChapter(int Chapter)
    {
        Set("Chapter." + Chapter, true);
        SetLastUnlockedLevel(Chapter, 1);
    }

    /// <summary>
    /// A locked chapter with a gold-medal price is ready once the chapter before it is open and the
    /// player holds that many gold medals, over every chapter, in the given mode.
    /// </summary>
    public bool IsChapterReadyToUnlock(int Chapter, GameMode Mode)
    {
        int price = ProjectConfig.PointToUnlockChapter[Chapter - 1];
        if (!IsChapterLocked(Chapter) || price == 0 || IsChapterLocked(Chapter - 1))
        {
            return false;
        }
        int points = 0;
        for (int chapter = 1; chapter <= ProjectConfig.LevelCountByChapter.Length; chapter++)
        {
            points += GetPlayerPointsForChapter(chapter, Mode);
        }
        return points >= price;
    }

    /// <summary>
    /// Every level of every chapter has a score in this mode.
    /// </summary>
    public bool IsAllChapterCompleted(GameMode Mode)
    {
        for (int chapter = 1; chapter <= ProjectConfig.LevelCountByChapter.Length; chapter++)
        {
            for (int level = 1; level <= ProjectConfig.LevelCountByChapter[chapter - 1]; level++)
            {
                if (!mValues.ContainsKey("Score." + Mode + "." + chapter + "-" + level))
                {
                    return false;
                }
            }
        }
        return true;
    }

    public int GetLastSelectedChapter()
    {
        return int.Parse(Get("LastSelectedChapter", "2"));
    }

    public void SetLastSelectedChapter(int Chapter)
    {
        Set("LastSelectedChapter", Chapter);
    }

    public int GetLastUnlockedLevel(int Chapter)
    {
        return GetInt("Level." + Chapter);
    }

    /// <summary>
    /// The last unlocked level only goes up: replaying an earlier level locks nothing again.
    /// </summary>
    public void SetLastUnlockedLevel(int Chapter, int Level)
    {
        Set("Level." + Chapter, Math.Max(Level, GetLastUnlockedLevel(Chapter)));
    }

    public bool GetBonusLevelUnlocked(int Level)
    {
        return GetBool("Bonus." + Level, false);
    }

    /// <summary>
    /// A bonus level opens the bonus chapter (chapter 1) with it.
    /// </summary>
    public void UnlockBonusLevel(int Level)
    {
        Set("Bonus." + Level, true);
        Set("Chapter.1", true);
    }

    public int GetLevelScore(string LevelID, GameMode Mode)
    {
        return GetInt("Score." + Mode + "." + LevelID);
    }

    /// <summary>
    /// Keeps the best score of the level.
    /// </summary>
    public void SetLevelScore(string LevelID, int Score, GameMode Mode)
    {
        Set("Score." + Mode + "." + LevelID, Math.Max(Score, GetLevelScore(LevelID, Mode)));
    }

    public ScoreManager.Medal GetLevelMedal(string LevelID, GameMode Mode)
    {
        return (ScoreManager.Medal)Enum.Parse(typeof(ScoreManager.Medal), Get("Medal." + Mode + "." + LevelID, "None"));
    }

    /// <summary>
    /// Keeps the best medal of the level.
    /// </summary>
    public void SetLevelMedal(string LevelID, ScoreManager.Medal Medal, GameMode Mode)
    {
        if (Medal > GetLevelMedal(LevelID, Mode))
        {
            Set("Medal." + Mode + "." + LevelID, Medal);
        }
    }

    /// <summary>
    /// A chapter's points are its levels won with a gold medal.
    /// </summary>
    public int GetPlayerPointsForChapter(int Chapter, GameMode Mode)
    {
        int points = 0;
        for (int level = 1; level <= ProjectConfig.LevelCountByChapter[Chapter - 1]; level++)
        {
            if (GetLevelMedal(Chapter + "-" + level, Mode) == ScoreManager.Medal.Gold)
            {
                points++;
            }
        }
        return points;
    }
    #endregion

    #region Purchases and Facebook
    public bool IsItemPurchased(string ProductID)
    {
        return GetBool("Purchase." + ProductID, false);
    }

    private void OnPurchaseSucceeded(string ProductID)
    {
        Set("Purchase." + ProductID, true);
        SaveToDisk();
    }

    private void OnRestoreSucceeded()
    {
        foreach (string productID in StoreManager.Instance.GetRestoredProduct())
        {
            Set("Purchase." + productID, true);
        }
        SaveToDisk();
    }

    public bool GetFacebookLoginUnlocked()
    {
        return GetBool("FacebookLogin", false);
    }

    public bool IsFacebookPostSent(int Chapter)
    {
        return GetBool("Post." + Chapter, false);
    }

    public void SetFacebookPostSent(int Chapter)
    {
        Set("Post." + Chapter, true);
    }
    #endregion
}
