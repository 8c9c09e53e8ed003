// The level part of the scene "InGame": cameras, PlatformsContainer with LevelLoader, the managers and singletons the level needs.
using UnityEngine;

/// <summary>
/// Builds the level's objects as scene roots, with no prefab, and each call of Build makes a whole
/// new set of them under the same names.
/// </summary>
public static class GameWorld
{
    // Sounds the level plays by name.
    static readonly string[] sounds =
    {
        "Bounce", "Chameleon_Tongue_Throw", "End_level_Music", "Ground_Hit", "Japanese Gong_1", "Pendulum_Swinging", "Slide",
        "Slingshot_Unhooking", "Star_Collect", "Star_Collect_001", "Star_Collect_002", "Succes_Stars", "Unstick", "Wall_Bounce", "click"
    };

    /// <summary>
    /// Order matters because Awake runs as AddComponent adds a component, so the camera and
    /// managers already exist when the LevelLoader, made last, starts loading the level.
    /// </summary>
    public static void Build()
    {
        GameObject gameCamera = Make("Game Camera", null);
        // The tag lets Camera.main and lookups by tag find this camera rather than the menu
        // camera.
        gameCamera.tag = "MainCamera";
        gameCamera.transform.position = new Vector3(0f, 0f, -10f);
        // An orthographic size of 8.5 is half the view's height, so the level camera shows 17
        // world units from bottom to top.
        Ortho(gameCamera, 8.5f);
        gameCamera.AddComponent<AudioListener>();
        // The bars are made before CamController so that they can be handed to it in the statement
        // that adds it.
        CinematicPlaneController bars = Bars(gameCamera);
        gameCamera.AddComponent<CamController>().myCinematicController = bars;
        gameCamera.AddComponent<CamIntro>();
        gameCamera.AddComponent<CamFollow>();
        gameCamera.AddComponent<CamOutro>();

        // The menu camera gets the same 8.5 size as the game camera but no tag, listener or
        // scripts.
        Ortho(Make("Menu Camera", null), 8.5f);
        Make("CameraSwitcher", null).AddComponent<CameraSwitcher>();
        Make("DataLoader", null).AddComponent<DataLoader>();
        Make("DataManager", null).AddComponent<DataManager>();
        Make("ScoreManager", null).AddComponent<ScoreManager>();
        Make("GameControllerUpdater", null).AddComponent<GameControllerUpdater>();

        // Clips load from Resources/Sounds by file name, and Resources.Load gives null for a name
        // it cannot find, which leaves that slot empty.
        SoundManager soundManager = Make("SoundManager", null).AddComponent<SoundManager>();
        soundManager.myMusics = new[] { Resources.Load<AudioClip>("Sounds/InGame") };
        soundManager.mySounds3D = new AudioClip[0];
        soundManager.mySounds2D = new AudioClip[sounds.Length];
        // mySounds2D keeps the order of the sounds array, so a slot index maps to a name, for
        // example index 0 to Bounce and index 14 to click.
        for (int i = 0; i < sounds.Length; i++) soundManager.mySounds2D[i] = Resources.Load<AudioClip>("Sounds/" + sounds[i]);
        soundManager.mySoundPoolObject = new SoundPoolObject[4];
        // Four pooled players are made as children of the SoundManager, and each pairs a
        // SoundPoolObject with its own AudioSource on the same object.
        for (int i = 0; i < 4; i++)
        {
            GameObject pooled = Make("SoundPool" + i, soundManager.transform);
            soundManager.mySoundPoolObject[i] = pooled.AddComponent<SoundPoolObject>();
            soundManager.mySoundPoolObject[i].myAudioSource = pooled.AddComponent<AudioSource>();
        }

        // The colour blends are built from these (blank) textures at start.
        ColorManager colorManager = Make("ColorManager", null).AddComponent<ColorManager>();
        // These write into arrays ColorManager already holds, so those arrays need at least six
        // and four elements, and each slot gets a fresh 8x8 texture.
        for (int i = 0; i < 6; i++) colorManager.myCameleonTextures[i] = new Texture2D(8, 8);
        for (int i = 0; i < 4; i++) colorManager.myCameleonMasks[i] = new Texture2D(8, 8);

        // Its Awake starts loading the level named by ParamObject and the chapter's backdrops.
        Make("PlatformsContainer", null).AddComponent<LevelLoader>();
    }

    /// <summary>
    /// Makes an empty named object, which is a scene root when parent is null.
    /// </summary>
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
        // Both planes are children of the camera, so they move with it, and each has only a
        // MeshRenderer added here.
        CinematicPlaneController bars = camera.AddComponent<CinematicPlaneController>();
        bars.myTopPlane = Make("TopPlane", camera.transform).transform;
        bars.myTopPlane.gameObject.AddComponent<MeshRenderer>();
        bars.myBottomPlane = Make("BottomPlane", camera.transform).transform;
        bars.myBottomPlane.gameObject.AddComponent<MeshRenderer>();
        return bars;
    }
}
