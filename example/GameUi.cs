// The interface part of the scene "InGame", as the scripts look it up: ScreenManager with the screens
// "InGameScreen" (HUD and pause menu), "ScoreScreen" (score lines, medals, the gold-medal kata) and
// "LoadingScreen"; the FeedbackManager; the HUD camera "InGameMenuCamera" and the named HUD objects (MANGEMOI,
// MaskPlane, ResetPlane, PausePanel, MenuContainer, LevelIndicator). Art is blank: a button is a blank texture
// of its size in pixels. The HUD is laid out in pixels (one unit a pixel) around its camera, which stands
// far beside the level so that no ray of the level meets a button.
using UnityEngine;

public static class GameUi
{
    static Camera hud;

    public static void Build()
    {
        new GameObject("ScreenManager").AddComponent<ScreenManager>();
        hud = MakeCamera("InGameMenuCamera", null, new Vector3(10000f, 0f, -10f));
        new GameObject("FeedbackManager").AddComponent<FeedbackManager>();
        var marker = Node("MANGEMOI", null, 0, 0);
        Plane("Marker", marker, 0, 0, 64, 64);
        Dock(marker, global::Dock.DockPosition.top_right).gameObject.AddComponent<EndTriggerIndicator>();
        BuildInGameScreen();
        BuildScoreScreen();
        var loading = Node("LoadingScreen", null, 0, 0).AddComponent<LoadingScreen>();
        loading.TipTitle = Label("TipTitle", loading.gameObject, 0, 100, "");
        loading.TipText = Label("TipText", loading.gameObject, 0, 0, "");
        loading.LoadingText = Label("LoadingText", loading.gameObject, 0, -200, "");
        // The level camera hides the score screen as a level starts and shows the end marker after its intro.
        var gameCamera = GameObject.Find("Game Camera");
        if (gameCamera == null) return;
        gameCamera.GetComponent<CamController>().MyScoreScreen = GameObject.Find("ScoreScreen");
        gameCamera.GetComponent<CamIntro>().myEnTrigger = GameObject.Find("MANGEMOI").GetComponent<EndTriggerIndicator>();
    }

    static void BuildInGameScreen()
    {
        var root = Node("InGameScreen", null, 0, 0);
        var screen = root.AddComponent<InGameScreen>();
        Plane("MaskPlane", root, 0, 0, Screen.width, Screen.height);
        Plane("ResetPlane", root, 0, 0, Screen.width, Screen.height);
        // Out of the screen: the level camera finds it while the loading screen has hidden the others.
        var level = Node("LevelIndicator", null, 0, 0);
        level.AddComponent<TextMesh>(); level.AddComponent<MeshRenderer>();
        Dock(level, global::Dock.DockPosition.top_center);
        level.AddComponent<LevelIndicator>();

        float left = -Screen.width / 2f + 50f, top = Screen.height / 2f - 50f;
        var menu = Node("MenuContainer", root, 0, 0);
        Button("PauseButton", menu, left, top, "PauseClicked");
        var restart = SpriteButton<SpriteButton>("RestartButton", menu, left + 90f, top, "ResetClicked");
        var pulse = Plane("Pulse", restart.gameObject, 0, 0, 80, 80);
        var replay = restart.gameObject.AddComponent<RestartButton>();
        replay.mySpriteButton = restart; replay.mySpriteSetter = restart.GetComponent<SpriteSetter>(); replay.myPulseRenderer = pulse;
        var release = SpriteButton<ReleaseBugButton>("ReleaseBugButton", menu, 0, 0, "ReleaseBugClicked");
        HelperButton(release);
        // It starts off, with no bug to spit, as ReleaseBugButton.ResetBugToButton leaves it.
        release.NormalSprite = release.PushedSprite = release.GetComponent<SpriteSetter>().mySpriteName = "btn_releasebug_off";
        HelperButton(SpriteButton<PendulumHelper>("PendulumHelper", menu, 0, 0, "PendulumHelperClicked"));

        var panel = Node("PausePanel", root, 0, 0);
        string[] names = { "ContinueButton", "SkipButton", "HomeButton", "LevelSelectButton" };
        string[] calls = { "ContinueClicked", "SkipLevelClicked", "HomeClicked", "LevelSelectClicked" };
        for (int i = 0; i < names.Length; i++) Button(names[i], panel, 0, 135f - 90f * i, calls[i]);
        screen.myPausePanel = panel;
        screen.mySkipLevelButton = panel.transform.Find("SkipButton").GetComponent<SimpleButton>();
    }

    // The release-bug button docks to a lower corner (its side follows the hand), the swing button stands beside it toward
    // the middle (the script mirrors the offset's x for the left hand); both pulse a ring, act on touch down and take the
    // touch from the gameplay, so a press is not also read as a tap.
    static void HelperButton(SpriteButton button)
    {
        button.IsOnPushed = button.myButtonResetGameplayInput = true;
        var pulse = Plane("Pulse", button.gameObject, 0, 0, 80, 80);
        Dock(button.gameObject, global::Dock.DockPosition.bottom_left);
        var release = button as ReleaseBugButton;
        var swing = button as PendulumHelper;
        if (release != null) release.myPulseRenderer = pulse; else { swing.myPulseRenderer = pulse; swing.myOffsetFromReleaseBugButton = new Vector2(-120f, 0f); }
    }

    static void BuildScoreScreen()
    {
        var root = Node("ScoreScreen", null, 0, 0);
        var screen = root.AddComponent<ScoreScreen>();
        var display = root.AddComponent<ScoreDisplay>();
        screen.myScoreDisplay = display;
        screen.maskPlane = Plane("ScoreMask", root, 0, 0, Screen.width, Screen.height).gameObject;
        screen.scorePanel = Plane("ScorePanel", root, 0, 0, 600, 500).gameObject;
        screen.scoreLabel = Label("ScoreLabel", root, 0, 220, "Score").gameObject;
        screen.levelLabel = Label("LevelLabel", root, 0, 180, "").gameObject;
        display.totalScoreLabel = Label("Congrats", root, 0, -100, "");
        screen.totalScoreLabel = display.totalScoreLabel.gameObject;
        screen.levelSelectButton = Button("LevelSelectButton", root, -150, -190, "LevelSelectClicked").gameObject;
        screen.restartButton = Button("ReloadButton", root, 0, -190, "ReloadClicked").gameObject;
        screen.nextLevel = Button("NextLevelButton", root, 150, -190, "NextLevelClicked").gameObject;

        var counter = Node("ScoreCounter", root, 0, 0);
        screen.scoreCounter = counter;
        display.totalScore = Label("TotalScore", counter, 0, -40, "0");
        display.lineContainer = new[] { Line<ScoreLine>("BugLine", counter, 120), Line<StarScoreLine>("StarLine", counter, 60), Line<ScoreLine>("TimeLine", counter, 0) };
        var stars = (StarScoreLine)display.lineContainer[1];
        for (int i = 0; i < 3; i++)
        {
            stars.starSprite[i] = Plane("Star" + (i + 1), stars.gameObject, -250 + 30 * i, 0, 30, 30).gameObject;
            stars.starSprite[i].AddComponent<UnityTween>();
        }
        screen.medalBronze = display.medalBronze = Plane("MedalBronze", root, 220, 100, 80, 80).gameObject;
        screen.medalSilver = display.medalSilver = Plane("MedalSilver", root, 220, 100, 80, 80).gameObject;
        screen.medalOr = display.medalOr = Plane("MedalGold", root, 220, 100, 80, 80).gameObject;
        display.medalParticle = Node("MedalParticle", root, 220, 100);
        display.medalParticle.AddComponent<ParticleEmitter>();
        screen.starRewardNormal = display.starRewardNormal = Plane("StarRewardNormal", root, -220, 100, 80, 80).gameObject;
        screen.starRewardNormal2 = display.starRewardNormal2 = Plane("StarRewardNormal2", root, -220, 60, 80, 80).gameObject;
        screen.starRewardPerfect = display.starRewardPerfect = Plane("StarRewardPerfect", root, -220, 100, 80, 80).gameObject;
        screen.myKataController = BuildKata(root);
    }

    // The gold-medal kata: its cameras with their cinematic bars, the chapter backdrops, the skip button.
    static KataController BuildKata(GameObject screen)
    {
        var node = Node("KataController", screen, 0, 0);
        var kata = node.AddComponent<KataController>();
        kata.myKataCamera = MakeCamera("KataCamera", node, new Vector3(0f, 0f, -10f));
        kata.myKataCamera2D = MakeCamera("KataCamera2D", node, new Vector3(0f, 0f, -10f));
        kata.myKataMenuCamera = MakeCamera("KataMenuCamera", node, new Vector3(0f, 0f, -10f));
        kata.myScoreCamera = hud;
        var bars = kata.myKataCamera.gameObject.AddComponent<CinematicPlaneController>();
        bars.myTopPlane = Plane("TopBar", bars.gameObject, 0, 0, Screen.width, 1).transform;
        bars.myBottomPlane = Plane("BottomBar", bars.gameObject, 0, 0, Screen.width, 1).transform;
        kata.myCinematicPlaneController = bars;
        kata.myDummyTransform = Node("KataDummy", node, 0, 0).transform;
        kata.myKataBG1 = Plane("KataBG1", node, 0, 0, Screen.width, Screen.height);
        kata.myKataBG2 = Plane("KataBG2", node, 0, 0, Screen.width, Screen.height);
        kata.myKataBG3 = Plane("KataBG3", node, 0, 0, Screen.width, Screen.height);
        kata.myKataBG4 = Plane("KataBG4", node, 0, 0, Screen.width, Screen.height);
        kata.myKataBG_Bonus = Plane("KataBGBonus", node, 0, 0, Screen.width, Screen.height);
        kata.myMaskPlane = Plane("KataMask", node, 0, 0, Screen.width, Screen.height);
        var skip = SpriteButton<SpriteButton>("KataSkipButton", node, Screen.width / 2f - 60f, -Screen.height / 2f + 40f, "SkipKata");
        skip.ActiveCamera = kata.myKataMenuCamera;
        skip.gameObject.AddComponent<UnityTween>();
        kata.mySkipButton = skip.gameObject;
        for (int i = 0; i < 3; i++)
        {
            var sounds = node.AddComponent<KataSoundEvents>();
            sounds.mySoundTime = new float[0]; sounds.mySoundName = new string[0];
            kata.myKataSoundEvent[i] = sounds;
        }
        return kata;
    }

    static T Line<T>(string name, GameObject parent, float y) where T : ScoreLine
    {
        var line = Node(name, parent, 0, y).AddComponent<T>();
        line.CounterLabel = Label("Counter", line.gameObject, -100, 0, "");
        line.ScoreLabel = Label("Points", line.gameObject, 100, 0, "");
        line.TotalScoreLabel = parent.transform.parent.GetComponent<ScoreDisplay>().totalScore;
        return line;
    }

    // An object at (x, y) pixels from its parent, or from the HUD camera's centre for a root.
    static GameObject Node(string name, GameObject parent, float x, float y)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = (parent != null ? Vector3.zero : new Vector3(hud.transform.position.x, 0f, 0f)) + new Vector3(x, y, 0f);
        return go;
    }

    static Camera MakeCamera(string name, GameObject parent, Vector3 position)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = position;
        var camera = go.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = Screen.height / 2f;
        return camera;
    }

    static Material Art(int width, int height)
    {
        var material = new Material(Shader.Find("Unlit/Transparent"));
        material.mainTexture = new Texture2D(width, height);
        return material;
    }

    // A blank quad of width x height pixels.
    static MeshRenderer Plane(string name, GameObject parent, float x, float y, float width, float height)
    {
        var go = Node(name, parent, x, y);
        go.transform.localScale = new Vector3(width, height, 1f);
        var renderer = go.AddComponent<MeshRenderer>();
        renderer.material = Art(1, 1);
        return renderer;
    }

    static TextMesh Label(string name, GameObject parent, float x, float y, string text)
    {
        var go = Node(name, parent, x, y);
        go.AddComponent<MeshRenderer>();
        var label = go.AddComponent<TextMesh>();
        label.text = text;
        return label;
    }

    static SimpleButton Button(string name, GameObject parent, float x, float y, string callback)
    {
        var button = Node(name, parent, x, y).AddComponent<SimpleButton>();
        button.NormalTextureTablet = button.PushedTextureTablet = button.DisabledTextureTablet = Art(160, 70);
        button.ActiveCamera = hud;
        button.Callback = callback;
        button.Text = name;
        return button;
    }

    // A sprite button: a 64-pixel sprite child that its SpriteSetter names, hit-tested on the sprite's bounds.
    static T SpriteButton<T>(string name, GameObject parent, float x, float y, string callback) where T : SpriteButton
    {
        var go = Node(name, parent, x, y);
        var sprite = Node("Sprite", go, 0, 0);
        sprite.transform.localScale = new Vector3(64f, 64f, 1f);
        sprite.AddComponent<MeshRenderer>();
        go.AddComponent<SpriteSetter>().mySpriteToSet = sprite.AddComponent<OTSprite>();
        var button = go.AddComponent<T>();
        button.mySpriteMeshRenderer = sprite.GetComponent<MeshRenderer>();
        button.ActiveCamera = hud;
        button.Callback = callback;
        return button;
    }

    static Dock Dock(GameObject go, Dock.DockPosition position)
    {
        go.AddComponent<BoxCollider>().size = new Vector3(64f, 64f, 1f);
        var dock = go.AddComponent<Dock>();
        dock.DockCamera = hud;
        dock.DockingPosition = position;
        dock.leftPadding = dock.rightPadding = dock.topPadding = dock.bottomPadding = 20f;
        return dock;
    }
}
