/*
 * Checks achievements and leaderboards end to end: each test resets the game and loads the menu
 * scene, which registers the achievements. The test then drives them through the manager's calls,
 * as gameplay would. The first test starts again on the same persistent folder, so that progress,
 * completions and level scores have to come back from there. The others each check one rule: a
 * miss voiding a level, stars counted per flight, a near-limit window, a capped duration and a
 * best-score leaderboard.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Achievements and leaderboards, as the menu scene's GobberAchievements sets them up and the gameplay reports them.
public class AchievementTests
{
    /// <summary>
    /// Reads Instance on every use, so after a restart it gives whichever manager is current.
    /// </summary>
    static AchievementManager Manager { get { return AchievementManager.Instance; } }

    // The game's start in the given persistent folder: the menu scene, whose GobberAchievements registers everything.
    static void StartGame(string persistent)
    {
        EngineHost.SetFolders(Path.Combine(TestGame.Root, "Assets"), persistent);
        TestGame.Load("MenuLoader");
    }

    [Fact]
    public void ProgressAndLevelScoresAreSavedAndRestoredOnTheNextStart()
    {
        // Keeps the new persistent folder so that the second start below reads the same saves.
        string persistent = TestGame.Reset();
        StartGame(persistent);
        var completed = new List<string>();
        Manager.AchievementCompleted += completed.Add;

        // A level licked through without a miss (TongueController), two pendulum loops, 20 stars in one flight.
        var licker = Manager.Get<SharpLicker>("sharplicker");
        for (int i = 0; i < 25; i++) licker.Trigger();
        licker.OnLevelCompleted();
        var dizzy = Manager.Get<CountAchievement>("getdizzyyet");
        for (int i = 0; i < 2; i++) { dizzy.AddToCount(1); dizzy.ReportProgress(); }
        var stars = Manager.Get<MultipleTriggers>("dancingwiththestars");
        for (int i = 0; i < 20; i++) { stars.Trigger(); stars.ReportProgress(); }
        // The tutorial chapter's ten level scores make its leaderboard score.
        for (int level = 1; level <= 10; level++) Profile.Instance.SetLevelScore("2-" + level, 100 * level, GameMode.Easy);
        // Sums the ten scores: 100 × (1 + … + 10) = 5500, the best that is checked later.
        GobberAchievements.ReportScore(GameMode.Easy, ChapterID.Tutorial);
        // getdizzyyet stays out of the list: 2 of its 100 loops is not enough.
        Assert.Equal(new[] { "sharplicker", "dancingwiththestars" }, completed);

        // The returned folder is dropped; the earlier one is reused so that saved state is read
        // back.
        TestGame.Reset();
        StartGame(persistent);
        completed.Clear();
        Manager.AchievementCompleted += completed.Add;
        // Already saved as succeeded, so this raises no second completion.
        Manager.Get<SharpLicker>("sharplicker").OnLevelCompleted();
        Assert.Empty(completed);
        string achievements = TestGame.Logged(Manager.ShowAchievements);
        Assert.Contains("[sharplicker: count=0, target=25, missed=False, succeeded=True] 100%", achievements);
        Assert.Contains("[getdizzyyet: count=2, target=100] 2%", achievements);
        Assert.Contains("[dancingwiththestars: count=0, target=20, succeeded=True] 100%", achievements);
        Assert.Contains("[gobbertheogre: count=0, target=250] 0%", achievements);
        Assert.Contains("leaderboard.normal.tutorial (the platform's page is not available here): best 5500", TestGame.Logged(Manager.ShowDefaultLeaderboard));
    }

    [Fact]
    public void SharpLickerMissVoidsTheLevelButNotAnEarlierSuccess()
    {
        StartGame(TestGame.Reset());
        var licker = Manager.Get<SharpLicker>("sharplicker");
        for (int i = 0; i < 24; i++) licker.Trigger();
        // The 25th trigger comes after the miss, so the level fails even though the count reaches
        // 25.
        licker.Miss();
        licker.Trigger();
        licker.OnLevelCompleted();
        Assert.False(licker.Completed);

        GobberAchievements.OnLevelStart();
        for (int i = 0; i < 25; i++) licker.Trigger();
        licker.OnLevelCompleted();
        // The success is already banked; this later miss must not undo it.
        GobberAchievements.OnLevelStart();
        licker.Miss();
        licker.OnLevelCompleted();
        Assert.True(licker.Completed);
    }

    [Fact]
    public void StarsCountOnlyWithinOneFlight()
    {
        StartGame(TestGame.Reset());
        var stars = Manager.Get<MultipleTriggers>("dancingwiththestars");
        for (int i = 0; i < 19; i++) stars.Trigger();
        // 19 stars, a reset, then 1 more: 1 in this flight, not the 20 needed.
        stars.Restart(); // landing (BHVBase)
        stars.Trigger();
        Assert.False(stars.Completed);
    }

    [Fact]
    public void ThatWasCloseTriggersOnlyWithinTheToleranceBeforeTheLimit()
    {
        StartGame(TestGame.Reset());
        var close = new ThatWasClose("thatwasclose", 3, false);
        // Above the limit (101), or 3 below it (97), does not count; 98 is inside the window.
        close.TryBeatingAchieve(101, 100);
        close.TryBeatingAchieve(97, 100);
        Assert.False(close.Completed);
        close.TryBeatingAchieve(98, 100);
        Assert.True(close.Completed);
    }

    [Fact]
    public void TotalDurationIsCappedAtItsTarget()
    {
        StartGame(TestGame.Reset());
        var played = new TotalDuration("totalduration", 0.5f, false);
        played.Start();
        EngineHost.Frames(60);
        played.Stop();
        // Sixty frames pass, yet the time stays at the 0.5 target, so progress is exactly 100.
        Assert.Equal(0.5f, played.totalTime);
        Assert.Equal(100f, played.GetProgress());
    }

    [Fact]
    public void LeaderboardKeepsTheBestScore()
    {
        StartGame(TestGame.Reset());
        string id = GobberAchievements.LeaderboardID(GameMode.Expert, ChapterID.Chapter3);
        Manager.ReportScore(id, 500);
        // A lower second score leaves the best at 500.
        Manager.ReportScore(id, 300);
        Assert.Contains("best 500", TestGame.Logged(() => Manager.ShowLeaderboard(id)));
    }
}
