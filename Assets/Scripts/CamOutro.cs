/*
 * Zooms and slides the camera toward the player over myZoomDuration seconds. SetInitValues must
 * capture the start pose and the player position first, and Reset only clears the timer. It runs
 * only in Easy mode, or in Expert mode when the flag is set.
 */
using UnityEngine;

public class CamOutro : MonoBehaviour {
	private CamController mCamController;
	private PlayerController mPlayerController;
	private Transform mPlayerTransform;
	
	public float myTargetOrthoSize = 6.0f;
	public float myZoomDuration = 1.0f;
	public bool myOutroIsAlsoForFatherIamAMan = true;
	private Vector3 mPlayerPos = Vector3.zero;
	private Vector3 mInitPosition = Vector3.zero;
	private float mTimer;
	private float mInitOrthoSize;
	private Transform mTransform;
	private Camera mCam;
	
	public void Reset()
	{
		mTimer = 0;
	}
	
	public void Awake()
	{
		mCam = camera;
		mTransform = transform;
	}
	
	public void Init(PlayerController player, CamController controller)
    {
		mCamController = controller;
        mPlayerController = player;
        mPlayerTransform = mPlayerController.transform;
    }
	
	public void SetInitValues()
	{
		mTimer = 0;
		mInitPosition = mTransform.position;
		mInitOrthoSize = mCam.orthographicSize;
		mPlayerPos = mPlayerTransform.position;
	}
	
	public void UpdateCamera() 
    {
        if (!enabled) return;

        if ((myOutroIsAlsoForFatherIamAMan && Profile.Instance.GameMode == GameMode.Expert) || Profile.Instance.GameMode == GameMode.Easy)
        {
            mTimer += Time.deltaTime;
            // Example: duration 1, after 0.25 s the ratio is 0.25, so a size of 10 moving toward 6
            // becomes 9; past the duration the clamp holds the final pose.
            float ratio = Mathf.Clamp01(mTimer / myZoomDuration);
            mCam.orthographicSize = Mathf.Lerp(mInitOrthoSize, myTargetOrthoSize, ratio);
            Vector3 currPos = Vector3.Lerp(mInitPosition, mPlayerPos, ratio);
            // Depth comes from the controller, not from the interpolation, so the camera never
            // moves onto the player's z.
            currPos.z = mCamController.myCameraZDistance;
            mTransform.position = currPos;
        }
	}
}
