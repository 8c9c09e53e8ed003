/*
 * Runs the camera at level start. On the first usable frame it jumps high at the controller's
 * maximum size, clamped to the level, then waits, pans down at constant speed, and hands control
 * to the follow camera once the position stops changing. A single-finger touch skips straight to
 * the handover. Both update methods do nothing while loading, while textures are not ready, while
 * disabled or while a tip is showing.
 */
using UnityEngine;

public class CamIntro : MonoBehaviour
{
    public EndTriggerIndicator myEnTrigger;

    private bool mLateUpdateCompleted;
    private PlayerController mPlayerController;
    private CamController mCamController;
    private Transform mPlayerTransform;
    private CamFollow mCamFollow;
    /// <summary>
    /// Moves from WaitToStart to Panning; the Manual branch calls an empty method.
    /// </summary>
    private IntroState mCurrentState;
    private float mWaitTime;
    public float myCameraPanVelocity = 10f;
    public float myCameraStartWaitDuration = 0.2f;
    public float myCameraEndWaitDuration = 0.2f;
    private Transform mTransform;
    private Camera mCam;
    private float mTargetOrthoSize = 1;
    private Vector3 mPrevPos;
    private bool mFirstFrame = true;
    /// <summary>
    /// Makes the first LateUpdateCamera past its guard show the end trigger and set the camera
    /// sprite once; Init and Reset turn it back on.
    /// </summary>
    private bool mIsWaitingInGame = true;
    
    Vector2 MAX_VELOCITY = new Vector2(50, 50);
    Vector2 mRemainingVelocity = new Vector2(0,0);
    float mDecelarationFactor = 0.3f;

    Vector2 mCurrentDelta;
    bool mHasMoved;
    Vector3 mPanPrevPos;
    Vector2 mStartPos = new Vector2(0, 0);
    Vector2 mInitialLenght = new Vector2(0, 0);
    float mInitialOrthoSize;

	
	public void Awake()
	{
		mCam = camera;
		mTransform = transform;
	}
	
	public void Reset()
	{
		mCurrentState = IntroState.WaitToStart;
		mWaitTime = 0;
		mFirstFrame = true;
		mLateUpdateCompleted = false;
		// Requires Init to have run first, since it uses the stored player.
		mPlayerController.DeactivatePlayerControl();
		mIsWaitingInGame = true;
	}
	
	public void Init(PlayerController player, CamController controller)
	{
		mIsWaitingInGame = true;
		// Raised here and cleared on the next qualifying update after the first frame.
		OTView.ForceVisible = true;
		mCamFollow = gameObject.GetComponent<CamFollow>();
		mCamController = controller;
		mPlayerController = player;
		mPlayerTransform = mPlayerController.transform;
		mFirstFrame = true;
		mLateUpdateCompleted = false;
		
		// if in level editor, don't stuff camera !
		if (!ProjectConfig.IsLevelEditor)
		{
			mPlayerController.DeactivatePlayerControl();
			// In play mode the camera stays off until UpdateCamera places it, so no frame is drawn
			// from an unplaced camera.
			camera.enabled = false;
		}
	}

    public void UpdateCamera()
    {
        if (!LevelLoader.mLoadingCompleted ||
            !ColorManager.Instance.myIsTexturesReady ||
            enabled == false ||
            TipsManager.Instance.IsShowing)
        {
            return;
        }

        if (!ProjectConfig.IsLevelEditor && mFirstFrame)
        {
            camera.enabled = true;
            mTargetOrthoSize = mCamController.GetMaxOrthoSize();
            // Starts high at x 0 with the follow camera's depth; ClampCameraToLevel then pulls it
            // back inside the level bounds.
            mTransform.position = new Vector3(0, 100, mCamFollow.myCameraZDistance);

            mCamController.ClampCameraToLevel(true);
            camera.orthographicSize = mTargetOrthoSize;
            mFirstFrame = false;
            ScreenManager.Instance.SwitchScreen("InGameScreen");
        }
        else if (OTView.ForceVisible)
        {
            OTView.ForceVisible = false;
        }

        if (mCurrentState == IntroState.Manual)
        {
            PanAndPintchUntilTap();
        }
        else
        {
            DetectUserTap();

            if (mCurrentState == IntroState.WaitToStart)
                WaitToStart();
            else if (mCurrentState == IntroState.Panning)
                PanTowardCameleon();
        }
    }

    public void LateUpdateCamera()
    {
        if (!LevelLoader.mLoadingCompleted ||
            !ColorManager.Instance.myIsTexturesReady ||
            enabled == false ||
            TipsManager.Instance.IsShowing)
        {
            return;
        }

        if (!TipsManager.Instance.IsShowing)
        {
            if (mIsWaitingInGame)
            {
                mIsWaitingInGame = false;
                myEnTrigger.Show();
                RestartButton.Instance.SetCameraSprite();
            }
            

            if (mCurrentState != IntroState.Manual)
            {
                if (mCurrentState == IntroState.Panning)
                {
                    // The panning motion happens here, while PanTowardCameleon in UpdateCamera
                    // only watches the result.
                    mTransform.position += Vector3.down * myCameraPanVelocity * Time.deltaTime;
                }

                mCam.orthographicSize = mTargetOrthoSize;
            }
            mLateUpdateCompleted = true;
        }
    }

    /// <summary>
    /// Example: with a duration of 0.2 and 60 frames per second, panning begins after about 13
    /// frames.
    /// </summary>
    void WaitToStart()
    {
        mWaitTime += Time.deltaTime;
        if (mWaitTime > myCameraStartWaitDuration)
        {
            mWaitTime = 0.0f;
            mCurrentState = IntroState.Panning;
        }
    }

    void PanTowardCameleon()
    {
        // Vector3 equality in Unity is approximate, so tiny movements still count as stopped. Time
        // only builds up on still frames and is not reset when movement resumes.
        if (mPrevPos == mTransform.position)
        {
            mWaitTime += Time.deltaTime;
            if (mWaitTime > myCameraEndWaitDuration)
            {
                StartGame();
            }
        }
        else
        {
            mPrevPos = mTransform.position;
        }
    }

    private void PanAndPintchUntilTap()
    {
    }

    private void StartGame()
    {
        RestartButton.Instance.SetReplaySprite();
        mPlayerController.ActivatePlayerControl();
        mCamController.SwitchCamTo(Cam.Follow);
        myEnTrigger.Hide(false);
    }

    void DetectUserTap()
    {
        // Taps are ignored until a LateUpdateCamera has run, so the game cannot start before the
        // camera has been placed.
        if (Input.touches.Length == 1 &&
            Input.touches[0].phase == TouchPhase.Began &&
            mLateUpdateCompleted)
        {
            StartGame();
        }
    }

	private enum IntroState
	{
		WaitToStart,
		Panning,
		Manual
	}
}
