// The menu scene "MenuLoader": ScreenManager, every menu screen root named as its key with its buttons, the managers.
// Positions are world units of the menu camera (orthographic, 768 high); nothing is drawn, so every button
// is a blank sprite of its size, and every clip a blank placeholder.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the menu scene from code: screens and popups are roots named after their keys, and each
/// gets its buttons, labels and sprites from the helpers at the bottom.
/// </summary>
public static class MenuScene
{
    // Where MetricsManagerScript sends its queries: the metrics stand-in (the host sets it).
    public static string MetricsUrl = "http://127.0.0.1:8080/metrics.php";

    /// <summary>
    /// Objects are made in an order the screens rely on: the kept services, the manager and camera,
    /// the sounds, then popups ahead of screens, for the reasons given below.
    /// </summary>
    public static void Build()
    {
        // The services kept across scene loads are made with the first menu only: the application's flow (its start
        // and stop) beside the metrics it reports to; the first scene's rotation patch, which removes itself.
        if (!MetricsManagerScript.IsAvailable)
        {
            // ApplicationFlow is passed the metrics component as parent, so its object becomes a
            // child of the MetricsManager object.
            MetricsManagerScript metrics = Add<MetricsManagerScript>(null, "MetricsManager");
            metrics.URL = MetricsUrl;
            Add<ApplicationFlow>(metrics, "ApplicationFlow");
            // The empty test-device list is set after AddComponent, so the ad manager's Awake has
            // already run without it.
            Add<AdManagerScript>(null, "AdManager").androidTestDevices = new List<string>();
            Add<GobberAchievements>(null, "GobberAchievements");
            Add<AutoRotationPatch>(null, "AutoRotationPatch");
        }
        // Unlike the services above, ScreenManager and everything after it are made again on every
        // menu load.
        Add<ScreenManager>(null, "ScreenManager");
        // The camera sits at z -500 and looks toward +z, so roots at 0 and popups at -100 are in
        // view; a size of 384 shows y from -384 to 384, so buttons at y 320 sit 64 units below the
        // top edge.
        Camera camera = Add<Camera>(null, "Menu Camera", 0, 0, -500);
        camera.tag = "MainCamera";
        camera.orthographic = true;
        camera.orthographicSize = 384;
        camera.gameObject.AddComponent<AudioListener>();
        camera.gameObject.AddComponent<PintchDetector>();
        Add<CameraSwitcher>(null, "CameraSwitcher");
        Sounds();

        // The popups first: they read the back key before the screens do, so that a key that takes a
        // screen back to the main menu neither opens the exit dialog nor closes the reward popup that
        // the switch opened.
        Popup<ExitScreen>("ExitScreen", "ExitYesButton", "YesClicked", "ExitNoButton", "NoClicked", Tags.Text.T_EXIT_QUESTION);
        // The options popup has its own builder but is still made among the popups, so the
        // back-key order holds for it too.
        OptionsPopup();
        InfoScreen info = Popup<InfoScreen>("InfoScreen", "InfoCloseButton");
        // Both info buttons sit at the same place, (0, -67), inside the container.
        info.infoText = Label(info.popupContainer, "InfoText", 0, 40);
        info.genericButton = Button(info.popupContainer, "InfoButton", 0, -67, "", null).gameObject;
        info.facebookButton = Button(info.popupContainer, "InfoFacebookButton", 0, -67, "", null).gameObject;
        RewardScreen reward = Popup<RewardScreen>("RewardScreen", "RewardCloseButton");
        reward.rewardTitle = Label(reward.popupContainer, "RewardTitle", 0, 100);
        reward.rewardTexte = Label(reward.popupContainer, "RewardText", 0, 0);
        reward.imageArray = new[] { Add<OTSprite>(reward.popupContainer, "RewardExpertMode").gameObject };
        // The prompt is built with no question label, and it gets a default GUIStyle instead.
        Popup<PromptScreen>("PromptScreen", "PromptYesButton", "YesClicked", "PromptNoButton", "NoClicked").PromptStyle = new GUIStyle();
        Popup<RestorePurchaseScreen>("RestorePurchaseScreen", "RestoreYesButton", "YesClicked", "RestoreNoButton", "NoClicked",
                                     Tags.Text.T_CONFIRM_RESTORE_PURCHASE);
        Popup<ConfirmScreen>("ConfirmScreen", "ConfirmYesButton", "YesClicked", "ConfirmNoButton", "NoClicked", Tags.Text.T_PROFILE_RESET);
        // The screens with a swipe panel before those whose buttons open them: a panel reads the touch
        // that ends on the frame its screen opens, and would take it for the end of a swipe.
        ChaptersScreen();
        // MarketScreen, like ChaptersScreen, holds a PanelSwipe, so both come before MainScreen,
        // whose buttons include the market button.
        MarketScreen();
        MainScreen();
        LevelsScreen();
        CutsceneScreen();
        LoadingScreen loading = Add<LoadingScreen>(null, "LoadingScreen");
        loading.TipTitle = Label(loading, "TipTitle", 0, 100);
        loading.TipText = Label(loading, "TipText", 0, 0);
        loading.LoadingText = Label(loading, "LoadingText", 0, -200);
        CreditScreen credits = Add<CreditScreen>(null, "CreditScreen");
        // The back buttons of the credits, chapters, levels and market screens all share the
        // top-left spot (-450, 320).
        Button(credits, "CreditsBackButton", -450, 320, "BackClicked", Tags.Text.T_BUTTON_BACK);
        credits.Credits = Add<Credit>(credits, "Credit");
        // Resources.Load returns Object, so each asset is cast to the type of its field, and a
        // missing asset leaves the field null.
        credits.Credits.TextPrefab = (GameObject)Resources.Load("Credits/CreditText");
        credits.Credits.ImagePrefab = (GameObject)Resources.Load("Credits/CreditImage");
        credits.Credits.CreditsText = (TextAsset)Resources.Load("Credits/Credits");
        credits.Credits.Image = new[] { new Texture2D(256, 256) };
    }

    /// <summary>
    /// The menu gets two music clips, four 2D clips, no 3D clips and eight pooled players, twice
    /// the level scene's four.
    /// </summary>
    static void Sounds()
    {
        SoundManager sounds = Add<SoundManager>(null, "SoundManager");
        sounds.myMusics = Clips("Menu", "InGame");
        sounds.mySounds2D = Clips("click", "Japanese Gong_1", "Succes_Stars", "End_level_Music");
        sounds.mySounds3D = new AudioClip[0];
        sounds.mySoundPoolObject = new SoundPoolObject[8];
        // Each pool object is a child of the SoundManager and gets its own AudioSource.
        for (int i = 0; i < sounds.mySoundPoolObject.Length; i++)
        {
            SoundPoolObject pool = Add<SoundPoolObject>(sounds, "SoundPool" + i);
            pool.myAudioSource = pool.gameObject.AddComponent<AudioSource>();
            sounds.mySoundPoolObject[i] = pool;
        }
    }

    static void MainScreen()
    {
        // The main screen's controls sit near the corners at x ±450 and y ±300 or 300, with the
        // play button at the centre.
        MainScreen main = Add<MainScreen>(null, "MainScreen");
        // The screen keeps the play button's tween, while OptionsButton, FacebookButton and
        // EmailButton are held by no field here.
        main.btnPlayTween = Button(main, "PlayButton", 0, 0, "OnPlayClicked", null).gameObject.AddComponent<UnityTween>();
        Button(main, "OptionsButton", 450, -300, "OnOptionsClicked", null);
        // The expert checkbox is a toggle labelled with the free-fall text.
        Button(main, "CheckboxExpert", -450, -300, "ExpertClicked", Tags.Text.T_FREEFALL_MODE).Toggle = true;
        main.MarketButton = Button(main, "MarketButton", 450, 300, "OnMarketClicked", Tags.Text.T_MARKET_TITLE).gameObject;
        Button(main, "FacebookButton", -450, 300, "OnFacebookClicked", null);
        Button(main, "EmailButton", -450, 150, "OnEmailClicked", Tags.Text.T_NEWSLETTER);
        main.AchievementButton = Button(main, "AchievementButton", 450, 150, "AchievementClicked", null).gameObject;
        main.LeaderboardButton = Button(main, "LeaderboardButton", 450, 0, "LeaderboardClicked", null).gameObject;
        // Two chameleon sprites share one position, (-200, 0).
        Add<OTSprite>(main, "Cameleon", -200, 0);
        Add<OTSprite>(main, "Cameleon02", -200, 0);
        Label(main, "GameModeText", -450, -220);
        // The lock and the wooden overlay sit on the expert checkbox at (-450, -300), and the
        // rebate tag sits by the market button.
        main.ExpertLock = Add<OTSprite>(main, "ExpertLock", -450, -300).gameObject;
        main.WoodenOverlay = Add<OTSprite>(main, "WoodenOverlay", -450, -300).gameObject;
        main.RebateTag = Add<OTSprite>(main, "RebateTag", 450, 340).gameObject;
    }

    static void ChaptersScreen()
    {
        // The hierarchy is ChaptersScreen > ChapterPanel > ChapterOffseter > ButtonsBanner >
        // Chapter1..7, so moving the offseter slides every chapter button at once.
        ChaptersScreen screen = Add<ChaptersScreen>(null, "ChaptersScreen");
        Button(screen, "ChaptersBackButton", -450, 320, "BackClicked", Tags.Text.T_BUTTON_BACK);
        screen.Panel = Add<PanelSwipe>(screen, "ChapterPanel");
        screen.Panel.ScreenName = "ChaptersScreen";
        screen.Panel.ChapterOffseter = Add<Transform>(screen.Panel, "ChapterOffseter").gameObject;
        screen.Panel.ButtonsBanner = Add<Transform>(screen.Panel.ChapterOffseter, "ButtonsBanner").gameObject;
        screen.Chapters = new ChapterButton[7];
        for (int chapter = 1; chapter <= 7; chapter++)
        {
            // Chapters are 400 by 400 and 550 apart along x: chapter 1 is at 0, chapter 4 at 1650
            // and chapter 7 at 3300.
            SpriteButton button = Button(screen.Panel.ButtonsBanner, "Chapter" + chapter, (chapter - 1) * 550, 0, "ChapterClicked", null, 400, 400);
            // The callback parameter is the chapter number as text, "1" to "7", while the array
            // index runs 0 to 6.
            button.CallbackParameter = chapter.ToString();
            ChapterButton chapterButton = screen.Chapters[chapter - 1] = button.gameObject.AddComponent<ChapterButton>();
            // The number converts straight to ChapterID, so chapter 3 gets the ChapterID whose
            // value is 3.
            chapterButton.chapterID = (ChapterID)chapter;
            chapterButton.lockedElements = Add<GroupedAlphaManager>(button, "Locked");
            // Locked shows a gold count, while Unlocked shows a point count and the chapter title,
            // and both groups are children of the button.
            chapterButton.lockedElements.elements = new[] { Label(chapterButton.lockedElements, "Chapter" + chapter + "_Gold_Count", 0, -100).gameObject };
            chapterButton.unlockedElements = Add<GroupedAlphaManager>(button, "Unlocked");
            chapterButton.unlockedElements.elements = new[]
            {
                Label(chapterButton.unlockedElements, "Chapter" + chapter + "_Chapter_Point", 0, -100).gameObject,
                Label(chapterButton.unlockedElements, "Chapter" + chapter + "_Title", 0, 150, TagHelper.GetChapterTitle(chapter)).gameObject
            };
            chapterButton.FullVersionLabel = Label(button, "Chapter" + chapter + "_FullVersion", 0, 180, Tags.Text.T_FULL_VERSION).gameObject;
        }
    }

    static void LevelsScreen()
    {
        // Ten level buttons are laid out in five columns and two rows.
        LevelsScreen screen = Add<LevelsScreen>(null, "LevelsScreen");
        Button(screen, "LevelsBackButton", -450, 320, "BackClicked", Tags.Text.T_BUTTON_BACK);
        screen.Title = Label(screen, "LevelsTitle", 0, 320);
        screen.Levels = new SpriteButton[10];
        for (int level = 1; level <= screen.Levels.Length; level++)
        {
            // The column is (level-1)%5 and the row is (level-1)/5, so level 1 lands at (-400,
            // 100), level 5 at (400, 100), level 7 at (-200, -100) and level 10 at (400, -100).
            screen.Levels[level - 1] = Button(screen, "Level" + level, -400 + ((level - 1) % 5) * 200, 100 - ((level - 1) / 5) * 200, "LevelClicked", null);
            screen.Levels[level - 1].CallbackParameter = level.ToString();
            screen.Levels[level - 1].Text = level.ToString();
        }
    }

    static void CutsceneScreen()
    {
        CutsceneScreen screen = Add<CutsceneScreen>(null, "CutsceneScreen");
        // The cutscene camera is a child of its screen, 85 units to its right, and its
        // orthographic size keeps the Camera default.
        Camera camera = Add<Camera>(screen, "Cutscene Camera", 85, 0, -500);
        camera.orthographic = true;
        camera.gameObject.AddComponent<CutSceneController>();
        CutSceneGUIController gui = Add<CutSceneGUIController>(screen, "CutsceneGui");
        gui.cam = camera;
        // The skip button is only a collider, a child of the cutscene camera at (300, -300) and
        // 500 ahead of it, sized 150 by 60.
        gui.skipButton = Add<BoxCollider>(camera, "SkipButton", 300, -300, 500).gameObject;
        gui.skipButton.GetComponent<BoxCollider>().size = new Vector3(150, 60, 10);
        gui.skipButton.AddComponent<UnityTween>();
    }

    static void MarketScreen()
    {
        // One root under one name: the market is the screen "BuyNowScreen".
        MarketScreen market = Add<MarketScreen>(null, "BuyNowScreen");
        Button(market, "MarketBackButton", -450, 320, "BackClicked", Tags.Text.T_BUTTON_BACK);
        // The restore button mirrors the back button at the top-right corner.
        market.RestorePurchaseButton = Button(market, "RestoreButton", 450, 320, "RestoreClicked", null).gameObject;
        // A single toggle button carries both tab names, one on each half, at x -60 and 60.
        market.tabButton = Button(market, "TabButton", 0, 250, "Tab0_Clicked", null);
        market.tabButton.Toggle = true;
        market.tabText1 = Label(market.tabButton, "TabText1", -60, 0, Tags.Text.T_BTN_BUY_CONTENT);
        market.tabText2 = Label(market.tabButton, "TabText2", 60, 0, Tags.Text.T_FREEFALL_MODE);
        // Tab0 holds the pack panel and Tab1 holds the expert-mode package.
        market.Tabs = new[] { Add<Transform>(market, "Tab0").gameObject, Add<Transform>(market, "Tab1").gameObject };
        PanelSwipe panel = Add<PanelSwipe>(market.Tabs[0], "PackPanel");
        panel.ScreenName = "BuyNowScreen";
        panel.UseChapterLock = PanelSwipe.LockType.BlooBuzzStore;
        // There are three zones and three active buttons, one per package, and each zone is 350
        // wide to match the package spacing.
        panel.ZoneCount = panel.ActiveButtonCount = 3;
        panel.DockZoneSize = 350;
        panel.CenterOnScreen = panel.UpdateButtonScale = false;
        // The offseter starts at x -350 in the panel, so packages at 0, 350 and 700 on the banner
        // show at -350, 0 and 350, with the middle one centred.
        panel.ChapterOffseter = Add<Transform>(panel, "PackOffseter", -350, 0).gameObject;
        panel.ButtonsBanner = Add<Transform>(panel.ChapterOffseter, "PackBanner").gameObject;
        market.Panels = new[] { panel };
        // The order is the three packs, then ExpertMode, which sits in Tab1 and not on the swiping
        // banner.
        market.InAppControllers = new[]
        {
            Package(panel.ButtonsBanner, "Package1", 0), Package(panel.ButtonsBanner, "Package2", 350),
            Package(panel.ButtonsBanner, "Package3", 700), Package(market.Tabs[1], "ExpertMode", 0)
        };
        // Buttons follows InAppControllers index for index, and each entry is taken from its
        // controller.
        market.Buttons = Array.ConvertAll(market.InAppControllers, tile => tile.Button);
    }

    static InAppGuiController Package(GameObject parent, string name, float x)
    {
        // Each package is a 300 by 300 button whose callback parameter is its own name, such as
        // "Package2".
        SpriteButton button = Button(parent, name, x, 0, "MarketItemClicked", null, 300, 300);
        button.CallbackParameter = name;
        InAppGuiController tile = button.gameObject.AddComponent<InAppGuiController>();
        tile.Button = button;
        // The mask, price and rebate parts are children of the button, and price and rebate each
        // wrap their label in a container, at y -100 and at (100, 100).
        tile.BackgroundMask = Add<OTSprite>(button, name + "Mask").gameObject;
        tile.PriceContainerObj = Add<Transform>(button, name + "Price", 0, -100).gameObject;
        tile.PackagePrice = Label(tile.PriceContainerObj, name + "PriceText", 0, 0);
        tile.RebateContainerObj = Add<Transform>(button, name + "Rebate", 100, 100).gameObject;
        tile.RebateText = Label(tile.RebateContainerObj, name + "RebateText", 0, 0);
        return tile;
    }

    static void OptionsPopup()
    {
        OptionsPopup options = Popup<OptionsPopup>("OptionsPopup", "OptionsCloseButton");
        // The options buttons go into the same container object that scales in, which is held
        // under both fields.
        GameObject box = options.buttonsContainer = options.popupContainer;
        options.musicButton = Button(box, "MusicButton", -150, 150, "MusicClicked", Tags.Text.T_BUTTON_MUSIC);
        options.musicButton.Toggle = true;
        // The object named "SoundButton" plays no click.
        options.soundButton = Button(box, "SoundButton", 150, 150, "SoundClicked", Tags.Text.T_BUTTON_SOUND);
        options.soundButton.Toggle = true;
        options.handedButton = Button(box, "HandedButton", -150, 50, "HandedClicked", null);
        options.handText = Label(options.handedButton, "HandText", 0, 0).gameObject;
        Button(box, "CreditsButton", 150, 50, "CreditsClicked", Tags.Text.T_BUTTON_CREDITS);
        Button(box, "ResetButton", -150, -50, "ResetGameClicked", Tags.Text.T_BUTTON_RESET_GAME);
        options.unlockAll = Button(box, "UnlockAllButton", 150, -50, "UnlockAllClicked", null).gameObject;
        options.CouponButton = Button(box, "CouponButton", 0, -150, "CouponClicked", null).gameObject;
    }

    // A popup: its root, mask plane and container (what scales in), a close or yes/no buttons, a question.
    static T Popup<T>(string name, string closeOrYes, string yesCallback = null, string no = null, string noCallback = null,
                      Tags.Text? question = null) where T : PopupBase
    {
        // Popups are roots at z -100, closer to the camera than screens at 0; the mask sits 10
        // behind the popup, while buttons and labels sit in front at -1 and -2.
        T popup = Add<T>(null, name, 0, 0, -100);
        popup.maskPlane = Add<MeshRenderer>(popup, name + "Mask", 0, 0, 10).gameObject;
        popup.maskPlane.GetComponent<Renderer>().sharedMaterial = new Material((Shader)null);
        popup.popupContainer = Add<Transform>(popup, name + "Container").gameObject;
        // With no yes callback the popup is the close kind: it gets one close button at its top
        // right, and no, noCallback and question are ignored.
        if (yesCallback == null)
        {
            Button(popup.popupContainer, closeOrYes, 250, 180, "CloseClicked", null);
            return popup;
        }
        // Yes and no sit left and right of centre, 240 apart, below the question at y 60.
        Button(popup.popupContainer, closeOrYes, -120, -100, yesCallback, Tags.Text.T_BUTTON_YES);
        Button(popup.popupContainer, no, 120, -100, noCallback, Tags.Text.T_BUTTON_NO);
        if (question != null)
        {
            Label(popup.popupContainer, name + "Question", 0, 60, question.Value);
        }
        return popup;
    }

    // A button as the scene sets it: a blank sprite of its size (a child, so that a popup's scale does
    // not change it) and the callback its screen receives.
    static SpriteButton Button(object parent, string name, float x, float y, string callback, Tags.Text? label,
                               float width = 200, float height = 80)
    {
        // The named object holds the SpriteSetter, MeshRenderer and SpriteButton, and the OTSprite
        // is its child.
        SpriteSetter sprite = Add<SpriteSetter>(parent, name, x, y, -1);
        sprite.gameObject.AddComponent<MeshRenderer>();
        sprite.mySpriteToSet = Add<OTSprite>(sprite, name + "Sprite");
        // Width and height go on the child sprite only, so a chapter button is 400 by 400 while a
        // plain one keeps 200 by 80.
        sprite.mySpriteToSet.size = new Vector2(width, height);
        SpriteButton button = sprite.gameObject.AddComponent<SpriteButton>();
        button.Callback = callback;
        button.NormalSprite = "Normal";
        button.PushedSprite = "Pushed";
        button.FontScale = Vector3.one;
        // Without a label the button is not localized, and its text tag falls back to
        // T_EMPTY_TEXT.
        button.IsLocalized = label != null;
        button.LocilizedText = label ?? Tags.Text.T_EMPTY_TEXT;
        return button;
    }

    // A text, localized by the game's Localized component when it has a tag.
    static TextMesh Label(object parent, string name, float x, float y, Tags.Text? tag = null)
    {
        // Labels sit at z -2, one unit in front of buttons at -1.
        TextMesh text = Add<TextMesh>(parent, name, x, y, -2);
        text.gameObject.AddComponent<MeshRenderer>();
        if (tag != null)
        {
            // Only tagged labels get Localized, and untagged ones keep whatever text is assigned
            // to them.
            text.gameObject.AddComponent<Localized>().tag = tag.Value;
        }
        return text;
    }

    // A new object with one component, under parent (a GameObject, a component of one, or null for a root).
    static T Add<T>(object parent, string name, float x = 0, float y = 0, float z = 0) where T : Component
    {
        GameObject go = new GameObject(name);
        // A GameObject parent is used as it is, a component stands for its object, and null or any
        // other kind of parent makes a root.
        GameObject above = parent as GameObject ?? (parent as Component)?.gameObject;
        if (above != null)
        {
            go.transform.parent = above.transform;
        }
        // This is set after parenting, so x, y and z are relative to the parent, or to the world
        // for a root.
        go.transform.localPosition = new Vector3(x, y, z);
        // Every object already has a Transform, which cannot be added twice, so asking for a
        // Transform returns the existing one.
        return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    static AudioClip[] Clips(params string[] names)
    {
        // Each name becomes one clip's name, in the order given.
        return Array.ConvertAll(names, name => new AudioClip { name = name });
    }
}
