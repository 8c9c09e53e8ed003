// The level part of the scene "InGame": cameras, PlatformsContainer with LevelLoader, the managers and singletons the level needs.
using UnityEngine;

public static class GameWorld
{
    // Sounds the level plays by name.
    static readonly string[] sounds =
    {
        "Bounce", "Chameleon_Tongue_Throw", "End_level_Music", "Ground_Hit", "Japanese Gong_1", "Pendulum_Swinging", "Slide",
        "Slingshot_Unhooking", "Star_Collect", "Star_Collect_001", "Star_Collect_002", "Succes_Stars", "Unstick", "Wall_Bounce", "click"
    };

    public static void Build()
    {
        GameObject gameCamera = Make("Game Camera", null);
        gameCamera.tag = "MainCamera";
        gameCamera.transform.position = new Vector3(0f, 0f, -10f);
        Camera camera = Ortho(gameCamera, 8.5f);
        gameCamera.AddComponent<AudioListener>();
        CinematicPlaneController bars = Bars(gameCamera);
        gameCamera.AddComponent<CamController>().myCinematicController = bars;
        gameCamera.AddComponent<CamIntro>().myEnTrigger = Make("MANGEMOI", null).AddComponent<EndTriggerIndicator>();
        gameCamera.AddComponent<CamFollow>();
        gameCamera.AddComponent<CamOutro>();

        Ortho(Make("Menu Camera", null), 8.5f);
        Make("CameraSwitcher", null).AddComponent<CameraSwitcher>();
        Make("DataLoader", null).AddComponent<DataLoader>();
        Make("DataManager", null).AddComponent<DataManager>();
        Make("ScoreManager", null).AddComponent<ScoreManager>();
        Make("GameControllerUpdater", null).AddComponent<GameControllerUpdater>();

        SoundManager soundManager = Make("SoundManager", null).AddComponent<SoundManager>();
        soundManager.myMusics = new AudioClip[0];
        soundManager.mySounds3D = new AudioClip[0];
        soundManager.mySounds2D = new AudioClip[sounds.Length];
        for (int i = 0; i < sounds.Length; i++) soundManager.mySounds2D[i] = Resources.Load<AudioClip>("Sounds/" + sounds[i]);
        soundManager.mySoundPoolObject = new SoundPoolObject[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject pooled = Make("SoundPool" + i, soundManager.transform);
            soundManager.mySoundPoolObject[i] = pooled.AddComponent<SoundPoolObject>();
            soundManager.mySoundPoolObject[i].myAudioSource = pooled.AddComponent<AudioSource>();
        }

        // The colour blends are built from these (blank) textures at start.
        ColorManager colorManager = Make("ColorManager", null).AddComponent<ColorManager>();
        for (int i = 0; i < 6; i++) colorManager.myCameleonTextures[i] = new Texture2D(8, 8);
        for (int i = 0; i < 4; i++) colorManager.myCameleonMasks[i] = new Texture2D(8, 8);

        // The in-game buttons, docked to corners of the interface camera.
        ReleaseBugButton releaseBug = Button<ReleaseBugButton>("ReleaseBugButton", "ReleaseBugClicked", Dock.DockPosition.bottom_left);
        releaseBug.mySprite = releaseBug.GetComponent<SpriteSetter>().mySpriteToSet;
        releaseBug.myPulseRenderer = Pulse(releaseBug.gameObject);
        PendulumHelper pendulumHelper = Button<PendulumHelper>("PendulumHelper", "PendulumHelperClicked", Dock.DockPosition.bottom_left);
        pendulumHelper.mySprite = pendulumHelper.GetComponent<SpriteSetter>().mySpriteToSet;
        pendulumHelper.myPulseRenderer = Pulse(pendulumHelper.gameObject);
        SpriteButton restartButton = Button<SpriteButton>("RestartButton", "ResetClicked", Dock.DockPosition.top_right);
        RestartButton restart = restartButton.gameObject.AddComponent<RestartButton>();
        restart.mySpriteButton = restartButton;
        restart.mySpriteSetter = restartButton.GetComponent<SpriteSetter>();
        restart.myPulseRenderer = Pulse(restartButton.gameObject);

        GameObject levelIndicator = Make("LevelIndicator", null);
        levelIndicator.AddComponent<TextMesh>();
        levelIndicator.AddComponent<MeshRenderer>();
        levelIndicator.AddComponent<BoxCollider>();
        Dock indicatorDock = levelIndicator.AddComponent<Dock>();
        indicatorDock.DockingPosition = Dock.DockPosition.top_center;
        indicatorDock.DockCamera = GameObject.Find("Menu Camera").camera;
        levelIndicator.AddComponent<LevelIndicator>();

        Kata(camera);

        // Its Awake starts loading the level named by ParamObject and the chapter's backdrops.
        Make("PlatformsContainer", null).AddComponent<LevelLoader>();
    }

    // Joins the world to the interface built after it (GameUi), by the names of its objects.
    public static void Link()
    {
        GameObject scoreScreen = GameObject.Find("ScoreScreen");
        GameObject.Find("Game Camera").GetComponent<CamController>().MyScoreScreen = scoreScreen;
        GameObject interfaceCamera = GameObject.Find("InGameMenuCamera");
        GameObject inGameScreen = GameObject.Find("InGameScreen");
        foreach (string name in new[] { "ReleaseBugButton", "PendulumHelper", "RestartButton", "LevelIndicator" })
        {
            GameObject button = GameObject.Find(name);
            if (interfaceCamera != null)
            {
                button.GetComponent<Dock>().DockCamera = interfaceCamera.camera;
                if (button.GetComponent<SpriteButton>() != null) button.GetComponent<SpriteButton>().ActiveCamera = interfaceCamera.camera;
            }
            // A button reacts only while the screen at the top of its hierarchy has focus.
            if (inGameScreen != null) button.transform.parent = inGameScreen.transform;
        }
        if (scoreScreen != null) GameObject.Find("KataController").transform.parent = scoreScreen.transform;
    }

    static GameObject Make(string name, Transform parent)
    {
        GameObject made = new GameObject(name);
        if (parent != null) made.transform.parent = parent;
        return made;
    }

    static Camera Ortho(GameObject holder, float size)
    {
        Camera camera = holder.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = size;
        return camera;
    }

    // The black bars of the cinematic moments, above and below the view of the camera they sit on.
    static CinematicPlaneController Bars(GameObject camera)
    {
        CinematicPlaneController bars = camera.AddComponent<CinematicPlaneController>();
        bars.myTopPlane = Make("TopPlane", camera.transform).transform;
        bars.myTopPlane.gameObject.AddComponent<MeshRenderer>();
        bars.myBottomPlane = Make("BottomPlane", camera.transform).transform;
        bars.myBottomPlane.gameObject.AddComponent<MeshRenderer>();
        return bars;
    }

    // A button of the interface: a sprite set by SpriteSetter, docked to a corner, calling callback up its hierarchy.
    static T Button<T>(string name, string callback, Dock.DockPosition corner) where T : SpriteButton
    {
        GameObject holder = Make(name, null);
        GameObject sprite = Make("Sprite", holder.transform);
        sprite.transform.localScale = new Vector3(100f, 100f, 1f);
        MeshRenderer spriteRenderer = sprite.AddComponent<MeshRenderer>();
        SpriteSetter setter = holder.AddComponent<SpriteSetter>();
        setter.mySpriteToSet = sprite.AddComponent<OTSprite>();
        setter.mySpriteContainerName = "InGameButtons";
        holder.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
        T button = holder.AddComponent<T>();
        button.Callback = callback;
        button.mySpriteMeshRenderer = spriteRenderer;
        button.myButtonResetGameplayInput = true;
        button.ActiveCamera = GameObject.Find("Menu Camera").camera;
        Dock dock = holder.AddComponent<Dock>();
        dock.DockingPosition = corner;
        dock.DockCamera = button.ActiveCamera;
        return button;
    }

    // The ring that pulses around a button to draw the eye.
    static MeshRenderer Pulse(GameObject button)
    {
        GameObject pulse = Make("Pulse", button.transform);
        pulse.transform.localScale = new Vector3(120f, 120f, 1f);
        return pulse.AddComponent<MeshRenderer>();
    }

    // The victory dance shown after a gold medal: its cameras, backgrounds, the player's mark, a mask and a skip button.
    static void Kata(Camera scoreCamera)
    {
        GameObject holder = Make("KataController", null);
        KataController kata = holder.AddComponent<KataController>();
        GameObject kataCamera = Make("KataCamera", holder.transform);
        kata.myKataCamera = Ortho(kataCamera, 6f);
        kata.myCinematicPlaneController = Bars(kataCamera);
        kata.myKataCamera2D = Ortho(Make("KataCamera2D", holder.transform), 6f);
        kata.myKataMenuCamera = Ortho(Make("KataMenuCamera", holder.transform), 320f);
        kata.myScoreCamera = scoreCamera;
        kata.myDummyTransform = Make("KataDummy", holder.transform).transform;
        kata.myKataBG1 = Make("KataBG1", holder.transform).AddComponent<MeshRenderer>();
        kata.myKataBG2 = Make("KataBG2", holder.transform).AddComponent<MeshRenderer>();
        kata.myKataBG3 = Make("KataBG3", holder.transform).AddComponent<MeshRenderer>();
        kata.myKataBG4 = Make("KataBG4", holder.transform).AddComponent<MeshRenderer>();
        kata.myKataBG_Bonus = Make("KataBGBonus", holder.transform).AddComponent<MeshRenderer>();
        kata.myMaskPlane = Make("KataMask", holder.transform).AddComponent<MeshRenderer>();
        GameObject skip = Make("KataSkipButton", holder.transform);
        skip.AddComponent<MeshRenderer>();
        SpriteButton skipButton = skip.AddComponent<SpriteButton>();
        skipButton.Callback = "SkipKata";
        skipButton.ActiveCamera = kata.myKataMenuCamera;
        skip.AddComponent<UnityTween>();
        kata.mySkipButton = skip;
        for (int i = 0; i < 3; i++)
        {
            KataSoundEvents events = Make("KataSounds" + i, holder.transform).AddComponent<KataSoundEvents>();
            events.mySoundTime = new[] { 0f };
            events.mySoundName = new[] { "Japanese Gong_1" };
            kata.myKataSoundEvent[i] = events;
        }
    }
}
