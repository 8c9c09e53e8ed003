/*
 * Keeps the camera trailing the player at an offset chosen by the player's current behavior, and
 * eases the orthographic size toward a target. Awake caches the camera and transform, and Init
 * must run before UpdateCamera does anything. Each frame UpdateCamera calls one per-behavior
 * routine, which writes the desired offsets and target size, and then smooths the stored values
 * toward them. LateUpdateCamera applies the stored position, rotation and size. SwitchFromIntro
 * takes over from the intro camera's current pose, so the follow view starts where the intro left
 * off.
 */
using UnityEngine;
using System;

public partial class CamFollow : MonoBehaviour {
	/// <summary>
	/// When false, the look-at offset is never smoothed and the camera's rotation is left as it is.
	/// </summary>
	public bool myLookAtActive;
	private bool mInitialized;
	private PlayerController mPlayerController;
	private CamController mCamController;
	private Transform mPlayerTransform;
	
	public Vector2 myCameraToPlayerOffset = new Vector2(0, 2);
	public Vector2 myCameraToPlayerOffsetGrounded = new Vector2(0, 5);

    public Vector3 myCameraLookAtTargetOffset = new Vector3(0, 2, 0);
	
    public float myCameraZDistance = -10.0f;
	public float myCameraToPlayerInDisplacementMinOffset = 2;
	public float myCameraToPlayerInDisplacementMaxOffset = 5;

	/// <summary>
	/// World-space offset added to the player position in LateUpdateCamera; z is kept at
	/// myCameraZDistance by every routine shown here.
	/// </summary>
	private Vector3 mCamToPlayerOffset = Vector3.zero;
	private Vector3 mCamLookAtTargetOffset = Vector3.zero;
	
	public float myCamOrthoLerpSpeed = 2f;
	public float myCamLookAtLerpSpeed = 2f;
	public float myCamOffsetLerpSpeed = 2f;

	public float myCameraMinOrthoSize = 8.5f;
	public float myCameraMaxOrthoSize = 17.0f;
	public float myCameraPendulumOrthoSize = 10.5f;
	
	/// <summary>
	/// The value 1 means no size has been set yet: LateUpdateCamera leaves orthographicSize alone
	/// while the target equals 1.
	/// </summary>
	private float mTargetOrthoSize = 1;
	/// <summary>
	/// Extra size allowed above mMaxOrthoSize after the intro; UpdateCamera decays it to zero.
	/// </summary>
	private float mOrthoTransitionOffset;
	private float mMaxOrthoSize = Single.MinValue;
    private Camera mCam;
	private Transform mTransform;
	public void Awake()
	{
		mCam = camera;
		mTransform = transform;
	}
	
	public void Reset()
	{
		// Needs Init to have supplied a player, because the offsets are rebuilt from the player's
		// current rotation.
		mCamLookAtTargetOffset = mPlayerTransform.TransformDirection(myCameraLookAtTargetOffset);
		mCamToPlayerOffset = mPlayerTransform.TransformDirection(myCameraToPlayerOffset);
		mCamToPlayerOffset.z = myCameraZDistance;
		mTargetOrthoSize = 1;
		mMaxOrthoSize = myCameraMaxOrthoSize;
	}
	
    public void Init(PlayerController player, CamController controller)
    {
		mInitialized = true;
		
		mCamController = controller;
        mPlayerController = player;
        mPlayerTransform = player != null ? player.transform : null;
		// Offsets are only seeded in play mode or during a level editor simulation; in plain
		// editing the camera is left where it is.
		if (mPlayerController != null && 
			((ProjectConfig.IsLevelEditor && ProjectConfig.IsLevelEditorSimulation) || (!ProjectConfig.IsLevelEditor)))
		{
			mCamLookAtTargetOffset = mPlayerTransform.TransformDirection(myCameraLookAtTargetOffset);
			mCamToPlayerOffset = mPlayerTransform.TransformDirection(myCameraToPlayerOffset);
			mCamToPlayerOffset.z = myCameraZDistance;
			
			if (myLookAtActive)
			{
				mTransform.LookAt(mPlayerTransform.position + mCamLookAtTargetOffset);
			}
		}
		mMaxOrthoSize = myCameraMaxOrthoSize;
    }
	
	public void SwitchFromIntro()
	{
		if (camera.orthographicSize > mMaxOrthoSize)
		{
			// Example: intro size 20 with max 17 gives an offset of 3, so the clamp in
			// UpdateCamera first allows 20 and then shrinks toward 17.
			mOrthoTransitionOffset = camera.orthographicSize - mMaxOrthoSize;
		}
		
        // Keeps the present camera position, so the smoothing in UpdateCamera starts from here
        // instead of snapping.
        mCamToPlayerOffset = mTransform.position - mPlayerTransform.position;
		mCamToPlayerOffset.z = myCameraZDistance;
	}
	
	public void UpdateCamera()
    {
		// Nothing can be computed until Init has set the player and controller.
		if (!mInitialized || enabled == false)
		{
			return;			
		}
		
        if (mPlayerController != null)
        {
			Vector3 NewCamToPlayerOffset;
			Vector3 NewCamTargetOffset;
			
            switch(mPlayerController.myCurrentBehavior)
            {
                case BehaviorList.Pendulum:
                case BehaviorList.ToPendulum:
                    UpdatePendulumCamera(out NewCamToPlayerOffset, out NewCamTargetOffset);
                    break;
				case BehaviorList.InAir:
					UpdateInAirCamera(out NewCamToPlayerOffset, out NewCamTargetOffset);
					break;
				case BehaviorList.ToSurface:
					UpdateTransitionCamera(out NewCamToPlayerOffset, out NewCamTargetOffset);
					break;
				case BehaviorList.Grounded:
					UpdateGroundedCamera(out NewCamToPlayerOffset, out NewCamTargetOffset);
					break;
                default:
                    UpdateStandardCamera(out NewCamToPlayerOffset, out NewCamTargetOffset);
                    break;
            }
			
			if (myLookAtActive)
			{
				// With deltaTime 0.016 and speed 2 the factor is 0.032, so each frame covers 3.2%
				// of the remaining distance; Clamp01 prevents overshoot on long frames.
				mCamLookAtTargetOffset = 
				Vector3.Lerp(mCamLookAtTargetOffset, 
				             NewCamTargetOffset,
					         Mathf.Clamp01(Time.deltaTime * myCamLookAtLerpSpeed));
			}
			
			mCamToPlayerOffset = Vector3.Lerp(mCamToPlayerOffset, NewCamToPlayerOffset, Mathf.Clamp01(Time.deltaTime * myCamOffsetLerpSpeed));
			// Blends from the camera's actual size toward the target the routine just set.
			// Example: size 20, target 8.5, factor 0.032 gives 19.632.
			mTargetOrthoSize = Mathf.Lerp(mCam.orthographicSize, mTargetOrthoSize, Mathf.Clamp01(Time.deltaTime * myCamOrthoLerpSpeed));
			// The upper bound includes the intro allowance, so a camera that starts large is not
			// cut down in a single frame.
			mTargetOrthoSize = Mathf.Clamp(mTargetOrthoSize, 1, mMaxOrthoSize + mOrthoTransitionOffset);
			
			// Snapping to zero below 0.01 ends the decay, which Lerp alone would only approach.
			if (Mathf.Abs(mOrthoTransitionOffset) >= 0.01f)
			{
				mOrthoTransitionOffset = Mathf.Lerp(mOrthoTransitionOffset, 0, Time.deltaTime);
			}
			else
			{
				mOrthoTransitionOffset = 0;
			}
        }
    }
	
	public void LateUpdateCamera()
	{
		if (!LevelLoader.mLoadingCompleted ||
			!ColorManager.Instance.myIsTexturesReady ||
			enabled == false)
		{
			return;			
		}
		
		if (mPlayerController != null)
		{
			// Position is applied here, after UpdateCamera, using the offset it smoothed.
			mTransform.position = mPlayerTransform.position + mCamToPlayerOffset;
			
			if (myLookAtActive)
			{
				mTransform.LookAt(mPlayerTransform.position + mCamLookAtTargetOffset);
			}
		}
		// Skips the sentinel value 1, so nothing is written before a routine has set a real
		// target.
		if (mTargetOrthoSize != 1)
		{
			mCam.orthographicSize = mTargetOrthoSize;
		}
	}
	
	/// <summary>
	/// Eases the size toward the pendulum size and centres the camera on the pendulum anchor rather
	/// than on the player.
	/// </summary>
	private void UpdatePendulumCamera(out Vector3 NewCamToPlayerOffset, out Vector3 NewCamTargetOffset)
	{
		NewCamToPlayerOffset = mCamToPlayerOffset;
		NewCamTargetOffset = mCamLookAtTargetOffset;
		
		// fit the cam to the pandulum behavior anchor       
		mTargetOrthoSize = Mathfx.Sinerp(mTargetOrthoSize, myCameraPendulumOrthoSize + mOrthoTransitionOffset, Time.deltaTime);
		
		BHVPendulum Pendulum = mPlayerController.GetCurrentBehavior() as BHVPendulum;
		if (Pendulum != null)
		{
			// Player position plus this offset equals the pendulum position, so LateUpdateCamera
			// places the camera on the anchor.
			NewCamToPlayerOffset = Pendulum.GetPendulumPosition() - mPlayerTransform.position;
		}
		else
		{
			NewCamToPlayerOffset = mPlayerTransform.TransformDirection(myCameraToPlayerOffset);
		}
		
		NewCamToPlayerOffset.z = myCameraZDistance;
		
		if (myLookAtActive)
		{
			NewCamTargetOffset = mPlayerTransform.TransformDirection(myCameraLookAtTargetOffset);
		}
	}
	
	private void UpdateStandardCamera(out Vector3 NewCamToPlayerOffset, out Vector3 NewCamTargetOffset)
	{
		// standard camera behavior
		NewCamToPlayerOffset = mCamToPlayerOffset;
		NewCamTargetOffset = mCamLookAtTargetOffset;
		
		mTargetOrthoSize = myCameraMinOrthoSize + mOrthoTransitionOffset;
		
		// Unlike the pendulum routine, z goes through TransformDirection, so a rotated player also
		// rotates the depth component.
		NewCamToPlayerOffset = mPlayerTransform.TransformDirection(
			new Vector3(myCameraToPlayerOffset.x, myCameraToPlayerOffset.y, myCameraZDistance));
		
		if (myLookAtActive)
		{
			NewCamTargetOffset = mPlayerTransform.TransformDirection(myCameraLookAtTargetOffset);
		}
	}
	
	private void UpdateGroundedCamera(out Vector3 NewCamToPlayerOffset, out Vector3 NewCamTargetOffset)
	{
		NewCamToPlayerOffset = mCamToPlayerOffset;
		NewCamTargetOffset = mCamLookAtTargetOffset;
		
		mTargetOrthoSize = myCameraMinOrthoSize + mOrthoTransitionOffset;

		Vector2 OffsetGrounded = myCameraToPlayerOffsetGrounded;
        // Near the level edge on the side the handedness option selects, the height drops to 1.5.
        // Example: min x 0, player x 5, right-handed: 5 < 8, so y is 1.5 instead of 5.
        if (Profile.Instance.GetLeftHandedOption() && mCamController.GetMaxPos().x - mPlayerTransform.position.x < 8f)
        {
            OffsetGrounded.y = 1.5f;
        }
		else if (!Profile.Instance.GetLeftHandedOption() && mPlayerTransform.position.x - mCamController.GetMinPos().x < 8f)
		{
			OffsetGrounded.y = 1.5f;
        }
		
		NewCamToPlayerOffset =
		mPlayerTransform.TransformDirection(
			new Vector3(OffsetGrounded.x, OffsetGrounded.y, myCameraZDistance));
		
		if (myLookAtActive)
		{
			NewCamTargetOffset = mPlayerTransform.TransformDirection(myCameraLookAtTargetOffset);
		}
	}
}
