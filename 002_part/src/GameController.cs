using UnityEngine;

/// <summary>
/// The level manager, ticked by GameControllerUpdater: keeps the registry of element scripts (by
/// ElementType and instance id), the player, the cameras, and initialises, updates, resets and
/// clears the level. Declared from its callers; the methods have no behaviour yet.
/// </summary>
public class GameController
{
    private static GameController mInstance;

    public static GameController Instance
    {
        get { return mInstance ?? (mInstance = new GameController()); }
    }

    public PlayerController Player { get; set; }
    public Transform PlayerTransform { get; set; }
    public CamController GameCamera { get; set; }
    public Camera Camera { get; set; }
    public CinematicPlaneController CinematicPlaneController { get; set; }

    public bool IsInitialized()
    {
        return false;
    }

    public void Initialize()
    {
    }

    public void Update()
    {
    }

    public void LateUpdate()
    {
    }

    public void ResetLevel()
    {
    }

    public void ClearAll(bool IsQuitting)
    {
    }

    public void InitSprites()
    {
    }

    public void DrawExtendedZone()
    {
    }

    public void RegisterCamera(CamController Controller)
    {
    }

    public void RegisterElementScript<T>(ElementType Type, T Element, int InstanceID) where T : BaseElement
    {
    }

    public T GetElementScript<T>(ElementType Type, int InstanceID) where T : BaseElement
    {
        return null;
    }

    public void ClearElementController(int InstanceID)
    {
    }

    /// <summary>
    /// Makes Element a tutorial element of the tutorial whose instance id is OwnerID; false when
    /// there is no such tutorial.
    /// </summary>
    public bool SetTutorialElement(int OwnerID, BaseElement Element)
    {
        return false;
    }

    /// <summary>
    /// The collider the player is inside of and facing along Direction, or null.
    /// </summary>
    public GameObject IsPlayerCastInsideAndTowardCollider(Vector3 Direction)
    {
        return null;
    }

    public Color GetTrueColor(CameleonColor Color)
    {
        return UnityEngine.Color.white;
    }
}
