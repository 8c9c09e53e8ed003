/*
 * Drives the menu scene through the game's own scripts. Each test starts the menu with a fresh
 * save folder through StartMenu. It then taps named objects, presses keys and advances frames
 * through EngineHost. Afterwards it checks the screen name the ScreenManager reports, the shown
 * texts, Profile state and the Profile.txt file in the save folder. Back gives the Escape key 30
 * frames to take effect before the next check.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The menu jobs, through the menu scene as the example builds it and the game's own scripts.
public class MenuTests
{
    // The menu as the game starts it, with a new profile.
    static string StartMenu()
    {
        // The save folder path from the reset is handed back so tests can read Profile.txt from
        // it.
        string save = TestGame.Reset();
        TestGame.Load("MenuLoader", 3);
        return save;
    }

    static void Back()
    {
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frames(30);
    }

    static string Focus
    {
        // Tests compare this with screen names such as "MainScreen" to know which screen or popup
        // has the focus.
        get { return ScreenManager.Instance.GetCurrentScreenName(); }
    }

    static string[] CreditLines()
    {
        // Collects the text of every object tagged "Text", which is how the credit lines on screen
        // are read. Tests mostly use Contains rather than depending on the returned order.
        return GameObject.FindGameObjectsWithTag("Text").Select(line => line.GetComponent<TextMesh>().text).ToArray();
    }

    [Fact]
    public void AppStartReadsTheVersionAndQuitSavesTheProfileReadBackOnTheNextStart()
    {
        // The orientation is forced to Portrait first, so the later AutoRotation check shows the
        // start itself changed it.
        Screen.orientation = ScreenOrientation.Portrait;
        string save = StartMenu();
        Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
        Assert.Equal(1, MetricsManagerScript.Version);
        Assert.Equal("MainScreen", Focus);
        Assert.True(Profile.NewPricePolicyDisplayed());
        // No profile file is written by the start. Only the Quit below produces the file that the
        // next start reads.
        Assert.False(File.Exists(Path.Combine(save, "Profile.txt")));

        EngineHost.Quit();
        TestGame.Reset();
        // The new start keeps the project's assets but reuses the old save folder, so the flag
        // checked next must come back from the file Quit wrote.
        EngineHost.SetFolders(Path.Combine(TestGame.Root, "Assets"), save);
        Assert.True(Profile.NewPricePolicyDisplayed());
    }

    [Fact]
    public void ScreensAndPopupsOpenAndTheBackKeyClosesThem()
    {
        StartMenu();
        TestGame.Tap("OptionsButton");
        Assert.Equal("OptionsPopup", Focus);
        Back();
        Assert.Equal("MainScreen", Focus);
        // Find returns null once the popup object is gone, and a null GameObject converts to
        // false, so this checks that the popup is destroyed and not just out of focus.
        Assert.False(GameObject.Find("OptionsPopup"));

        TestGame.Tap("MarketButton");
        Assert.Equal("BuyNowScreen", Focus);
        Back();
        Assert.Equal("MainScreen", Focus);

        TestGame.Tap("EmailButton");
        Assert.Equal("InfoScreen", Focus);
        Assert.Equal("Get our news by e-mail.", TestGame.Text("InfoText"));
        TestGame.Tap("InfoCloseButton");
        Assert.Equal("MainScreen", Focus);
    }

    [Fact]
    public void PlayFromTheMainMenuPicksChapterAndLevelThroughTheCutsceneIntoTheGame()
    {
        StartMenu();
        TestGame.Tap("PlayButton");
        Assert.Equal("ChaptersScreen", Focus);
        // Chapter 2 is open on a new profile, and its levels screen is titled "Tutorial".
        Assert.False(Profile.Instance.IsChapterLocked(2));
        TestGame.Tap("Chapter2");
        Assert.Equal("LevelsScreen", Focus);
        Assert.Equal("Tutorial", TestGame.Text("LevelsTitle"));
        TestGame.Tap("Level1");
        Assert.Equal("CutsceneScreen", Focus);

        // Escape on the cutscene goes straight to the game, and a single frame is enough for the
        // InGame scene to be loaded.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.Equal("InGame", Application.loadedLevelName);
        Assert.True(TipsManager.Instance.IsShowing);
        Assert.Equal("Swipe toward a hook to shoot your tongue.", TipsManager.Instance.Text);
        // LevelToLoad is written as "chapter-level", here built from the Chapter2 and Level1 taps.
        Assert.Equal("2-1", DataLoader.GetOrCreateParamObject().LevelToLoad);
    }

    [Fact]
    public void ReachingTheTutorialEndAndWinningGoldMedalsUnlockChaptersAndABonusLevelWithRewardPopups()
    {
        StartMenu();
        // With chapter 2's last unlocked level set to 10, the Play tap shows a reward before the
        // chapter list. Texts number chapters two below their index: index 3 is announced as
        // chapter 1, and index 4 as chapter 2 further down.
        Profile.Instance.SetLastUnlockedLevel(2, 10);
        TestGame.Tap("PlayButton");
        Assert.Equal("RewardScreen", Focus);
        Assert.Equal("Chapter 1 is now open.", TestGame.Text("RewardText"));
        TestGame.Tap("RewardCloseButton");
        Assert.Equal("ChaptersScreen", Focus);
        Assert.False(Profile.Instance.IsChapterLocked(3));
        EngineHost.Frames(30);
        // The 30 frames let the chapter's points text fill in before it is read.
        Assert.Equal("0 / 4", TestGame.Text("Chapter3_Chapter_Point"));

        for (int level = 1; level <= 3; level++)
        {
            // Gold medals on Easy for levels 3-1 to 3-3, together with a store product marked
            // paid, are what the return to the menu turns into the next reward.
            Profile.Instance.SetLevelMedal("3-" + level, ScoreManager.Medal.Gold, GameMode.Easy);
        }
        StoreManager.Instance.MarkProductPaid("fenterastore.gobber.gameunlock");
        Back();
        Assert.Equal("RewardScreen", Focus);
        Assert.Equal("Chapter 2 is now open.", TestGame.Text("RewardText"));
        Assert.False(Profile.Instance.IsChapterLocked(4));
        Assert.True(Profile.Instance.GetBonusLevelUnlocked(1));
        // Chapter index 1, shown elsewhere under the "Bonus" title, is opened by the same step.
        Assert.False(Profile.Instance.IsChapterLocked(1));
    }

    [Fact]
    public void OptionsTurnMusicAndHandednessResetProgressOnConfirmAndOpenTheCredits()
    {
        string save = StartMenu();
        TestGame.Tap("PlayButton");
        // Play then Back returns to the main screen before the options are opened.
        Back();
        TestGame.Tap("OptionsButton");
        TestGame.Tap("MusicButton");
        // The frames give the music time to stop before the check. The setting is written to
        // Profile.txt at once as the line "Music=0".
        EngineHost.Frames(60);
        int music;
        Assert.False(SoundManager.Instance.IsMusicPlaying("Menu", out music));
        Assert.Contains("Music=0", File.ReadAllLines(Path.Combine(save, "Profile.txt")));
        TestGame.Tap("HandedButton");
        Assert.Equal("Left-handed", TestGame.Text("HandText"));

        TestGame.Tap("ResetButton");
        Assert.Equal("ConfirmScreen", Focus);
        TestGame.Tap("ConfirmYesButton");
        Assert.Equal("OptionsPopup", Focus);
        // Confirming the reset locks chapter 2 again, while the left-handed option set just before
        // is kept and the focus returns to the options popup.
        Assert.True(Profile.Instance.IsChapterLocked(2));
        Assert.True(Profile.Instance.GetLeftHandedOption());

        TestGame.Tap("CreditsButton");
        Assert.Equal("CreditScreen", Focus);
    }

    [Fact]
    public void TextsAreInTheDevicesLanguageFrenchOrEnglish()
    {
        // LANG is process-wide, so its old value is saved here and restored in the finally block
        // to keep it from leaking into other tests.
        string language = Environment.GetEnvironmentVariable("LANG");
        try
        {
            Environment.SetEnvironmentVariable("LANG", "fr_FR.UTF-8");
            StartMenu();
            Assert.Equal("Boutique", TestGame.Text("MarketButton"));
            Back();
            // Back on the main screen opens the exit screen, whose question is also in French.
            Assert.Equal("Voulez-vous quitter ?", TestGame.Text("ExitScreenQuestion"));

            // Any language other than French, German here, gets the English texts.
            Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
            StartMenu();
            Assert.Equal("Market", TestGame.Text("MarketButton"));
            TestGame.Tap("PlayButton");
            TestGame.Tap("Chapter2");
            Assert.Equal("Tutorial", TestGame.Text("LevelsTitle"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("LANG", language);
        }
    }

    [Fact]
    public void TheCreditsRollUpLineByLineWaitWhereToldAndStartOver()
    {
        StartMenu();
        TestGame.Tap("OptionsButton");
        TestGame.Tap("CreditsButton");
        Assert.Equal(new[] { "Credits" }, CreditLines());
        // The timings trace the roll. After 210 frames a middle line is up but not the last block.
        // After 360 frames the last block is up and the title has scrolled off. The "/Wait" marker
        // is never shown as a line. At 780 frames the title is back for the second roll.
        EngineHost.Frames(210);
        Assert.Contains("Our players", CreditLines());
        Assert.DoesNotContain("Copyright", CreditLines());
        EngineHost.Frames(150);
        Assert.Contains("Copyright", CreditLines());
        Assert.DoesNotContain("Credits", CreditLines());
        Assert.DoesNotContain("/Wait", CreditLines());
        EngineHost.Frames(420);
        Assert.Contains("Credits", CreditLines());
        // The roll started over plays its lines once, as the first did.
        EngineHost.Frames(420);
        // At 1200 frames the second roll has reached its last block, matching the first roll at
        // 360 frames past its start.
        Assert.Contains("All rights reserved", CreditLines());
        Assert.DoesNotContain("Credits", CreditLines());
        Back();
        Assert.Equal("MainScreen", Focus);
        // On a device whose culture writes decimals with a comma, the roll reads its sizes all the same.
        TestGame.InCulture("fr-FR", () =>
        {
            TestGame.Tap("OptionsButton");
            TestGame.Tap("CreditsButton");
            // The same 210 frames as the first roll must reach the same line in the comma-decimal
            // culture.
            EngineHost.Frames(210);
            Assert.Contains("Our players", CreditLines());
        });
    }

    [Fact]
    public void TheBackKeyOnTheMainMenuAsksToExitAndYesSendsTheAppToTheBackground()
    {
        StartMenu();
        Back();
        Assert.Equal("ExitScreen", Focus);
        TestGame.Tap("ExitNoButton");
        Assert.Equal("MainScreen", Focus);
        Assert.False(EngineHost.InBackground);
        Back();
        TestGame.Tap("ExitYesButton");
        Assert.True(EngineHost.InBackground);
        Assert.Equal("MainScreen", Focus);
    }

    [Fact]
    public void TwoFingersZoomTheMenuCameraAndOneFingerLeavesIt()
    {
        StartMenu();
        Camera camera = GameObject.Find("Menu Camera").GetComponent<Camera>();
        // A pinch centred on (480, 320): both fingers go down 400 pixels apart, move twice to 200
        // apart, then lift. Each step gets one frame.
        foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Moved, TouchPhase.Ended })
        {
            float spread = phase == TouchPhase.Began ? 400 : 200;
            EngineHost.Touch(phase, new Vector2(480 - spread / 2, 320));
            EngineHost.Touch(phase, new Vector2(480 + spread / 2, 320));
            EngineHost.Frame();
        }
        Assert.Equal(537.6f, camera.orthographicSize, 2);
        EngineHost.Touch(TouchPhase.Began, new Vector2(100, 320));
        EngineHost.Frame();
        EngineHost.Touch(TouchPhase.Moved, new Vector2(800, 320));
        EngineHost.Frame();
        // A one-finger drag of 700 pixels leaves the zoom from the pinch unchanged.
        Assert.Equal(537.6f, camera.orthographicSize, 2);
    }

    [Fact]
    public void TheMenuPlaysItsMusicAndButtonsClickUnlessSoundIsOff()
    {
        StartMenu();
        int music;
        Assert.True(SoundManager.Instance.IsMusicPlaying("Menu", out music));
        TestGame.Tap("OptionsButton");
        Assert.True(SoundManager.Instance.IsSoundAlreadyPlayingInPool("click"));
        // The 60 frames let the first click finish, so the later checks see only sounds played
        // after sound was turned off.
        EngineHost.Frames(60);
        TestGame.Tap("SoundButton");
        Assert.False(Profile.Instance.GetSoundEnabled());
        Assert.False(SoundManager.Instance.IsSoundAlreadyPlayingInPool("click"));
        TestGame.Tap("HandedButton");
        Assert.False(SoundManager.Instance.IsSoundAlreadyPlayingInPool("click"));
    }

    [Fact]
    public void ALockedChapterTellsHowToOpenItAndAChapterPastTheFreeVersionOffersTheMarket()
    {
        StartMenu();
        TestGame.Tap("PlayButton");
        // Two right-arrow steps, each given 60 frames to scroll, end on chapter index 4.
        EngineHost.PressKey(KeyCode.RightArrow);
        EngineHost.Frames(60);
        EngineHost.PressKey(KeyCode.RightArrow);
        EngineHost.Frames(60);
        Assert.Equal(4, DataLoader.GetOrCreateParamObject().CurrentChapter);
        TestGame.Tap("Chapter4");
        Assert.Equal("Win gold medals to unlock chapter 2.", TestGame.Text("InfoText"));
        TestGame.Tap("InfoCloseButton");

        // Once unlocked but past the free version, the chapter shows a full-game message whose
        // button leads to the market. After the product is paid, the same tap opens its levels.
        Profile.Instance.UnlockChapter(4);
        TestGame.Tap("Chapter4");
        Assert.Equal("This chapter is in the full game.", TestGame.Text("InfoText"));
        TestGame.Tap("InfoButton");
        Assert.Equal("BuyNowScreen", Focus);

        StoreManager.Instance.MarkProductPaid("fenterastore.gobber.levelpack1");
        Back();
        TestGame.Tap("PlayButton");
        TestGame.Tap("Chapter4");
        Assert.Equal("LevelsScreen", Focus);
    }

    [Fact]
    public void OnlyTheChaptersOpenLevelsCanBeChosenAndTheBonusChapterOpensLevelByLevel()
    {
        StartMenu();
        // Chapter 3 is open and last selected, and bonus level 2 is unlocked. In chapter 3, Level4
        // is shown but Level5 is not, and a Level2 tap keeps the levels screen.
        Profile.Instance.UnlockChapter(3);
        Profile.Instance.UnlockBonusLevel(2);
        Profile.Instance.SetLastSelectedChapter(3);
        TestGame.Tap("PlayButton");
        TestGame.Tap("Chapter3");
        Assert.True(GameObject.Find("Level4"));
        Assert.False(GameObject.Find("Level5"));
        TestGame.Tap("Level2");
        Assert.Equal("LevelsScreen", Focus);

        Back();
        // Two left-arrow steps reach chapter index 1, the bonus chapter. There, Level1 keeps the
        // levels screen while Level2, unlocked above, loads the game as "1-2".
        EngineHost.PressKey(KeyCode.LeftArrow);
        EngineHost.Frames(60);
        EngineHost.PressKey(KeyCode.LeftArrow);
        EngineHost.Frames(60);
        TestGame.Tap("Chapter1");
        Assert.Equal("Bonus", TestGame.Text("LevelsTitle"));
        Assert.False(GameObject.Find("Level4"));
        TestGame.Tap("Level1");
        Assert.Equal("LevelsScreen", Focus);
        TestGame.Tap("Level2");
        Assert.Equal("InGame", Application.loadedLevelName);
        Assert.Equal("1-2", DataLoader.GetOrCreateParamObject().LevelToLoad);
    }

    [Fact]
    public void AChapterIsReadyToUnlockWithTheChapterBeforeOpenAndAPaidPurchaseIsSavedInTheProfile()
    {
        string save = StartMenu();
        Profile profile = Profile.Instance;
        profile.SetLevelMedal("2-1", ScoreManager.Medal.Gold, GameMode.Easy);
        profile.SetLevelMedal("2-2", ScoreManager.Medal.Gold, GameMode.Easy);
        profile.SetLevelMedal("3-1", ScoreManager.Medal.Gold, GameMode.Easy);
        // With gold on 2-1, 2-2 and 3-1, chapter 4 is not ready while chapter 3 is locked. It
        // becomes ready on Easy once chapter 3 opens, but not on Expert, where no medals were set.
        Assert.False(profile.IsChapterReadyToUnlock(4, GameMode.Easy));
        profile.UnlockChapter(3);
        Assert.True(profile.IsChapterReadyToUnlock(4, GameMode.Easy));
        Assert.False(profile.IsChapterReadyToUnlock(4, GameMode.Expert));

        StoreManager.Instance.MarkProductPaid("fenterastore.gobber.levelpack2");
        Assert.True(profile.IsItemPurchased("fenterastore.gobber.levelpack2"));
        // The purchase is saved as a "Purchase.<product>=1" line in Profile.txt.
        Assert.Contains("Purchase.fenterastore.gobber.levelpack2=1", File.ReadAllLines(Path.Combine(save, "Profile.txt")));
    }

    [Fact]
    public void APopupOpenedAgainAnswersItsPromptOnce()
    {
        StartMenu();
        TestGame.Tap("EmailButton");
        TestGame.Tap("InfoCloseButton");
        TestGame.Tap("EmailButton");
        TestGame.Tap("InfoButton", 1);
        EngineHost.TypeText("not an address");
        string log = TestGame.Logged(() => EngineHost.Frames(30));
        // The prompt was opened twice, yet the invalid-address message must be logged exactly once
        // in the 30 frames after the text is typed.
        Assert.Single(log.Split('\n').Where(line => line.Contains("This e-mail address is not valid.")));
        Assert.Equal("MainScreen", Focus);
    }
}
