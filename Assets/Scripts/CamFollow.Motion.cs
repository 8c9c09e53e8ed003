using UnityEngine;

/// <summary>
/// The camera framings of CamFollow while the player flies and while the tongue pulls it to a
/// surface: the camera leads the player along its motion, the further the faster it goes.
/// </summary>
public partial class CamFollow
{
	private void UpdateInAirCamera(out Vector3 NewCamToPlayerOffset, out Vector3 NewCamTargetOffset)
	{
		float speedRatio = UpdateLeadingCamera(out NewCamToPlayerOffset, out NewCamTargetOffset);
		// A fast flight widens the view, from the minimal size at rest to the maximal at top speed.
		mTargetOrthoSize = Mathf.Lerp(myCameraMinOrthoSize, myCameraMaxOrthoSize, speedRatio) + mOrthoTransitionOffset;
	}

	private void UpdateTransitionCamera(out Vector3 NewCamToPlayerOffset, out Vector3 NewCamTargetOffset)
	{
		UpdateLeadingCamera(out NewCamToPlayerOffset, out NewCamTargetOffset);
		mTargetOrthoSize = myCameraMinOrthoSize + mOrthoTransitionOffset;
	}

	/// <summary>
	/// Offsets the camera from the player along its direction of motion, by the minimal displacement
	/// at rest up to the maximal at the player's top speed; returns speed over top speed.
	/// </summary>
	private float UpdateLeadingCamera(out Vector3 NewCamToPlayerOffset, out Vector3 NewCamTargetOffset)
	{
		NewCamTargetOffset = mCamLookAtTargetOffset;

		Vector3 direction;
		float speed;
		mPlayerController.GetCurrentBehavior().GetSpeedAndDirection(out direction, out speed);
		float speedRatio = Mathf.Clamp01(speed / mPlayerController.myMaxSpeed);

		NewCamToPlayerOffset = (Vector3)myCameraToPlayerOffset + direction.normalized *
			Mathf.Lerp(myCameraToPlayerInDisplacementMinOffset, myCameraToPlayerInDisplacementMaxOffset, speedRatio);
		NewCamToPlayerOffset.z = myCameraZDistance;

		if (myLookAtActive)
		{
			NewCamTargetOffset = mPlayerTransform.TransformDirection(myCameraLookAtTargetOffset);
		}
		return speedRatio;
	}
}
