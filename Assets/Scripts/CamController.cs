/*
 * Drives a level camera by handing each frame to three state components on the same GameObject
 * (intro, follow and outro), with SwitchCamTo choosing which one is enabled. Positions fed in
 * through SetMinMaxValue and SetHookAndStarMaxValue build a bounding rectangle for the level and a
 * highest hook height. Each late update then clamps the camera position inside that rectangle.
 * Init must be called with the player before UpdateCamera does anything. UpdateCamera must also
 * run before LateUpdateCamera in a frame, because the late pass acts only when the mUpdateDone
 * flag is raised. The visible world corners are kept in public statics, so they can be read
 * without a reference to this instance.
 */
using UnityEngine;

public class CamController : MonoBehaviour
{
    /// <summary>
    /// In ClampCameraToLevel with limitToHook set, the top limit is the highest hook y plus this
    /// padding, capped by the level top. For example, a hook top of 10 and a level top of 30 give a
    /// limit of 16.
    /// </summary>
    public const float PAN_TOP_PADDING = 6;

    public bool myLookAtActive = false;
    public Vector2 myCameraToPlayerOffset = new Vector2(0f, 2f);
    public Vector3 myCameraLookAtTargetOffset = new Vector3(0f, 2f, 0f);
    public float myCameraZDistance = -10f;
    public float myCameraToPlayerInDisplacementMinOffset = 2f;
    public float myCameraToPlayerInDisplacementMaxOffset = 5f;
    public float myCamOrthoLerpSpeed = 2f;
    public float myCamLookAtLerpSpeed = 2f;
    public float myCamOffsetLerpSpeed = 2f;
    public float myCameraMinOrthoSize = 8.5f;
    public float myCameraMaxOrthoSize = 17f;
    public float myCameraPendulumOrthoSize = 10.5f;

    public CinematicPlaneController myCinematicController = null;

    /// <summary>
    /// The x padding widens the rectangle on both the left and right in SetMinMaxValue. The y
    /// padding is only subtracted at the bottom; the top uses the raw y.
    /// </summary>
    public Vector2 myClampingCubeOffset = new Vector2(.75f, .75f);//Vertical + Horizontal plane, Base + Top plane

    /// <summary>
    /// Both corners start at the origin and only ever grow outward, so the rectangle always
    /// contains (0,0).
    /// </summary>
    private Vector2 mMaxPosition = new Vector2(0f, 0f);
    private Vector2 mMinPosition = new Vector2(0f, 0f);
    /// <summary>
    /// Only y is compared and updated; it starts at -20 and can only rise.
    /// </summary>
    private Vector2 mMaxHookPosition = new Vector2(0f, -20f);

    public GameObject MyScoreScreen = null;
    private bool mInitialized = false;
    /// <summary>
    /// Refreshed from the viewport by SetCameraMinMaxView and shifted by the same amount as the
    /// camera in ClampCameraToLevel.
    /// </summary>
    public static Vector2 myCameraToWorldMaxPosition = Vector2.zero;
    public static Vector2 myCameraToWorldMinPosition = Vector2.zero;
    private CamIntro mCamIntro = null;
    private CamFollow mCamFollow = null;
    private CamOutro mCamOutro = null;
    private GameObject mStartText = null;
    private LevelIndicator mLevelIndicator = null;
    private GameObject mEndTriggerTarget = null;
    private UnityTween mEndTriggerTargetTween = null;
    /// <summary>
    /// Raised by Reset and Init so the next LateUpdateCamera that runs after an UpdateCamera
    /// performs the first-frame border and UI setup.
    /// </summary>
    private bool mFirstFrame = true;
    private bool mBorderAdjusted  = false;
    private Transform mCamTransform = null;

    /// <summary>
    /// Set by UpdateCamera and cleared at the end of LateUpdateCamera, so the late pass only runs
    /// in frames where the update ran.
    /// </summary>
    private bool mUpdateDone = false;

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    public void Start()
    {
        // The transform is cached for the per-frame clamping, and the bounds start empty before
        // registering with GameController.
        mCamTransform = transform;
        mBorderAdjusted = false;
        mInitialized = false;
        mMaxPosition = new Vector2(0f, 0f);
        mMinPosition = new Vector2(0f, 0f);
        mMaxHookPosition = new Vector2(0f, -20f);
        GameController.Instance.RegisterCamera(this);
    
        mCamIntro = gameObject.GetComponent<CamIntro>();
        mCamFollow = gameObject.GetComponent<CamFollow>();
        mCamOutro = gameObject.GetComponent<CamOutro>();
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    public void LevelReloaded()
    {
        // A reload keeps the accumulated bounds and border flag, and only restarts the camera
        // state sequence.
        Reset();
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    public void LevelSkiped()
    {
        // A skip clears the bounds because the next level's positions will be fed in again from
        // scratch.
        mMaxPosition = new Vector2(0f, 0f);
        mMinPosition = new Vector2(0f, 0f);
        mMaxHookPosition = new Vector2(0f, -20f);
        mBorderAdjusted = false;
        Reset();
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    private void Reset()
    {
        // Switching to the intro first also refreshes the restart sprite, the level text and the
        // start text before each state component resets.
        SwitchCamTo(Cam.Intro);
        mCamOutro.Reset();
        mCamFollow.Reset();
        mCamIntro.Reset();
        mFirstFrame = true;
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    public void Init(PlayerController player)
    {
        // Init cam state
        mCamOutro.Init(player, this);
        // mInitialized becomes true only after all three components know the player, and this flag
        // is what unlocks UpdateCamera.
        mCamFollow.Init(player, this);
        mCamIntro.Init(player, this);
        mInitialized = true;
        mFirstFrame = true;
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    public void SetMinMaxValue(Vector2 Pos)
    {
        //MaxValues
        if (Pos.x + myClampingCubeOffset.x > mMaxPosition.x)
        {
            // Example: Pos (3,4) with padding (.75,.75) raises max x to 3.75 and max y to 4 if
            // they were lower. Min x stays 0, since 2.25 is not below it.
            mMaxPosition.x = Pos.x + myClampingCubeOffset.x;
        }
        //MinValues
        if (Pos.x - myClampingCubeOffset.x < mMinPosition.x)
        {
            mMinPosition.x = Pos.x - myClampingCubeOffset.x;
        }

        if (Pos.y > mMaxPosition.y)
        {
            mMaxPosition.y = Pos.y;
        }
        if (Pos.y - myClampingCubeOffset.y < mMinPosition.y)
        {
            mMinPosition.y = Pos.y - myClampingCubeOffset.y;
        }
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    public Vector2 GetMinPos()
    {
        return mMinPosition;
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    public Vector2 GetMaxPos()
    {
        return mMaxPosition;
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    public void SetHookAndStarMaxValue(Vector2 Pos)
    {
        // Only the y component is tracked, so the result is the highest hook or star height seen.
        if (Pos.y > mMaxHookPosition.y)
        {
            mMaxHookPosition.y = Pos.y;
        }
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    public float GetMaxOrthoSize()
    {
        // Searches upward from a size of 1 in steps of 0.01 and stops as soon as either the view
        // height or the view width reaches the level's size, so the result fits the tighter
        // dimension. The camera's own size is restored afterwards. For a 16:9 view and a 40 by 10
        // level, the height reaches 10 near size 5 while the width is still about 17.8, so about 5
        // is returned. An empty rectangle returns 1.
        float maxOrthoSize = float.MinValue;
        float oldOrthoSize = camera.orthographicSize;

        camera.orthographicSize = 1f;
        Vector3 camRightTop = camera.ViewportToWorldPoint(new Vector3(1f, 1f, camera.nearClipPlane));
        Vector3 camLeftBottom = camera.ViewportToWorldPoint(new Vector3(0f, 0f, camera.nearClipPlane));
        while (camRightTop.y - camLeftBottom.y < mMaxPosition.y - mMinPosition.y &&
        camRightTop.x - camLeftBottom.x < mMaxPosition.x - mMinPosition.x)
        {
            camera.orthographicSize += 0.01f;
            camRightTop = camera.ViewportToWorldPoint(new Vector3(1f, 1f, camera.nearClipPlane));
            camLeftBottom = camera.ViewportToWorldPoint(new Vector3(0f, 0f, camera.nearClipPlane));
        }
        maxOrthoSize = camera.orthographicSize;

        camera.orthographicSize = oldOrthoSize;

        return maxOrthoSize;
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    public void SwitchCamTo(Cam CameraType)
    {
        // Each handled case leaves exactly one state component enabled. The Outro case does
        // nothing in the level editor.
        switch (CameraType)
        {
        case Cam.Follow:
            mCamIntro.enabled = false;
            mCamOutro.enabled = false;
            mCamFollow.enabled = true;
            SetStartTextState(false);
            // Called after enabling so the follow state can take over from where the intro left
            // the camera.
            mCamFollow.SwitchFromIntro();
            break;
        
        case Cam.Intro:
            mCamOutro.enabled = false;
            mCamIntro.enabled = true;
            mCamFollow.enabled = false;
            RestartButton.Instance.SetCameraSprite();
            UpdateLevelIndicator();
            SetStartTextState(true);
            break;

        case Cam.Outro:
            if(ProjectConfig.IsLevelEditor == false)
            {
                mCamOutro.enabled = true;
                mCamIntro.enabled = false;
                mCamFollow.enabled = false;
                mCamOutro.SetInitValues();
            }
            break;
        
        default:
            break;
        }
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    private void UpdateLevelIndicator()
    {
        // The lookup by name is done once and then cached.
        if(mLevelIndicator == null)
        {
            mLevelIndicator = GameObject.Find("LevelIndicator").GetComponent<LevelIndicator>();
        }
        mLevelIndicator.UpdateLevelText();
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    private void SetStartTextState(bool value)
    {
        if(mStartText == null)
        {
            // The lookup is retried on each call until the object is found, and a missing object
            // is skipped silently.
            mStartText = GameObject.Find("TapToStart");
        }

        if(mStartText != null)
        {
            mStartText.active = value;
        }
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    public void UpdateCamera()
    {
        if(mInitialized == false)
        {
            return;
        }
        // All three are called whatever their enabled state, because disabling a component only
        // stops Unity's own callbacks, not direct calls.
        mCamIntro.UpdateCamera();
        mCamFollow.UpdateCamera();
        mCamOutro.UpdateCamera();
        
        mUpdateDone = true;
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    public void SetCameraMinMaxView()
    {
        // Converts the viewport corners into world points; the z value is dropped when stored into
        // the Vector2 statics.
        myCameraToWorldMaxPosition = camera.ViewportToWorldPoint(new Vector3(1f, 1f, camera.nearClipPlane));
        myCameraToWorldMinPosition = camera.ViewportToWorldPoint(new Vector3(0f, 0f, camera.nearClipPlane));
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    public bool ClampCameraToLevel(bool limitToHook)
    {
        bool wasClamping = false;
        Vector3 startPos = mCamTransform.position;
        Vector3 finalPos = startPos;
        float finalMaxY = 0f;
        if (limitToHook == true)
        {
            // During the intro, the top limit sits just above the highest hook so panning does not
            // run far past it.
            finalMaxY = Mathf.Min(mMaxHookPosition.y + PAN_TOP_PADDING, mMaxPosition.y);
        }
        else
        {
            finalMaxY = mMaxPosition.y;
        }
        float inCinematicPlaneOffset = 0;
        if(myCinematicController.IsActive() == true)
        {
            // While the cinematic planes are shown, this margin is added at the bottom check and
            // taken off the top check, which moves both thresholds up.
            inCinematicPlaneOffset = 1 - myCinematicController.GetPlaneOffset();
        }
        //Check if the camera size is max. If true: set the camera to the middle of the level
        if (myCameraToWorldMaxPosition.x - myCameraToWorldMinPosition.x > mMaxPosition.x - mMinPosition.x)
        {
            wasClamping = true;
            finalPos.x = mMinPosition.x + (mMaxPosition.x - mMinPosition.x)/ 2;
        }
        //Set the offset to the camera in case of the camera is outside a level border on the left
        else if (myCameraToWorldMinPosition.x < mMinPosition.x)
        {
            wasClamping = true;
            finalPos.x += mMinPosition.x - myCameraToWorldMinPosition.x;
        }
        //Set the offset to the camera in case of the camera is outside a level border on the right
        else if (myCameraToWorldMaxPosition.x > mMaxPosition.x)
        {
            wasClamping = true;
            finalPos.x -= myCameraToWorldMaxPosition.x - mMaxPosition.x;
        }

        //Check if the camera size is max. If true: set the camera to the middle of the level       
        if (myCameraToWorldMaxPosition.y - myCameraToWorldMinPosition.y > finalMaxY - mMinPosition.y)
        {
            wasClamping = true;
            finalPos.y = mMinPosition.y + (finalMaxY - mMinPosition.y)/ 2;
        }
        //Check if the camera is below the level bottom
        else if (myCameraToWorldMinPosition.y + inCinematicPlaneOffset < mMinPosition.y)
        {
            wasClamping = true;
            finalPos.y += mMinPosition.y - myCameraToWorldMinPosition.y - inCinematicPlaneOffset;
        }
        //Check if the camera is above the level top
        else if (myCameraToWorldMaxPosition.y - inCinematicPlaneOffset > finalMaxY)
        {
            wasClamping = true;
            finalPos.y -= myCameraToWorldMaxPosition.y - finalMaxY - inCinematicPlaneOffset;
        }

        //Update Cam position and min max world position with the offset
        Vector2 cameraToWorldOffset = (finalPos - startPos);
        myCameraToWorldMinPosition += cameraToWorldOffset;
        myCameraToWorldMaxPosition += cameraToWorldOffset;
        mCamTransform.position = finalPos;

        return wasClamping;
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    public void LateUpdateCamera()
    {
        // On this early return, mUpdateDone is not cleared, so a flag raised earlier stays set
        // until loading and textures are ready.
        if(LevelLoader.mLoadingCompleted == false || ColorManager.Instance.myIsTexturesReady == false)
        {
            return;
        }
        if(mUpdateDone == true)
        {
            if(mFirstFrame)
            {
                // The border placement is attempted on every first frame. In the level editor
                // mFirstFrame is never cleared, so it is attempted again each frame there.
                AdjustLevelBorder();
            }
            if(ProjectConfig.IsLevelEditor == false)
            {
                if (mFirstFrame)
                {
                    MyScoreScreen.SetActiveRecursively(false);
                    UpdateLevelIndicator();
                    SetStartTextState(true);
                    mFirstFrame = false;
                }
            }
            // The outro component gets no late update call here.
            mCamIntro.LateUpdateCamera();
            mCamFollow.LateUpdateCamera();

            SetCameraMinMaxView();
            // The intro limits panning to the hook height. The view is recomputed only when the
            // clamp moved the camera, so the statics come straight from the viewport again.
            if (ClampCameraToLevel(mCamIntro.enabled) == true)
            {
                SetCameraMinMaxView();
            }
        }
        mUpdateDone = false;
    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    private void AdjustLevelBorder()
    {
        if(mBorderAdjusted == true)
            return;
      
        // Each border is found by name, and a missing one ends placement, so any border after it
        // keeps its position.
        GameObject borderLeft = GameObject.Find("BorderLeft");
        if (borderLeft == null)
        {
            return;
        }
        Vector3 pos = borderLeft.transform.position;
        // bounds.extents is half the world-space size, so this puts the left border's left edge on
        // the level's minimum x; the right border mirrors this at the maximum x.
        pos.x = mMinPosition.x + borderLeft.renderer.bounds.extents.x;
        borderLeft.transform.position = pos;

        GameObject borderRight = GameObject.Find("BorderRight");
        if (borderRight == null)
        {
            return;
        }

        pos = borderRight.transform.position;
        pos.x = mMaxPosition.x - borderRight.renderer.bounds.extents.x;
        borderRight.transform.position = pos;

        GameObject borderTop = GameObject.Find("BorderTop");
        if (borderTop == null)
        {
            return;
        }
        pos = borderTop.transform.position;
        // The top border sits just under the level top, centred between the side borders and
        // stretched 1.5 wider than their span, at one unit less z than the right border.
        pos.y = mMaxPosition.y - 0.1f;
      
        float diffX = borderRight.transform.position.x - borderLeft.transform.position.x;
        pos.x = borderLeft.transform.position.x + diffX / 2;
        borderTop.transform.localScale = new Vector3(diffX + 1.5f, 1.5f, 1f);

        pos.z = borderRight.transform.position.z - 1f;

        borderTop.transform.position = pos;
    }
}
