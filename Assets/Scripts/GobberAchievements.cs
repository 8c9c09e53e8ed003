/*
 * Registers the game's achievements and leaderboards with AchievementManager at startup and stores
 * their progress in PreviewLabs.PlayerPrefs through the AchievementSerializer methods. Start hands
 * this object to the manager first, then sets the achievement and leaderboard dictionaries keyed
 * by the string constants, subscribes to the completion and reset events, and records which
 * achievements already report completed. The static helpers are called from elsewhere: ReportScore
 * sums a chapter's level scores for one leaderboard, UpdateChapterAchievements and
 * UpdateFacebookPosts check profile progress and trigger achievements, and OnLevelStart resets
 * per-level counters. The object survives scene loads, so its event handlers stay attached.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;


public class GobberAchievements : MonoBehaviour, AchievementSerializer
{
    /// <summary>
    /// Each constant is both the ID passed to an achievement's constructor and its key in the
    /// dictionary built in Start, so the static helpers fetch it again with Get&lt;T&gt; using the
    /// same constant.
    /// </summary>
    public const string GobberTheOgre = "gobbertheogre";
    public const string GetDizzyYet = "getdizzyyet";
    public const string BugFighterAce = "bugfighterace";
    public const string DancingWithTheStars = "dancingwiththestars";
    public const string APrettyStrongStomach = "aprettystrongstomach";
    public const string RainbowNinja = "rainbowninja";
    public const string MakeUpYourMind = "makeupyourmind";
    public const string PromisingPupil = "promisingpupil";
    public const string AptRookie = "aptrookie";
    public const string WayOfTheCobra = "wayofthecobra";
    public const string WayOfTheTiger = "wayofthetiger";
    public const string WayOfThePrayingMantis = "wayoftheprayingmantis";
    public const string LikeTheFeather = "likethefeather";
    public const string IceGoldGobber = "icegoldgobber";
    public const string Medic = "medic";
    public const string GobberNinja = "gobberninja";
    public const string GobberNinjaMaster = "gobberninjamaster";
    public const string LeapOfFaith = "leapoffaith";
    public const string IAmLegend = "iamlegend";
    public const string SharpLicker = "sharplicker";
    public const string BlooBuzz = "bloobuzz";
    public const string GobberSaysThanks = "gobbersaysthanks";
    public const string Viralist = "viralist";
    public const string GobbersBestFriend = "gobbersbestfriend";
    /// <summary>
    /// Holds the IDs seen as completed: seeded in Start, added to by the AchievementCompleted event
    /// and emptied when the manager signals that a reset finished.
    /// </summary>
    private HashSet<string> achievementsCompleted = new HashSet<string>();

    public static string LeaderboardID(GameMode mode, ChapterID chapter)
    {
        // Row 0 holds the expert IDs and row 1 the normal IDs; columns run bonus, tutorial, then
        // chapters 1 to 5.
        string[,] leaderboardIDs =
        {
            {
                "leaderboard.expert.bonus",
                "leaderboard.expert.tutorial",
                "leaderboard.expert.chapter1",
                "leaderboard.expert.chapter2",
                "leaderboard.expert.chapter3",
                "leaderboard.expert.chapter4",
                "leaderboard.expert.chapter5"
            },
            {
                "leaderboard.normal.bonus",
                "leaderboard.normal.tutorial",
                "leaderboard.normal.chapter1",
                "leaderboard.normal.chapter2",
                "leaderboard.normal.chapter3",
                "leaderboard.normal.chapter4",
                "leaderboard.normal.chapter5"
            }
        };
        // Both enum values are shifted down by one to index the table, so a mode of 1 picks the
        // expert row and a chapter of 1 picks the bonus column; for example mode 2 with chapter 3
        // gives row 1, column 2, "leaderboard.normal.chapter1". A mode outside 1 to 2 or a chapter
        // outside 1 to 7 throws IndexOutOfRangeException.
        return leaderboardIDs[(int) mode - 1, (int) chapter - 1];
    }

    public static void ReportScore(GameMode mode, ChapterID chapter)
    {
        // LevelCountByChapter is indexed from zero, so chapter value 3 reads entry 2.
        int chapterLevelCount = ProjectConfig.LevelCountByChapter[(int) chapter - 1];
        long score = 0;
        // Level numbers run from 1 to chapterLevelCount.
        for( int level = 1; level <= chapterLevelCount; ++level)
        {
            // Builds IDs such as "3-1", "3-2" and so on, the chapter-level form that
            // DataManager.GetLevel splits on the hyphen; the scores are summed into a long.
            string lvlID = String.Join("-", new [] { ((int) chapter).ToString(), level.ToString() });
            score += Profile.Instance.GetLevelScore(lvlID, mode);
        }
        ReportScore(mode, chapter, score);
    }

    private static void ReportScore(GameMode mode, ChapterID chapter, long score)
    {
        AchievementManager.Instance.ReportScore(LeaderboardID(mode, chapter), score);
    }

    // Use this for initialization
    void Awake()
    {
        // Keeps this object, and with it the handlers attached in Start, alive across scene loads.
        GameObject.DontDestroyOnLoad(gameObject);
    }
    void Start()
    {
        if (AchievementManager.Instance == null)
        {
            Debug.LogError("No StoreManager was loaded");
        }
        // Init receives this object as the AchievementSerializer before any achievements or
        // leaderboards are set.
        AchievementManager.Instance.Init(this);

        // Each entry's class is the one later requested through Get<T>: BugFighterAce,
        // DancingWithTheStars, MakeUpYourMind and Medic are restarted as MultipleTriggers,
        // SharpLicker is reset as a SharpLicker, and the chapter, ninja, legend and best-friend
        // entries are triggered as SingleTrigger.
        Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>{
            {GobberTheOgre, new CountAchievement(GobberTheOgre, 250, false)},
            {GetDizzyYet, new CountAchievement(GetDizzyYet, 100, false)},
            {BugFighterAce, new MultipleTriggers(BugFighterAce, 5, false, false)},
            {DancingWithTheStars, new MultipleTriggers(DancingWithTheStars, 20, false, false)},
            {APrettyStrongStomach, new CountAchievement(APrettyStrongStomach, 50, false)},
            {RainbowNinja, new CountAchievement(RainbowNinja, 100, false)},
            {MakeUpYourMind, new MultipleTriggers(MakeUpYourMind, 10, false, false)},
            {PromisingPupil, new SingleTrigger(PromisingPupil, false)},
            {AptRookie, new SingleTrigger( AptRookie, false)},
            {WayOfTheCobra, new SingleTrigger(WayOfTheCobra, false)},
            {WayOfTheTiger, new SingleTrigger(WayOfTheTiger, false)},
            {WayOfThePrayingMantis, new SingleTrigger(WayOfThePrayingMantis, false)},
            {LikeTheFeather, new SingleTrigger(LikeTheFeather, false)},
            {IceGoldGobber, new SingleTrigger(IceGoldGobber, false)},
            {Medic, new MultipleTriggers(Medic, 10, false, false)},
            {GobberNinja, new SingleTrigger(GobberNinja, false)},
            {GobberNinjaMaster, new SingleTrigger(GobberNinjaMaster, false)},
            {LeapOfFaith, new SingleTrigger(LeapOfFaith, false)},
            {IAmLegend, new SingleTrigger(IAmLegend, false)},
            {SharpLicker, new SharpLicker(SharpLicker, 25, false)},
            {BlooBuzz, new SingleTrigger(BlooBuzz, false)},
            {GobberSaysThanks, new SingleTrigger(GobberSaysThanks, false)},
            {Viralist, new SingleTrigger(Viralist, false)},
            {GobbersBestFriend, new SingleTrigger(GobbersBestFriend, false)}
        };


        AchievementManager.Instance.SetAchievements(achievements);

        // Keys and names come from LeaderboardID, the same function ReportScore uses, so a
        // reported ID finds its entry here.
        AchievementManager.Instance.SetLeaderboards(new Dictionary<string, Leaderboard>{
                {LeaderboardID(GameMode.Easy, ChapterID.Tutorial), new Leaderboard(LeaderboardID(GameMode.Easy, ChapterID.Tutorial))},
                {LeaderboardID(GameMode.Easy, ChapterID.Chapter1), new Leaderboard(LeaderboardID(GameMode.Easy, ChapterID.Chapter1))},
                {LeaderboardID(GameMode.Easy, ChapterID.Chapter2), new Leaderboard(LeaderboardID(GameMode.Easy, ChapterID.Chapter2))},
                {LeaderboardID(GameMode.Easy, ChapterID.Chapter3), new Leaderboard(LeaderboardID(GameMode.Easy, ChapterID.Chapter3))},
                {LeaderboardID(GameMode.Easy, ChapterID.Chapter4), new Leaderboard(LeaderboardID(GameMode.Easy, ChapterID.Chapter4))},
                {LeaderboardID(GameMode.Easy, ChapterID.Count), new Leaderboard(LeaderboardID(GameMode.Easy, ChapterID.Count))},
                {LeaderboardID(GameMode.Easy, ChapterID.MinimunValue), new Leaderboard(LeaderboardID(GameMode.Easy, ChapterID.MinimunValue))},
                {LeaderboardID(GameMode.Expert, ChapterID.Tutorial), new Leaderboard(LeaderboardID(GameMode.Expert, ChapterID.Tutorial))},
                {LeaderboardID(GameMode.Expert, ChapterID.Chapter1), new Leaderboard(LeaderboardID(GameMode.Expert, ChapterID.Chapter1))},
                {LeaderboardID(GameMode.Expert, ChapterID.Chapter2), new Leaderboard(LeaderboardID(GameMode.Expert, ChapterID.Chapter2))},
                {LeaderboardID(GameMode.Expert, ChapterID.Chapter3), new Leaderboard(LeaderboardID(GameMode.Expert, ChapterID.Chapter3))},
                {LeaderboardID(GameMode.Expert, ChapterID.Chapter4), new Leaderboard(LeaderboardID(GameMode.Expert, ChapterID.Chapter4))},
                {LeaderboardID(GameMode.Expert, ChapterID.Count), new Leaderboard(LeaderboardID(GameMode.Expert, ChapterID.Count))},
                {LeaderboardID(GameMode.Expert, ChapterID.MinimunValue), new Leaderboard(LeaderboardID(GameMode.Expert, ChapterID.MinimunValue))}
        });

        // Handlers attached here are detached again in OnApplicationQuit.
        AchievementManager.Instance.AchievementCompleted += AchievementCompleted;
        AchievementManager.Instance.ResetAchievementsFinished += ResetAchievementsFinished;

        // Seeds the completed set from the Completed flag of each achievement in the dictionary
        // just handed to the manager.
        foreach (var achievement in achievements)
        {
            if (achievement.Value.Completed)
            {
                achievementsCompleted.Add(achievement.Key);
            }
        }
    }

    private void OnApplicationQuit()
    {
        // Handlers are only detached when the manager instance is not null.
        if (AchievementManager.Instance != null)
        {
            AchievementManager.Instance.AchievementCompleted -= AchievementCompleted;
            AchievementManager.Instance.ResetAchievementsFinished -= ResetAchievementsFinished;
        }
    }

    void AchievementCompleted(string id)
    {
        achievementsCompleted.Add(id);
    }

    void ResetAchievementsFinished()
    {
        achievementsCompleted.Clear();
    }

    void OnGUI()
    {
        
    }

    #region Serialization

    /// <summary>
    /// Every setter calls Flush straight after its own write, not once for a batch of writes.
    /// </summary>
    public void SaveInt(string ID, int value)
    {
        PreviewLabs.PlayerPrefs.SetInt(ID, value);
        PreviewLabs.PlayerPrefs.Flush();
    }

    public int LoadInt(string ID, int defaultValue)
    {
        return PreviewLabs.PlayerPrefs.GetInt(ID, defaultValue);
    }

    public void SaveFloat(string ID, float value)
    {
        PreviewLabs.PlayerPrefs.SetFloat(ID, value);
        PreviewLabs.PlayerPrefs.Flush();
    }

    public float LoadFloat(string ID, float defaultValue)
    {
        return PreviewLabs.PlayerPrefs.GetFloat(ID, defaultValue);
    }

    public void SaveBool(string ID, bool value)
    {
        // Booleans are stored as 1 or 0; LoadBool reads any stored value other than 1 as false,
        // and a missing key falls back to the default encoded the same way.
        PreviewLabs.PlayerPrefs.SetInt(ID, value ? 1 : 0);
        PreviewLabs.PlayerPrefs.Flush();
    }

    public bool LoadBool(string ID, bool defaultValue)
    {
        return (PreviewLabs.PlayerPrefs.GetInt(ID, defaultValue ? 1 : 0)) == 1;
    }

    public void SaveLong(string ID, long value)
    {
        // Longs are kept as decimal strings, so LoadLong parses them back; the default is turned
        // into a string first so a missing key parses to the default, while stored text that is
        // not a number makes Int64.Parse throw.
        PreviewLabs.PlayerPrefs.SetString(ID, value.ToString());
        PreviewLabs.PlayerPrefs.Flush();
    }

    public long LoadLong(string ID, long defaultValue)
    {
        return Int64.Parse(PreviewLabs.PlayerPrefs.GetString(ID, defaultValue.ToString()));
    }
    #endregion

    public static void UpdateChapterAchievements()
    {
        // In Easy mode each of the seven chapters has its own achievement, in array order from
        // chapter 1 to 7; a chapter counts once the player's Easy points for it equal its level
        // count from LevelCountByChapter.
        if (Profile.Instance.GetGameMode() == GameMode.Easy)
        {
            SingleTrigger[] chapterAchievements = new SingleTrigger[]
            {
                AchievementManager.Instance.Get<SingleTrigger>(IceGoldGobber),
                AchievementManager.Instance.Get<SingleTrigger>(PromisingPupil),
                AchievementManager.Instance.Get<SingleTrigger>(AptRookie),
                AchievementManager.Instance.Get<SingleTrigger>(WayOfTheCobra),
                AchievementManager.Instance.Get<SingleTrigger>(WayOfTheTiger),
                AchievementManager.Instance.Get<SingleTrigger>(WayOfThePrayingMantis),
                AchievementManager.Instance.Get<SingleTrigger>(LikeTheFeather)
            };

            StringBuilder completed = new StringBuilder();
            int count = 0;

            for (int chapter = 0; chapter < chapterAchievements.Length; ++chapter)
            {
                int points = Profile.Instance.GetPlayerPointsForChapter(chapter + 1, GameMode.Easy);
                int levelCount = ProjectConfig.LevelCountByChapter[chapter];
                if (points == levelCount)
                {
                    ++count;
                    SingleTrigger chapterAchievement = chapterAchievements[chapter];
                    // Trigger is followed by ReportProgress for every achievement fired here;
                    // chapters that already qualified are triggered again on each call.
                    chapterAchievement.Trigger();
                    chapterAchievement.ReportProgress();
                }
            }

            // GobberNinjaMaster fires only when all seven chapters match; GobberNinja below
            // depends on IsAllChapterCompleted instead, not on this count.
            if (count == 7)
            {
                SingleTrigger ninjaMaster = AchievementManager.Instance.Get<SingleTrigger>(GobberNinjaMaster);
                ninjaMaster.Trigger();
                ninjaMaster.ReportProgress();
            }

            if (Profile.Instance.IsAllChapterCompleted(GameMode.Easy))
            {
                SingleTrigger ninja = AchievementManager.Instance.Get<SingleTrigger>(GobberNinja);
                ninja.Trigger();
                ninja.ReportProgress();
            }
        }
        else
        {
            int count = 0;

            // In Expert mode chapters are only counted, with no per-chapter achievement; IAmLegend
            // fires when all seven match.
            for (int chapter = 0; chapter < 7; ++chapter)
            {
                int points = Profile.Instance.GetPlayerPointsForChapter(chapter + 1, GameMode.Expert);
                int levelCount = ProjectConfig.LevelCountByChapter[chapter];
                if (points == levelCount)
                {
                    ++count;
                }
            }

            if (count == 7)
            {
                SingleTrigger iAmLegend = AchievementManager.Instance.Get<SingleTrigger>(IAmLegend);
                iAmLegend.Trigger();
                iAmLegend.ReportProgress();
            }
        }
    }

    public static void OnLevelStart()
    {
        // Restarts the four MultipleTriggers achievements and resets SharpLicker, so their counts
        // start over each time this is called.
        AchievementManager.Instance.Get<MultipleTriggers>(BugFighterAce).Restart();
        AchievementManager.Instance.Get<MultipleTriggers>(DancingWithTheStars).Restart();
        AchievementManager.Instance.Get<MultipleTriggers>(MakeUpYourMind).Restart();
        AchievementManager.Instance.Get<MultipleTriggers>(Medic).Restart();
        AchievementManager.Instance.Get<SharpLicker>(SharpLicker).Reset();
    }

    public static void UpdateFacebookPosts()
    {
        int count = 0;

        // Chapters 1 to 7 are checked; five posts sent or more trigger the achievement.
        for (int chapter = 1; chapter <= 7; ++chapter)
        {
            bool sent = Profile.Instance.IsFacebookPostSent(chapter);
            if (sent)
            {
                ++count;
            }
        }

        // For example, posts sent for chapters 1, 2, 4, 5 and 7 give a count of 5 and trigger
        // GobbersBestFriend; it is triggered again on every later call while the count stays at
        // five or more.
        if (count >= 5)
        {
            SingleTrigger bestFriend = AchievementManager.Instance.Get<SingleTrigger>(GobbersBestFriend);
            bestFriend.Trigger();
            bestFriend.ReportProgress();
        }
    }
}
