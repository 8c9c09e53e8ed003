/*
 * Runs the player through a timed bounce off a surface. SetTransitionData must supply a
 * TransitionToGroundData first, because EnterState dereferences it at once. EnterState picks the
 * outgoing direction from the surface normal and the entry angle, and picks the body rotation. It
 * also starts the rebound animation. UpdateBehavior then moves through a duration based on speed:
 * the first half turns the body and fades the animation in, and the second half fades it out and
 * starts a momentum animation. At the end it switches to Slide or InAir. ExitState silences the
 * animation, restores colliders and drops the data.
 */
using UnityEngine;

public class BHVRebound : BHVBase
{
	/// <summary>
	/// Divided by the entry speed to get the rebound duration in SetReboundStuff.
	/// </summary>
	public float myReboundRootDistanceWithWall = 0.6f;
	public float myReboundMinDuration = 0.1f;
	public float myReboundMaxDuration = 0.35f;
	public float myMaximalReboundAngle = 60.0f;
	
	[HideInInspector][SerializeField]
	private float			mCurrentReboundDuration		= 0.0f;
	[HideInInspector][SerializeField]
	private float			mReboundTimer				= 0.0f;
	[HideInInspector][SerializeField]
	private Quaternion		mInitRotation				= Quaternion.identity;
	[HideInInspector][SerializeField]
	private Quaternion		mFinalRotation				= Quaternion.identity;
	[SerializeField]
	[HideInInspector]
	private Vector3			mEntryVec					= Vector3.zero;
	
	private bool			mEnterReboundAnim			= true;
	/// <summary>
	/// Key into AnimationContainer returned by PlayReboundSequenceAnimation; UpdateBehavior and
	/// ExitState use it to drive that clip's weight.
	/// </summary>
	private string			mReboundAnimName			= string.Empty;
	
	private TransitionToGroundData mData				 = null;
	
	public override void SetTransitionData (TransitionData Data)
	{
		mData = Data as TransitionToGroundData;
	}
	
	public override void GetSpeedAndDirection (out Vector3 Direction, out float Speed)
	{
		Direction = mCurrentDirection;
		Speed = CurrentSpeed;
	}
	
	public override void EnterState ()
	{
		base.EnterState();
		
		mEntryVec = mData.Direction;
		
		// Angle between the normal and the reversed entry direction, 0 to 180 degrees, capped so
		// that a 75 degree hit with the default cap rotates by only 60.
		float angle = Vector3.Angle(mData.AnchorData.TargetNormal, -mEntryVec);
		angle = Mathf.Min(angle, myMaximalReboundAngle);
		
		// In-plane tangent of the surface; when the reversed entry points along it, the angle is
		// negated, so the sign given to RotateVector2d depends on the side the player came from.
		Vector3 tangent = Vector3.Cross (-mData.AnchorData.TargetNormal, Vector3.forward).normalized;
		if(Vector3.Dot (tangent, -mEntryVec) > 0)
			angle *= -1.0f;
		
		// This avoid us to get movements near to zero
		if(	mData.TransitionFrom == BehaviorList.Slide && 
			Vector3.Dot (-mEntryVec, mData.AnchorData.TargetNormal) > 0.75f)
		{
			// A slide hitting within about 41 degrees of head-on (cosine 0.75) leaves straight
			// along the normal; UpdateBehavior repeats this test to return to Slide instead of
			// InAir.
			mCurrentDirection = mData.AnchorData.TargetNormal;
		}
		else
		{
			mCurrentDirection = BlueberryUtils.RotateVector2d(mData.AnchorData.TargetNormal, angle);
		}
		// Speed is carried through unchanged; any reduction was already applied by the sender.
		CurrentSpeed = mData.Speed;
		
		mData.AnchorData.TriggerColorChanging();
		
		SetReboundStuff();
		mEnterReboundAnim = true;
		
		// Colliders stay off for the whole rebound and are switched back on in ExitState.
		mOwner.ActivateColliders(false);
	}
	
	void SetReboundStuff ()
	{
		mInitRotation = mOwner.GetPlayerRotation();
		mReboundTimer = 0.0f;
		
		// Duration is distance over speed, clamped: speed 3 gives 0.2 s, speed 10 gives 0.06
		// raised to 0.1, speed 1 gives 0.6 cut to 0.35. Zero speed divides to infinity and clamps
		// to the maximum.
		mCurrentReboundDuration = Mathf.Clamp (myReboundRootDistanceWithWall/ mData.Speed, myReboundMinDuration, myReboundMaxDuration);
		
		Vector3 normal = -mData.AnchorData.TargetNormal;
		// Four local axes plus the local up rotated by plus and minus 45 degrees about world
		// forward and their negatives. The loop casts the index to OctogonalDirection, so this
		// order must match that enum's numbering.
		Vector3[] validDirs = new Vector3[8] 
		{
			mTransform.up,
			mTransform.right,
			-mTransform.up,
			-mTransform.right,
			
			(BlueberryUtils.RotateVector (45.0f, Vector3.forward, mTransform.up)),
			(BlueberryUtils.RotateVector (-45.0f, Vector3.forward, mTransform.up)),
			-(BlueberryUtils.RotateVector (-45.0f, Vector3.forward, mTransform.up)),
			-(BlueberryUtils.RotateVector (45.0f, Vector3.forward, mTransform.up)),
		};
		
		float maxDot = 0.0f;
		OctogonalDirection finalDir = OctogonalDirection.None;
		for (int i = 0; i < 8; ++i)
		{
			float dot = Vector3.Dot (normal, validDirs[i]);
			// The None check accepts the first entry even with a negative dot, so a result is
			// always chosen; ties keep the earlier index.
			if(dot > maxDot || finalDir == OctogonalDirection.None)
			{
				maxDot = dot;
				finalDir = (OctogonalDirection)i;
			}
		}
		
		
		// Rotation turning the chosen body axis onto the inward surface direction, applied after
		// the starting rotation.
		Quaternion rot = Quaternion.FromToRotation(validDirs[(int)finalDir], normal);
		mFinalRotation = mInitRotation * rot;
		mOwner.myReboundDirection = finalDir;
		// A value of zero or below (Slide resets it to 0) plays the clip and then seeds a random
		// start; otherwise the value is advanced before playing. Either way the clip gets half the
		// rebound duration.
		if(mOwner.myReboundSequenceValue <= 0)
		{
			mReboundAnimName = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).
															PlayReboundSequenceAnimation(AnimationType.Rebound, 
																						mEntryVec,
																						mCurrentReboundDuration/2.0f);
			SetRandomSequenceValue();
		}
		else
		{
			IterateSequenceValue();
			mReboundAnimName = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).
															PlayReboundSequenceAnimation(AnimationType.Rebound, 
																						mEntryVec,
																						mCurrentReboundDuration/2.0f);
		}
		
		// Enabled here so the weight ramps written in UpdateBehavior take effect.
		mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).AnimationContainer[mReboundAnimName].enabled = true;
	}
	
	void SetRandomSequenceValue()
	{
		if (mOwner.myReboundSequenceCount >= 1)
		{
			// Integer Random.Range excludes the maximum, so a count of 4 gives 1 to 3; a count of
			// 1 gives 1.
			mOwner.myReboundSequenceValue = Random.Range (1, mOwner.myReboundSequenceCount);
		}
	}
	void IterateSequenceValue()
	{
		// Cycles 1 to the count and wraps, e.g. with 3: 1, 2, 3, 1.
		mOwner.myReboundSequenceValue++;
		if(mOwner.myReboundSequenceValue > mOwner.myReboundSequenceCount)
			mOwner.myReboundSequenceValue = 1;
	}
	
	public override void UpdateBehavior ()
	{
		base.UpdateBehavior();
		
		if(!mIsExiting)
		{
			mReboundTimer += Time.deltaTime;
			// Normalised progress from 0 to 1; the rotation below uses twice this value, so the
			// turn completes at the halfway point.
			float percent = Mathf.Clamp01(mReboundTimer / mCurrentReboundDuration);
			
			mOwner.SetPlayerRotation( Quaternion.Lerp (mInitRotation, mFinalRotation, Mathf.Clamp01(percent * 2.0f)) );
			
			if(ProjectConfig.IsDebugActive)
			{
				Debug.DrawLine(mData.AnchorData.GetAnchorPosition() + mData.AnchorData.TargetNormal * mOwner.myGroundOffset,
								mData.AnchorData.GetAnchorPosition() + mData.AnchorData.TargetNormal * mOwner.myGroundOffset + mCurrentDirection, Color.red);
			}
			// If animation is finished, try to switch to next behavior
			if(percent >= 1.0f)
			{
				if(	mData.TransitionFrom == BehaviorList.Slide && 
					Vector3.Dot (-mEntryVec, mData.AnchorData.TargetNormal) > 0.75f)
				{
					TransitionToGroundData tmpData = new TransitionToGroundData(mCurrentDirection, CurrentSpeed);
					mOwner.SwitchBehavior (BehaviorList.Slide, tmpData);
				}
				else
				{
					TransitionToInAirData tmpData = new TransitionToInAirData(mCurrentDirection, CurrentSpeed);
					mOwner.SwitchBehavior (BehaviorList.InAir, tmpData);
				}
			}
			else if (percent >= 0.5f)
			{
				// Weight falls from 1 to 0 over the second half: at 0.75 it is 0.5.
				mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).AnimationContainer[mReboundAnimName].weight = 1.0f - (percent - 0.5f)*2.0f;
				// Reset to true in EnterState, so the momentum clip starts only once per rebound,
				// on the first frame past halfway.
				if(mEnterReboundAnim)
				{
					mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).
															PlayReboundSequenceAnimation(AnimationType.Momentum, 
																						mCurrentDirection,
																						mCurrentReboundDuration/2.0f);
					mEnterReboundAnim = false;
				}
			}
			else
			{
				// Weight rises from 0 to 1 over the first half: at 0.25 it is 0.5.
				mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).AnimationContainer[mReboundAnimName].weight = 2.0f * percent;
			}
		}
	}
	
	public override void ExitState (BehaviorList ToState)
	{
		// The clip is zeroed and disabled before the base exit so it does not keep blending into
		// the next behavior.
		mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).AnimationContainer[mReboundAnimName].weight = 0.0f;
		mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).AnimationContainer[mReboundAnimName].enabled = false;
		base.ExitState(ToState);
		mOwner.ActivateColliders(true);
		// Cleared so the next entry needs a fresh SetTransitionData call.
		mData = null;
	}
}
