/*
 * Tests that drive whole scenes through the helpers in TestGame and the simulated touches, frames
 * and GUI clicks of EngineHost, then read the result from the game's own singletons, the screen in
 * focus, the objects found by name and the captured log. Each test begins with Reset, called
 * directly or through Play, so no profile, singleton or handler from an earlier test carries over.
 * Log and Focus are shared by the tests, and SwipeToward moves the player toward a named object of
 * the level.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;
using Object = UnityEngine.Object;

// The in-game interface, the store, social and ad jobs, through the scenes and the game's own scripts.
public class UiTests
{
    // What the game logs from now on.
    static StringWriter Log()
    {
        // Unlike Logged, the writer stays in place after this returns, and it keeps growing, so a
        // later Contains check sees everything logged since this call.
        var log = new StringWriter();
        EngineHost.Log = log;
        return log;
    }

    /// <summary>
    /// The name ScreenManager gives for its current screen, used to tell which menu or HUD screen
    /// is up.
    /// </summary>
    static string Focus { get { return ScreenManager.Instance.GetCurrentScreenName(); } }

    // A finger moved from the middle of the screen toward the named object of the level, and lifted.
    static void SwipeToward(string name)
    {
        Vector2 middle = new Vector2(Screen.width / 2f, Screen.height / 2f);
        // World offset from the player to the object; the Vector3 result is cut to its x and y.
        Vector2 direction = GameObject.Find(name).transform.position - GameController.Instance.Player.GetPlayerPosition();
        // Each phase gets its own frame, so the game reads a press and then a release.
        EngineHost.Touch(TouchPhase.Began, middle); EngineHost.Frame();
        // Only the direction counts: the swipe is always 200 pixels long. On the 960 by 640 screen
        // set by Reset, an object straight to the right ends the swipe at (680, 320).
        EngineHost.Touch(TouchPhase.Ended, middle + direction.normalized * 200f); EngineHost.Frame();
    }

    [Fact]
    public void ThePauseMenuPausesContinuesSkipsAndGoesHomeAndTheCameraButtonRestartsAndALevelPlaysItsMusicUnlessItIsOff()
    {
        Play(2, 3);
        var parameters = DataLoader.GetOrCreateParamObject();
        Assert.Equal("InGameScreen", Focus);
        int music;
        // The music index given back is not used; only whether the track plays is checked.
        Assert.True(SoundManager.Instance.IsMusicPlaying("InGame", out music));
        TestGame.Tap("PauseButton");
        Assert.True(PauseManager.Instance.IsGamePaused());
        Assert.NotNull(GameObject.Find("ContinueButton"));
        // The restart button is on the HUD and is not shown under the pause menu.
        Assert.Null(GameObject.Find("RestartButton"));
        TestGame.Tap("ContinueButton");
        Assert.False(PauseManager.Instance.IsGamePaused());
        Assert.Null(GameObject.Find("ContinueButton"));

        // The camera button restarts the level in place: one reset counted and the reset plane
        // drawn.
        TestGame.Tap("RestartButton");
        Assert.Equal(1, GameController.Instance.Player.mResetCount);
        Assert.True(GameObject.Find("ResetPlane").renderer.enabled);
        EngineHost.Frames(40);
        TestGame.Tap("PauseButton");
        TestGame.Tap("SkipButton");
        // Skip leaves for the loading screen with level 2-4 queued and unlocks it, and the game is
        // no longer paused.
        Assert.Equal("LoadingScreen", Focus);
        Assert.Equal("2-4", parameters.LevelToLoad);
        Assert.Equal(4, Profile.Instance.GetLastUnlockedLevel(2));
        Assert.False(PauseManager.Instance.IsGamePaused());
        // A press alone, with no release, on the loading screen is enough to go on into the level.
        EngineHost.Touch(TouchPhase.Began, new Vector2(10f, 10f)); EngineHost.Frames(30);
        Assert.Equal("InGameScreen", Focus);

        TestGame.Tap("PauseButton");
        TestGame.Tap("HomeButton");
        // Home loads the menu scene itself, on its main screen and its own music.
        Assert.Equal("MenuLoader", Application.loadedLevelName);
        Assert.Equal("MainScreen", Focus);
        Assert.True(SoundManager.Instance.IsMusicPlaying("Menu", out music));

        TestGame.Tap("OptionsButton");
        // The music button in the options turns music off, and the setting holds into the next
        // level.
        TestGame.Tap("MusicButton");
        // The level is loaded straight from the menu, with whatever chapter and level the
        // parameters hold from before.
        Load("InGame");
        Until(() => GameController.Instance.Player != null && GameController.Instance.Player.IsPlayerControlActivated);
        Assert.False(SoundManager.Instance.IsMusicPlaying("InGame", out music));
    }

    // The pause fades the level's music out from the volume it plays at, in a scene whose music plays at half volume.
    [Fact]
    public void ThePauseFadesTheMusicOutFromItsOwnVolume()
    {
        Reset();
        Load("MenuLoader");
        var parameters = DataLoader.GetOrCreateParamObject();
        parameters.CurrentChapter = 2;
        parameters.CurrentLevel = 3;
        // Play is not used so that the music volume can be set one frame into the level, before
        // the player takes control.
        Load("InGame", 1);
        SoundManager.Instance.myGenericMusicVolume = 0.5f;
        Until(() => GameController.Instance.Player != null && GameController.Instance.Player.IsPlayerControlActivated);
        AudioSource music = SoundManager.Instance.mySoundPoolObject.First(pool => pool.name == "InGame").myAudioSource;
        // Exact equality: the music has to reach the set volume of 0.5 before the pause.
        Until(() => music.volume == 0.5f);
        // Only 3 frames after the release, so the fade has just begun; the range checks that it
        // starts from 0.5 and not from full volume.
        TestGame.Tap("PauseButton", 3);
        Assert.InRange(music.volume, 0.4f, 0.5f);
    }

    // A press on a HUD button that the device cancels leaves the button: the next tap elsewhere is the game's.
    [Fact]
    public void AHudButtonPressCancelledDoesNotFireOnTheNextTapElsewhere()
    {
        Play(2, 1);
        SimpleButton pause = GameObject.Find("PauseButton").GetComponent<SimpleButton>();
        Vector2 point = pause.ActiveCamera.WorldToScreenPoint(pause.transform.position);
        EngineHost.Touch(TouchPhase.Began, point); EngineHost.Frame();
        // The device cancels the press instead of lifting it on the button.
        EngineHost.Touch(TouchPhase.Canceled, point); EngineHost.Frame();
        // The middle of the 960 by 640 screen, far from the pause button.
        EngineHost.Touch(TouchPhase.Began, new Vector2(480f, 320f)); EngineHost.Frame();
        EngineHost.Touch(TouchPhase.Ended, new Vector2(480f, 320f)); EngineHost.Frames(30);
        Assert.False(PauseManager.Instance.IsGamePaused());
    }

    // Job "level end", then the score screen: reaching the end trigger starts the outro (clock stopped, camera zooming
    // on the player, bars), then the score screen; a gold medal plays the kata before the score box.
    [Fact]
    public void TheEndTriggerEndsTheLevelThenItsScoreIsShownAndKeptAndTheNextLevelIsOpen()
    {
        PlayerController player = Play(2, 1);
        var parameters = DataLoader.GetOrCreateParamObject();
        var licker = AchievementManager.Instance.Get<SharpLicker>(GobberAchievements.SharpLicker);
        // The 24 licks leave the streak one lick short of complete.
        for (int i = 0; i < 24; i++) licker.Trigger(); // 24 licks without a miss: the hook makes 25
        // Through the star on the swing, then let go over the gap onto the bug and the end.
        SwipeToward("SphereHook");
        // Past x 7.5 the player is over the gap; a touch of 10 pixels to the right then lets go.
        Until(() => player.GetPlayerPosition().x > 7.5f);
        EngineHost.Touch(TouchPhase.Began, new Vector2(480f, 320f)); EngineHost.Frame();
        EngineHost.Touch(TouchPhase.Ended, new Vector2(490f, 320f)); EngineHost.Frame();
        Until(() => player.IsLevelOutroStarted);
        Transform camera = GameObject.Find("Game Camera").transform;
        // The level clock is stopped as soon as the outro starts.
        Assert.False(ScoreManager.Instance.IsLevelStarted);
        Assert.True(camera.GetComponent<CamOutro>().enabled);
        Assert.True(GameController.Instance.CinematicPlaneController.IsActive());
        float time = ScoreManager.Instance.GetRealTime();
        Until(() => camera.camera.orthographicSize == camera.GetComponent<CamOutro>().myTargetOrthoSize);
        // The time read at the start of the outro is the same once the camera reaches its target
        // size, so the zoom adds no time.
        Assert.Equal(time, ScoreManager.Instance.GetRealTime());

        Until(() => Focus == "ScoreScreen");
        // The kata is playing as the score screen takes focus.
        Assert.NotEqual(KataState.None, KataController.Instance.myCurrentState);
        // Before the first score line counts, the screen can't be left yet.
        EngineHost.Frame();
        Assert.False(GameObject.Find("ScoreScreen").GetComponent<ScoreDisplay>().IsReadyToSkipLevel());
        // No big bug was eaten: the bugs score the small one only.
        Assert.Equal(ScoreManager.Instance.SmallBugPoint, ScoreManager.Instance.CalculateBugPoint());
        // The total is the sum of the bug, star and time points.
        Assert.Equal(ScoreManager.Instance.CalculateBugPoint() + ScoreManager.Instance.CalculateStarPoint() + ScoreManager.Instance.CalculateTimePoint(),
                     ScoreManager.Instance.CalculateTotalScore());
        Until(() => GameObject.Find("NextLevelButton") != null);
        // By the time the next-level button shows, the kata has ended.
        Assert.Equal(KataState.None, KataController.Instance.myCurrentState);
        Until(() => TestGame.Text("Congrats") == "Perfect!");
        Assert.Equal("Tutorial #1", TestGame.Text("LevelLabel"));
        Assert.NotNull(GameObject.Find("MedalGold"));
        // One bug of one and one star of one.
        Assert.Equal(new[] { "1 / 1", "1 / 1" }, new[] { "BugLine", "StarLine" }.Select(line => GameObject.Find(line).GetComponent<ScoreLine>().CounterLabel.text));
        Assert.Equal(ScoreManager.Instance.CalculateTotalScore().ToString(), TestGame.Text("TotalScore"));
        // The total is kept in the profile under the level's key and the easy mode.
        Assert.Equal(ScoreManager.Instance.CalculateTotalScore(), Profile.Instance.GetLevelScore("2-1", GameMode.Easy));
        Assert.Equal(1, Profile.Instance.GetPlayerPointsForChapter(2, GameMode.Easy));
        // The chapter's leaderboard is its levels' scores summed; the level licked through completes the streak.
        Assert.Equal(ScoreManager.Instance.CalculateTotalScore(), AchievementManager.Instance.Serializer.LoadLong(GobberAchievements.LeaderboardID(GameMode.Easy, ChapterID.Tutorial), 0));
        Assert.True(licker.Completed);
        // The result opened level 2 of chapter 2.
        Assert.Equal(2, Profile.Instance.GetLastUnlockedLevel(2));

        // Next goes on to the level the result opened, without opening one more.
        TestGame.Tap("NextLevelButton");
        Assert.Equal("2-2", parameters.LevelToLoad);
        // The level was already open, so the count stays at 2.
        Assert.Equal(2, Profile.Instance.GetLastUnlockedLevel(2));
        // The next level starts the per-level counts over.
        Until(() => licker.count == 0);
    }

    [Fact]
    public void TheStoreSellsNothingUnpaidUpsellsExpertModeKeepsThePackOrderAndShowsAPaidPackUnlocked()
    {
        TestGame.Reset();
        TestGame.Load("MenuLoader", 3);
        // Without the full game, the expert mode checkbox offers it instead of switching mode.
        TestGame.Tap("CheckboxExpert");
        Assert.Equal("Unlock the full game to play in free fall mode.", TestGame.Text("InfoText"));
        TestGame.Tap("InfoButton");
        // The offer's button tries the purchase, and no purchase succeeds here.
        Assert.Equal("The purchase failed.", TestGame.Text("InfoText"));
        TestGame.Tap("InfoCloseButton");
        // The mode stays easy after the failed offer.
        Assert.Equal(GameMode.Easy, Profile.Instance.GetGameMode());

        TestGame.Tap("MarketButton");
        Assert.Equal("BuyNowScreen", Focus);
        TestGame.Tap("Package1");
        Assert.Equal("The purchase failed.", TestGame.Text("InfoText"));
        TestGame.Tap("InfoCloseButton");
        TestGame.Tap("Package2");
        // The second pack asks for the first before any purchase is tried.
        Assert.Equal("Buy level pack 1 first.", TestGame.Text("InfoText"));
        TestGame.Tap("InfoCloseButton");
        Assert.False(Profile.HasPurchasedSomething());
        Assert.NotEqual("Unlocked", TestGame.Text("Package1PriceText"));

        StoreManager.Instance.MarkProductPaid("fenterastore.gobber.levelpack1");
        // Marking the pack paid shows it unlocked on the open screen, with no tap needed.
        Assert.Equal("Unlocked", TestGame.Text("Package1PriceText"));
        TestGame.Tap("Package2");
        // With pack 1 owned, pack 2 now goes on to a purchase, which fails.
        Assert.Equal("The purchase failed.", TestGame.Text("InfoText"));
        TestGame.Tap("InfoCloseButton");
    }

    [Fact]
    public void TheAdBannerShowsInTheMarketHidesOnLeavingItAndRefreshesFromTheDebugMenu()
    {
        TestGame.Reset();
        var log = Log();
        TestGame.Load("MenuLoader", 3);
        TestGame.Tap("MarketButton");
        // The market shows the phone banner, and leaving it hides it.
        Assert.Equal(AdMobAndroidAd.phone320x50, AdMobAndroid.banner);
        TestGame.Tap("MarketBackButton");
        Assert.Null(AdMobAndroid.banner);
        TestGame.Tap("MarketButton");
        TestGame.Load("InGame");
        // The debug menu is an on-screen GUI of the level, reached by its labels.
        EngineHost.ClickLabel("Debug"); EngineHost.Frame();
        EngineHost.ClickLabel("Refresh Ad"); EngineHost.Frame();
        // The refresh is only seen in the log, with the banner's name.
        Assert.Contains("AdMobAndroid.refreshAd: phone320x50", log.ToString());
        EngineHost.ClickLabel("Hide Ad"); EngineHost.Frame();
        Assert.Null(AdMobAndroid.banner);
    }

    [Fact]
    public void AtTheEndOfAChapterTheGameOffersAFacebookPostWhoseLoginNeverCompletesAndTheMainMenuOpensItsPage()
    {
        var log = Log();
        Play(3, 4);
        // The game unlock is marked paid before skipping to the end of chapter 3.
        StoreManager.Instance.MarkProductPaid("fenterastore.gobber.gameunlock");
        TestGame.Tap("PauseButton");
        TestGame.Tap("SkipButton");
        EngineHost.Frames(30);
        // The end of the chapter brings up the offer to share on Facebook.
        Assert.Equal("Log in to Facebook to share your progress and open a bonus level.", TestGame.Text("InfoText"));
        TestGame.Tap("InfoButton");
        // The login asks for these two permissions, and it never completes here.
        Assert.Contains("FacebookWrapper.LoginWithRequestedPermissions: publish_stream, user_birthday", log.ToString());
        // No post was sent for chapter 3 and bonus level 1 stays locked.
        Assert.False(Profile.Instance.IsFacebookPostSent(3));
        Assert.False(Profile.Instance.GetBonusLevelUnlocked(1));
        TestGame.Tap("ChaptersBackButton");
        TestGame.Tap("FacebookButton");
        // The main menu's button opens the configured page in a web view.
        Assert.Contains("EtceteraAndroid.showWebView: Facebook: " + ProjectConfig.URL_FACEBOOK_FENTERA, log.ToString());
    }

    [Fact]
    public void TheScoreOfTheSecondLevelOfChapterThreeAsksForAReview()
    {
        var log = Log();
        Play(3, 2);
        // One swipe toward the slingshot hook is enough to finish this level.
        SwipeToward("SphereHookSlingshot");
        Until(() => Focus == "ScoreScreen");
        // The review prompt comes after the score screen has taken focus.
        Until(() => log.ToString().Contains("EtceteraAndroid.askForReviewNow: Do you like the game?"));
    }

    [Fact]
    public void ATakenStarShowsItsPointsRisingAndFadingAway()
    {
        Play(2, 1);
        SwipeToward("SphereHook");
        TextMesh points = null;
        // Any shown text mesh reading "+ 250" is taken; the lambda keeps it in points for the
        // checks that follow.
        Until(() => (points = Object.FindObjectsOfType(typeof(TextMesh)).Cast<TextMesh>().FirstOrDefault(t => t.text == "+ 250" && t.renderer.enabled)) != null);
        float start = points.transform.position.y;
        EngineHost.Frames(45);
        // 45 frames after it first shows, the text has risen 2 to 3.5 units.
        Assert.InRange(points.transform.position.y - start, 2f, 3.5f);
        // The text is halfway through its fade.
        Assert.InRange(points.renderer.material.color.a, 0.2f, 0.8f);
        EngineHost.Frames(50);
        // 95 frames after it first shows, the text is hidden.
        Assert.False(points.renderer.enabled);
    }

    [Fact]
    public void StoreHarnessBuysNothingRestoresAndGoesBackToItsMenu()
    {
        TestGame.Reset();
        var log = Log();
        TestGame.Load("StoreTest", 3);
        // The harness draws its own GUI; the STORE label opens the store.
        EngineHost.ClickLabel("STORE"); EngineHost.Frames(3);
        Assert.NotNull(Object.FindObjectOfType(typeof(StoreGUI)));
        EngineHost.ClickLabel("Purchase Success"); EngineHost.Frames(2);
        // Even the label named Purchase Success buys nothing: the log shows the purchase of
        // SomeItem failed.
        Assert.Contains("Purchase failed: SomeItem", log.ToString());
        EngineHost.ClickLabel("RestorePurchases"); EngineHost.Frames(2);
        Assert.Contains("Restore succeeded.", log.ToString());
        EngineHost.ClickLabel("Leave Store"); EngineHost.Frames(3);
        // Leaving the store removes its GUI and brings back the harness's main menu.
        Assert.Null(Object.FindObjectOfType(typeof(StoreGUI)));
        Assert.NotNull(Object.FindObjectOfType(typeof(StoreMainMenuGUI)));
    }
}
