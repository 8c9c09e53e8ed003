using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level manager, ticked by GameControllerUpdater: keeps the registry of element scripts (by
/// ElementType and instance id), the player and the cameras. Once the level is loaded (InitSprites)
/// it initialises the elements, links platforms to their neighbours and star groups to their stars,
/// and drops the player; once the textures are ready too, it starts the intro. Each frame it updates
/// the player, the elements and the camera; it resets and clears the level.
/// </summary>
public class GameController
{
    private static GameController mInstance;

    public static GameController Instance
    {
        get { return mInstance ?? (mInstance = new GameController()); }
    }

    /// <summary>
    /// The grid step of the platforms (a cube's side).
    /// </summary>
    private const float PlatformSize = 1.5f;

    private struct Entry
    {
        public ElementType Type;
        public BaseElement Element;
    }

    private readonly Dictionary<int, List<Entry>> mElementsByID = new Dictionary<int, List<Entry>>();
    private readonly List<BaseElement> mElements = new List<BaseElement>();
    private bool mInitialized;
    private bool mLevelInitialized;
    private bool mIntroStarted;

    public PlayerController Player { get; set; }
    public Transform PlayerTransform { get; set; }
    public CamController GameCamera { get; set; }
    public Camera Camera { get; set; }
    public CinematicPlaneController CinematicPlaneController { get; set; }

    public bool IsInitialized()
    {
        return mInitialized;
    }

    /// <summary>
    /// Called on the first frame; the level itself is set up once it has loaded (InitSprites).
    /// </summary>
    public void Initialize()
    {
        mInitialized = true;
    }

    public void Update()
    {
        if (!mLevelInitialized)
        {
            return;
        }
        // The intro starts once the level and the colour textures are ready; until then the camera stays as it is.
        if (!mIntroStarted && LevelLoader.mLoadingCompleted && ColorManager.Instance.myIsTexturesReady)
        {
            mIntroStarted = true;
            GameCamera.Init(Player);
            StartLevel();
        }
        Player.UpdateController();
        foreach (BaseElement element in mElements.ToArray())
        {
            // Inactive elements (eaten bugs, collected stars) are left alone.
            if (element != null && element.gameObject.active && element.IsUpdatable())
            {
                element.UpdateElement();
            }
        }
        // Colliders out of the view widened by the tongue's reach are switched off.
        if (LevelLoader.mLoadingCompleted)
        {
            Vector2 margin = Vector2.one * Player.myTongueLength;
            foreach (BaseElement element in mElements)
            {
                PhysicElement physic = element as PhysicElement;
                if (physic != null && physic.IsColliderNeedRefresh)
                {
                    physic.CheckColliderDistance(CamController.myCameraToWorldMinPosition - margin, CamController.myCameraToWorldMaxPosition + margin);
                }
            }
        }
        GameCamera.UpdateCamera();
    }

    public void LateUpdate()
    {
        if (!mLevelInitialized)
        {
            return;
        }
        foreach (BaseElement element in mElements.ToArray())
        {
            if (element != null && element.gameObject.active && element.IsLateUpdatable())
            {
                element.LateUpdateElement();
            }
        }
        GameCamera.LateUpdateCamera();
        // The kata drives the bars itself while it plays.
        if (KataController.Instance == null || KataController.Instance.myCurrentState == KataState.None)
        {
            CinematicPlaneController.LateUpdateCinematicPlane();
        }
    }

    /// <summary>
    /// Puts the player, the elements, the score and the camera back to the start of the level.
    /// </summary>
    public void ResetLevel()
    {
        // The player first: the colour-sensitive elements read its colour when they reset.
        Player.ResetPlayer();
        foreach (BaseElement element in mElements.ToArray())
        {
            if (element != null)
            {
                element.Reset();
            }
        }
        ScoreManager.Instance.ResetScore(false);
        StartLevel();
    }

    /// <summary>
    /// Forgets the level's elements (a skipped level reloads in place) or, when quitting, everything.
    /// </summary>
    public void ClearAll(bool IsQuitting)
    {
        if (!IsQuitting && GameCamera != null)
        {
            GameCamera.LevelSkiped();
        }
        mElementsByID.Clear();
        mElements.Clear();
        mLevelInitialized = mIntroStarted = false;
        Player = null;
        PlayerTransform = null;
        if (IsQuitting)
        {
            GameCamera = null;
            Camera = null;
            CinematicPlaneController = null;
            mInitialized = false;
        }
    }

    /// <summary>
    /// Called when the level and its backdrops are loaded: sets the level up on its first call, then
    /// lets every element set up its sprites.
    /// </summary>
    public void InitSprites()
    {
        if (!mLevelInitialized)
        {
            InitializeLevel();
        }
        foreach (BaseElement element in mElements.ToArray())
        {
            element.InitSprites();
        }
    }

    private void InitializeLevel()
    {
        // Tutorials last: they read the elements linked to them while the others initialise.
        foreach (BaseElement element in mElements.ToArray())
        {
            if (!(element is TutoBaseElement))
            {
                element.Initialize();
            }
        }
        foreach (BaseElement element in mElements.ToArray())
        {
            if (element is TutoBaseElement)
            {
                element.Initialize();
            }
        }
        LinkNeighbours();
        LinkStarGroups();
        Player.Spawn();
        mLevelInitialized = true;
    }

    /// <summary>
    /// The level starts, the first time and on each restart: the per-level achievement counts start over
    /// and the level's music plays, as the menu plays its own, unless it already does.
    /// </summary>
    private void StartLevel()
    {
        GobberAchievements.OnLevelStart();
        SoundManager.Instance.PlayMusic("InGame", true, true, 1.0f, 1.0f);
        GameCamera.LevelReloaded();
        CinematicPlaneController.Reset();
        CinematicPlaneController.StartIntro();
    }

    /// <summary>
    /// Fills each platform's eight neighbour slots with the platforms one platform-width away, then
    /// turns off the colliders of the cubes closed in on every side.
    /// </summary>
    private void LinkNeighbours()
    {
        List<PlatformBaseElement> platforms = new List<PlatformBaseElement>();
        foreach (BaseElement element in mElements)
        {
            if (element is PlatformBaseElement)
            {
                platforms.Add((PlatformBaseElement)element);
            }
        }
        foreach (PlatformBaseElement platform in platforms)
        {
            foreach (PlatformBaseElement other in platforms)
            {
                Vector3 delta = (other.transform.position - platform.transform.position) / PlatformSize;
                int x = Mathf.RoundToInt(delta.x), y = Mathf.RoundToInt(delta.y);
                if (other != platform && Mathf.Abs(x) <= 1 && Mathf.Abs(y) <= 1 && Mathf.Abs(delta.x - x) < 0.1f && Mathf.Abs(delta.y - y) < 0.1f)
                {
                    platform.myNeighborhood[(int)NeighborhoodOf(x, y)] = other;
                }
            }
        }
        foreach (PlatformBaseElement platform in platforms)
        {
            if (platform is CubeElement)
            {
                // No side is left out: only a cube with all eight neighbours loses its collider.
                platform.SetColliderWithNeighbordHood((Neighborhood)(-1));
            }
        }
    }

    private static Neighborhood NeighborhoodOf(int x, int y)
    {
        if (y == 0)
        {
            return x > 0 ? Neighborhood.Right : Neighborhood.Left;
        }
        if (x == 0)
        {
            return y > 0 ? Neighborhood.Top : Neighborhood.Bottom;
        }
        if (y > 0)
        {
            return x > 0 ? Neighborhood.TopRight : Neighborhood.TopLeft;
        }
        return x > 0 ? Neighborhood.BottomRight : Neighborhood.BottomLeft;
    }

    /// <summary>
    /// Hands each star group the stars whose ids it read from the level (in play, and in the level editor before it saves).
    /// </summary>
    public void LinkStarGroups()
    {
        foreach (BaseElement element in mElements)
        {
            StarGroupeElement group = element as StarGroupeElement;
            if (group != null)
            {
                group.InitStarArray();
                foreach (BaseElement other in mElements)
                {
                    StarElement star = other as StarElement;
                    if (star != null && group.ContainsStar(star.GetUID()))
                    {
                        group.AddStarToArray(star);
                    }
                }
            }
        }
    }

    public void DrawExtendedZone()
    {
        if (Player != null)
        {
            Vector3 margin = Vector2.one * Player.myTongueLength;
            Vector3 min = (Vector3)CamController.myCameraToWorldMinPosition - margin, max = (Vector3)CamController.myCameraToWorldMaxPosition + margin;
            Gizmos.DrawWireCube((min + max) / 2, max - min);
        }
    }

    public void RegisterCamera(CamController Controller)
    {
        GameCamera = Controller;
        Camera = Controller.camera;
        CinematicPlaneController = Controller.myCinematicController;
    }

    public void RegisterElementScript<T>(ElementType Type, T Element, int InstanceID) where T : BaseElement
    {
        List<Entry> entries;
        if (!mElementsByID.TryGetValue(InstanceID, out entries))
        {
            mElementsByID[InstanceID] = entries = new List<Entry>();
        }
        entries.Add(new Entry { Type = Type, Element = Element });
        mElements.Add(Element);
    }

    /// <summary>
    /// The script registered under Type and InstanceID, else one of type T registered under another
    /// type for the same object (a bug is also a hook, a big bug also a bug); null if none.
    /// </summary>
    public T GetElementScript<T>(ElementType Type, int InstanceID) where T : BaseElement
    {
        List<Entry> entries;
        if (!mElementsByID.TryGetValue(InstanceID, out entries))
        {
            return null;
        }
        Entry found = entries.Find(e => e.Type == Type && e.Element is T);
        return (found.Element ?? entries.Find(e => e.Element is T).Element) as T;
    }

    public void ClearElementController(int InstanceID)
    {
        List<Entry> entries;
        if (mElementsByID.TryGetValue(InstanceID, out entries))
        {
            mElementsByID.Remove(InstanceID);
            entries.ForEach(e => mElements.Remove(e.Element));
        }
    }

    /// <summary>
    /// Links Element to the tutorial whose tutorial id is OwnerID; false when the level has no such
    /// tutorial.
    /// </summary>
    public bool SetTutorialElement(int OwnerID, BaseElement Element)
    {
        foreach (BaseElement element in mElements)
        {
            TutoBaseElement tutorial = element as TutoBaseElement;
            if (tutorial != null && tutorial.myTutoID == OwnerID)
            {
                tutorial.SetLinkedElement(Element);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The collider the player is inside of and facing along Direction, or null.
    /// </summary>
    public GameObject IsPlayerCastInsideAndTowardCollider(Vector3 Direction)
    {
        foreach (BaseElement element in mElements)
        {
            PhysicElement physic = element as PhysicElement;
            if (physic != null && physic.gameObject.active && physic.IsPlayerCastInsideAndTowardMe(Direction))
            {
                return physic.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// The colour the level editor shows for a surface colour.
    /// </summary>
    public Color GetTrueColor(CameleonColor Color)
    {
        switch (Color)
        {
            case CameleonColor.ReboundType: return UnityEngine.Color.blue;
            case CameleonColor.StickyType: return UnityEngine.Color.yellow;
            case CameleonColor.PorousType: return UnityEngine.Color.red;
            case CameleonColor.SlideType: return UnityEngine.Color.white;
            default: return UnityEngine.Color.grey;
        }
    }
}
