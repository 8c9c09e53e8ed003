/*
 * Moves the player through the air along a predicted, sampled trajectory and lands them on the
 * surface that trajectory is found to hit. EnterState resets the state and seeds the velocity from
 * the transition data. Each UpdateBehavior extends the prediction when too little predicted time
 * remains, then sets the rotation and advances the player along the path.
 * FindCollisionOnPredictionPath steps gravity forward and raycasts in chunks; on a hit it bends
 * the whole path onto the landing point and stops it there. Once FollowPath has used up every
 * sample, the player lands on the stored anchor, and OnCollisionEnter can land them earlier on a
 * direct contact.
 */
using UnityEngine;
using System.Collections.Generic;

public class BHVInAir : BHVBase
{
	#region Members
	//Constants
	private const float CheckDistance = 0.75f;	// m

	// Members to save
	[SerializeField, HideInInspector]
	private bool mIsLandingPositionFound;
	/// <summary>
	/// True once a raycast has hit a surface; the path then ends at the landing point and is not
	/// extended again.
	/// </summary>
	[SerializeField, HideInInspector]
	private TransitionToInAirData mData;
	[HideInInspector, SerializeField]
	private float mJumpLessGravityTimer;
	[SerializeField, HideInInspector]
	private float mDebugHitTimeTimer;
	[HideInInspector, SerializeField]
	private bool mIsOverallLateralDirectionLeft;

	[HideInInspector, SerializeField]
	private List<PredictionSample> mPredictionPath = new List<PredictionSample>();
	[SerializeField, HideInInspector]
	private AnchorData mLandingAnchorData = new AnchorData();
	[SerializeField, HideInInspector]
	private Quaternion mInitQuatForFinalLanding = Quaternion.identity;

	// Members to save not
	public float myCurrentSpeed;
	public Vector3 myCurrentVelocity = Vector3.zero;
	public float mySpeedToTriggerFallingAnimation = -8;
	/// <summary>
	/// Each call to FindCollisionOnPredictionPath appends round(myPredictionDuration /
	/// myPredictionTimeStep) samples, e.g. round(1 / 0.02) = 50.
	/// </summary>
	public float myPredictionTimeStep = 0.02f;
	public float myPredictionDuration = 1;
	public float myPredictionMinimalRemainingTimeIfNoGroundDetected = 0.5f;
	/// <summary>
	/// Once the predicted landing is closer in time than this, the player is turned towards the
	/// landing normal instead of upright.
	/// </summary>
	public float myTimeNeededForFinalRotation = 0.5f;
	public float myRotateUpLerpStrength = 5;
	public float myJumpLessGravityFactor = 0.25f;
	public float myJumpLessGravityDuration = 0.25f;
	#endregion Members

	#region Public Methods
	public override void GetSpeedAndDirection(out Vector3 Direction, out float Speed)
	{
		Direction = myCurrentVelocity.normalized;
		Speed = myCurrentVelocity.magnitude;
	}

	/*
	 * Set transition data
	 */
	// Override
	public override void SetTransitionData(TransitionData Data)
	{
		// Sets the new data
		mData = Data as TransitionToInAirData;
	}

	// Override
	public override void EnterState()
	{
		base.EnterState();

		mDebugHitTimeTimer = 0;
		mPredictionPath.Clear();
		mLandingAnchorData.ResetData();
		mIsLandingPositionFound = false;
		mInitQuatForFinalLanding = Quaternion.identity;

		myCurrentVelocity = mData.Speed*mData.Direction;

		// A dot product at or above float.Epsilon means some leftward component; straight up,
		// straight down or zero direction counts as right.
		if (Vector3.Dot(mData.Direction, Vector3.left) >= float.Epsilon)
		{
			mIsOverallLateralDirectionLeft = true;
		}
		else
		{
			mIsOverallLateralDirectionLeft = false;
		}
		if (mData.LessGravityDuration > 0.0f)
		{
			mJumpLessGravityTimer = mData.LessGravityDuration;
		}
	}

	/*
	 * Update Behavior
	 */
	public override void UpdateBehavior()
	{
		base.UpdateBehavior();
		if (mOwner.IsLevelOutroStarted) { return; }

		if (!mIsExiting)
		{
			if (mIsLandingPositionFound)
			{
				mDebugHitTimeTimer -= Time.deltaTime;
			}

			if (!mIsLandingPositionFound)
			{
				// The prediction is extended when it is empty or the last sample is less than the
				// larger of the minimum and one frame away, e.g. under 0.5 s at 0.016 s frames.
				if (mPredictionPath.Count == 0 || mPredictionPath[mPredictionPath.Count - 1].DurationFromOrigin < Mathf.Max(myPredictionMinimalRemainingTimeIfNoGroundDetected, Time.deltaTime))
				{
					FindCollisionOnPredictionPath();
				}
			}
			// The landing turn and the upright turn are exclusive; the upright turn only runs when
			// the landing turn does not apply.
			if (!IsLerpToFinalRotation())
			{
				RotateUp();
			}
			FollowPath();

			if (mJumpLessGravityTimer > 0)
			{
				mJumpLessGravityTimer -= Time.deltaTime;
			}

			// After a slide, the momentum animation is switched to match the current horizontal
			// direction while vertical speed is still above the falling threshold.
			if (mData.TransitionFrom == BehaviorList.Slide && myCurrentVelocity.y > mySpeedToTriggerFallingAnimation)
			{
				PlayerAnimationController controller = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation);
				if(Vector3.Dot(Vector3.left, myCurrentVelocity.normalized) > 0.0f && controller.IsPlayingSpecificAnimation("MomentumRight"))
				{
					controller.PlayAnimation("MomentumLeft", 0.15f);
				}
				else if(Vector3.Dot(Vector3.right, myCurrentVelocity.normalized) > 0.0f && controller.IsPlayingSpecificAnimation("MomentumLeft"))
				{
					controller.PlayAnimation("MomentumRight", 0.15f);
				}
			}
		}
	}
	#endregion Public Methods

	#region Private Methods
	private bool IsLandNear()
	{
		// DurationFromOrigin of the last sample is the time left to landing, because FollowPath
		// measures durations from the player's current position.
		if (mPredictionPath.Count > 0 && mIsLandingPositionFound && mPredictionPath[mPredictionPath.Count - 1].DurationFromOrigin < myTimeNeededForFinalRotation)
		{
			return true;
		}
		return false;
	}

	private bool IsLerpToFinalRotation()
	{
		if (IsLandNear())
		{
			// Lerp towards destination rotation
			PredictionSample Sample = mPredictionPath[mPredictionPath.Count - 1];
			if (WillLand(mLandingAnchorData, Sample.Velocity.normalized, Sample.Velocity.magnitude))
			{
				// Captured only on the first frame of the turn, so every later frame blends from
				// the same start rotation.
				if (mInitQuatForFinalLanding == Quaternion.identity)
				{
					mInitQuatForFinalLanding = mOwner.GetPlayerRotation();
				}
				// Example: 0.25 s left with 0.5 s needed gives 1 - 0.5 = 0.5, halfway to the
				// landing rotation; it reaches 1 as the time left reaches 0.
				float LerpFactor = 1.0f - Mathf.Clamp01(Sample.DurationFromOrigin / myTimeNeededForFinalRotation);

				Quaternion FinalLandingRotation = Quaternion.identity;
				// Keeps facing along Vector3.forward while the up axis matches the landing surface
				// normal.
				FinalLandingRotation.SetLookRotation(Vector3.forward, mLandingAnchorData.TargetNormal);
				mOwner.SetPlayerRotation(Quaternion.Lerp(mInitQuatForFinalLanding, FinalLandingRotation, LerpFactor));
				return true;
			}
		}
		return false;
	}

	private void RotateUp()
	{
		Quaternion DestinationRotation = Quaternion.identity;
		DestinationRotation.SetLookRotation(Vector3.forward, Vector3.up);
		// A frame-rate scaled blend, e.g. 5 * 0.02 = 0.1 of the remaining turn per frame.
		mOwner.SetPlayerRotation(Quaternion.Lerp(mOwner.GetPlayerRotation(), DestinationRotation, Mathf.Clamp01(myRotateUpLerpStrength * Time.deltaTime)));
	}
	#endregion Private Methods

	#region Private Methods
	private void FindCollisionOnPredictionPath()
	{
		int PathLength = Mathf.RoundToInt(myPredictionDuration/myPredictionTimeStep);
		// New samples are appended after the existing ones, so the path keeps growing from its
		// current end.
		int FinalSampleCountIndex = mPredictionPath.Count + PathLength;

		// Count before this call; the first new sample restarts the ray segment from the previous
		// end of the path.
		int NumberOfNewSamplesCreated = mPredictionPath.Count;
		float DistanceTravelledAtStartOfCurrentPortion = 0;
		Vector3 StartPoint = mOwner.GetPlayerPosition();

		if(ProjectConfig.IsDebugActive)
		{
			//Draw old preditions
			if (mPredictionPath.Count > 0)
			{
				for (int C = 0; C < mPredictionPath.Count; C++)
				{
					// Debug only: marks old samples roughly every half ground offset of path
					// distance with small gray crosses.
					if (mPredictionPath[C].DistanceFromOrigin - DistanceTravelledAtStartOfCurrentPortion >= mOwner.myGroundOffset / 2 || C == FinalSampleCountIndex - 1)
					{
						Vector3 Direction = (mPredictionPath[C].CheckPosition - StartPoint).normalized;
						Vector3 OrtoDirection = Vector3.Cross(Direction, Vector3.forward);
						Vector3 Position = StartPoint;

						Debug.DrawLine(Position, Position + Direction*.2f, Color.gray);
						Debug.DrawLine(Position, Position - Direction*.2f, Color.gray);
						Debug.DrawLine(Position, Position + OrtoDirection*.2f, Color.gray);
						Debug.DrawLine(Position, Position - OrtoDirection*.2f, Color.gray);

						StartPoint = mPredictionPath[C].CheckPosition;
						DistanceTravelledAtStartOfCurrentPortion = mPredictionPath[C].DistanceFromOrigin;
					}
				}
			}
			// Resets the segment start that the debug drawing moved, before the real search
			// begins.
			StartPoint = mOwner.GetPlayerPosition();
			DistanceTravelledAtStartOfCurrentPortion = 0;
		}

		for (int i = mPredictionPath.Count; i < FinalSampleCountIndex; ++i)
		{
			PredictionSample Sample = new PredictionSample();
			mPredictionPath.Add(Sample);
			Vector3 NewVelocity = Vector3.down;
			if (i == 0)
			{
				StartPoint = mOwner.GetPlayerPosition();
				// The first sample starts from the player; its velocity gets one gravity step,
				// while its position uses the velocity from before that step.
				NewVelocity = mOwner.ClampVelocity(myCurrentVelocity + mOwner.myGravity * Vector3.up * myPredictionTimeStep, out Sample.Speed);
				Sample.Velocity = NewVelocity;
				Sample.CheckPosition = mOwner.GetPlayerPosition() + myCurrentVelocity * myPredictionTimeStep;
				Sample.SampleLength = Vector3.Distance(mOwner.GetPlayerPosition(), Sample.CheckPosition);
				Sample.DistanceFromOrigin = Sample.SampleLength;
				Sample.SampleDuration = myPredictionTimeStep;
				Sample.DurationFromOrigin = Sample.SampleDuration;
			}
			else
			{
				PredictionSample PrevSample = mPredictionPath[i-1];
				if (i == NumberOfNewSamplesCreated)// Restart draw begin
				{
					StartPoint = PrevSample.CheckPosition;
				}
				// Reduced gravity applies while mData.LessGravityDuration is positive; because it
				// is reduced here per predicted step, later extensions only see what remains.
				if (mData.LessGravityDuration > 0.0f)
				{
					NewVelocity = mOwner.ClampVelocity(PrevSample.Velocity + mOwner.myGravity * myJumpLessGravityFactor * Vector3.up * myPredictionTimeStep, out Sample.Speed);
					mData.LessGravityDuration -= myPredictionTimeStep;
				}
				else
				{
					NewVelocity = mOwner.ClampVelocity(PrevSample.Velocity + mOwner.myGravity * Vector3.up * myPredictionTimeStep, out Sample.Speed);
				}
				Sample.Velocity = NewVelocity;
				// Position advances with the previous sample's velocity, so the velocity change
				// shows up one step later.
				Sample.CheckPosition = PrevSample.CheckPosition + PrevSample.Velocity * myPredictionTimeStep;
				Sample.SampleLength = Vector3.Distance(PrevSample.CheckPosition, Sample.CheckPosition);
				Sample.DistanceFromOrigin = PrevSample.DistanceFromOrigin + Sample.SampleLength;
				Sample.SampleDuration = myPredictionTimeStep;
				Sample.DurationFromOrigin = PrevSample.DurationFromOrigin + Sample.SampleDuration;
			}

			// A ray check runs once the path has covered CheckDistance since the last check, or on
			// the last new sample.
			if (Sample.DistanceFromOrigin - DistanceTravelledAtStartOfCurrentPortion >= CheckDistance || i == FinalSampleCountIndex - 1)
			{
				Vector3 RayVector = Sample.CheckPosition - StartPoint;
				float MaxLength = RayVector.magnitude;
				Vector3 Direction = RayVector.normalized;
				RaycastHit Hit;
				bool IsSurfaceHit = false;
				// First checks from the segment start towards the sample, then from the sample
				// onwards in the same direction; each ray is 0.1 longer than the segment.
				if (ClearZone(StartPoint, Direction, MaxLength + 0.1f, mOwner.myGroundOffset, out Hit))
				{
					IsSurfaceHit = true;
				}
				else if (ClearZone(Sample.CheckPosition, Direction, MaxLength + 0.1f, mOwner.myGroundOffset, out Hit))
				{
					IsSurfaceHit = true;
				}

				if (IsSurfaceHit)
				{
					mIsLandingPositionFound = true;

					mLandingAnchorData.SetValidInfos(Hit.transform, Hit.normal, Hit.point);
					if(ProjectConfig.IsDebugActive)
					{
						Debug.DrawLine(mLandingAnchorData.GetAnchorPosition(false) + mLandingAnchorData.TargetNormal * mOwner.myGroundOffset, Hit.point + Hit.normal * mOwner.myGroundOffset, Color.green);
					}

					// Offset that would move the newest sample onto the hit point, lifted off the
					// surface by the ground offset along its normal.
					Vector3 MoveVector = mLandingAnchorData.GetAnchorPosition(false) + mLandingAnchorData.TargetNormal * mOwner.myGroundOffset - mPredictionPath[mPredictionPath.Count - 1].CheckPosition;

					//smooth everything
					int ScorceLenthForSmooting = mPredictionPath.Count - 1;

					for (int j = 0; j < mPredictionPath.Count; ++j)
					{
						PredictionSample StableSample = mPredictionPath[j];
						Vector3 VectorForDebug = StableSample.CheckPosition;

						// Each sample moves by the fraction j / (Count - 1) of that offset: the
						// first stays put, the last lands on the target, e.g. with 5 samples j = 2
						// moves half.
						StableSample.CheckPosition = StableSample.CheckPosition + MoveVector * Mathf.Clamp01((float)j / Mathf.Max(ScorceLenthForSmooting, 1));

						if(ProjectConfig.IsDebugActive)
						{
							Debug.DrawLine(VectorForDebug, StableSample.CheckPosition, Color.white);
						}
					}

					// Shifted positions make the stored lengths and velocities stale; they are
					// rebuilt from the new positions.
					UpdatePathAfterRedirection();

					if (mPredictionPath.Count > 0)
					{
						mDebugHitTimeTimer = mPredictionPath[mPredictionPath.Count - 1].DurationFromOrigin;
					}
					// No more samples are generated past the landing point, so the path ends
					// there.
					break;
				}
				else// Restart searching
				{
					// No hit: the next ray segment starts at this sample.
					StartPoint = Sample.CheckPosition;
					DistanceTravelledAtStartOfCurrentPortion = Sample.DistanceFromOrigin;
				}
			}
		}
	}

	private void UpdatePathAfterRedirection()
	{
		PredictionSample PreviousSample = null;
		// Rebuilds lengths, cumulative distances, speeds and velocities from positions, using the
		// player position as the start of the first sample.
		for (int i = 0; i < mPredictionPath.Count; ++i)
		{
			PredictionSample Sample = mPredictionPath[i];
			if (i == 0)
			{
				Sample.SampleLength = Vector3.Distance(mOwner.GetPlayerPosition(), Sample.CheckPosition);
				Sample.DistanceFromOrigin = Sample.SampleLength;
				// Samples with no remaining duration keep their previous speed and velocity to
				// avoid dividing by zero.
				if (Sample.SampleDuration > 0)
				{
					Sample.Speed = Sample.SampleLength / Sample.SampleDuration;
					Sample.Velocity = (Sample.CheckPosition - mOwner.GetPlayerPosition()).normalized * Sample.Speed;
				}
			}
			else
			{
				Sample.SampleLength = Vector3.Distance(PreviousSample.CheckPosition, Sample.CheckPosition);
				Sample.DistanceFromOrigin = PreviousSample.DistanceFromOrigin + Sample.SampleLength;
				if (Sample.SampleDuration > 0)
				{
					Sample.Speed = Sample.SampleLength / Sample.SampleDuration;
					Sample.Velocity = (Sample.CheckPosition - PreviousSample.CheckPosition).normalized * Sample.Speed;
				}
			}
			PreviousSample = Sample;
		}

		float Dot = Vector3.Dot((mPredictionPath[mPredictionPath.Count - 1].CheckPosition - mOwner.GetPlayerPosition()).normalized, Vector3.left);
		// A path within float.Epsilon of vertical leaves the previous lateral side unchanged.
		if (Dot > float.Epsilon)
		{
			mIsOverallLateralDirectionLeft = true;
		}
		else if (Dot < -float.Epsilon)
		{
			mIsOverallLateralDirectionLeft = false;
		}
	}

	private void FollowPath()
	{
		if (mPredictionPath.Count > 0)
		{
			// Frame time is spent on whole samples first; the leftover moves the player part of
			// the way to the next sample.
			float TimeToUse = Time.deltaTime;
			Vector3 CurrentCheckPosition = mOwner.GetPlayerPosition();
			List<PredictionSample> RemovedSamples = new List<PredictionSample>();
			foreach (PredictionSample InnerSample in mPredictionPath)
			{
				// Only samples strictly shorter than the remaining time are consumed, taking their
				// velocity as the current one; e.g. 0.05 s with 0.02 s samples consumes two and
				// leaves 0.01 s.
				if (InnerSample.SampleDuration < TimeToUse)
				{
					CurrentCheckPosition = InnerSample.CheckPosition;
					myCurrentVelocity = InnerSample.Velocity;
					TimeToUse -= InnerSample.SampleDuration;
					RemovedSamples.Add(InnerSample);
				}
				else
					break;
			}
			foreach(PredictionSample RemovedSample in RemovedSamples)
			{
				mPredictionPath.Remove(RemovedSample);
			}

			// Falling animation starts once vertical velocity drops below the threshold and no
			// fall animation is already playing.
			if(myCurrentVelocity.y < mySpeedToTriggerFallingAnimation)
			{
				PlayerAnimationController controller = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation);
				bool DontTriggerFallingAnimation = false;
				if (mData.TransitionFrom == BehaviorList.Pendulum || mData.TransitionFrom == BehaviorList.ToPendulum)
				{
					if (controller.AnimationContainer.IsPlaying("PendulumLeftExit") || controller.AnimationContainer.IsPlaying("PendulumRightExit"))
					{
						/*
						 * On déclenche jamais la FALL car sinon celle ci ecrase la PendulumExit jusqu'a la fin ce qui créé un bug visuel.
						 * Cependant on peut l'activer dans < 0.9 si on désire vraiment la voir exécuter
						 * (Cela créé un bug visuel car la pendulumExit est toujours montrée, bref osef a partir de la completition de la PendulumExit
						 * on triggerise la fall avec un blend de 0.15 seconde
						 */
						float ExitValue = Mathf.Max(controller.AnimationContainer["PendulumLeftExit"].normalizedTime, controller.AnimationContainer["PendulumRightExit"].normalizedTime);
						// Blocks the fall animation while either pendulum exit animation is below
						// 0.9 normalized time.
						if (ExitValue < 0.9f)
						{
							DontTriggerFallingAnimation = true;
						}
					}
				}
				
				
				if(!DontTriggerFallingAnimation && !controller.IsPlayingAnimationsType(AnimationType.Fall))
				{
					// A positive rebound sequence value plays the rebound variant of the fall
					// animation.
					if(mOwner.myReboundSequenceValue <= 0)
					{
						controller.PlayAnimation(AnimationType.Fall, myCurrentVelocity.normalized, 0.15f);
					}
					else
					{
						controller.PlayReboundSequenceAnimation(AnimationType.Fall, myCurrentVelocity.normalized, 0.15f);
					}
				}
			}

			if(ProjectConfig.IsDebugActive)
			{
				if(mLandingAnchorData.IsInitialized)
				{
					Debug.DrawLine(mLandingAnchorData.GetAnchorPosition(false), mLandingAnchorData.GetAnchorPosition(false) + Vector3.right * 0.1f, Color.yellow);
					Debug.DrawLine(mLandingAnchorData.GetAnchorPosition(false), mLandingAnchorData.GetAnchorPosition(false) + Vector3.left * 0.1f, Color.yellow);
					Debug.DrawLine(mLandingAnchorData.GetAnchorPosition(false), mLandingAnchorData.GetAnchorPosition(false) + Vector3.up * 0.1f, Color.yellow);
					Debug.DrawLine(mLandingAnchorData.GetAnchorPosition(false), mLandingAnchorData.GetAnchorPosition(false) + Vector3.down * 0.1f, Color.yellow);
					Debug.DrawLine(mLandingAnchorData.GetAnchorPosition(false), mLandingAnchorData.GetAnchorPosition(false) + mLandingAnchorData.TargetNormal * mOwner.myGroundOffset, Color.red);
				}
				for(int DebugIterator = 1; DebugIterator < mPredictionPath.Count; DebugIterator++)
				{
					Debug.DrawLine(mPredictionPath[DebugIterator-1].CheckPosition, mPredictionPath[DebugIterator].CheckPosition, Color.gray);
				}
			}

			if (mPredictionPath.Count > 0)
			{
				PredictionSample CurrentSample = mPredictionPath[0];
				// Continuing the example, 0.01 s of a 0.02 s sample moves the player halfway from
				// the last consumed position towards sample 0.
				Vector3 FinalPosition = Vector3.Lerp(CurrentCheckPosition, CurrentSample.CheckPosition, Mathf.Clamp01(TimeToUse / CurrentSample.SampleDuration));
				mOwner.SetPlayerPosition(FinalPosition);

				// Shortens sample 0 by the time spent on it and rebases durations and distances on
				// the player's new position, which IsLandNear and UpdateBehavior rely on.
				CurrentSample.SampleDuration -= TimeToUse;
				CurrentSample.DurationFromOrigin = CurrentSample.SampleDuration;
				CurrentSample.SampleLength = Vector3.Distance(mOwner.GetPlayerPosition(), mPredictionPath[0].CheckPosition);
				CurrentSample.DistanceFromOrigin = CurrentSample.SampleLength;

				for (int i = 1; i < mPredictionPath.Count; ++i)
				{
					PredictionSample Sample = mPredictionPath[i];
					PredictionSample PreviousSample = mPredictionPath[i - 1];

					// Cumulative values are rebuilt from sample 0 so they stay measured from the
					// player.
					Sample.DurationFromOrigin = PreviousSample.DurationFromOrigin + Sample.SampleDuration;
					Sample.DistanceFromOrigin = PreviousSample.DistanceFromOrigin + Sample.SampleLength;
				}
			}
			else
			{
				if(ProjectConfig.IsDebugActive)
				{
					Debug.Log(" mDebugHitTimeTimer " + mDebugHitTimeTimer);
				}
				// Every sample has been used up, so the player has reached the end of the path and
				// lands on the stored anchor.
				Vector3 ExitDirection = myCurrentVelocity.normalized;

				if (mLandingAnchorData.GetSurfaceType() == PlatformSurfaceType.PorousSurface || mLandingAnchorData.GetSurfaceType() == PlatformSurfaceType.IcySurface)
				{
					// On a nearly flat porous or icy surface hit almost straight downwards, the
					// exit direction is turned to the side given by
					// mIsOverallLateralDirectionLeft.
					if (Vector3.Dot(mLandingAnchorData.TargetNormal, Vector3.up) > 0.95f && Vector3.Dot(ExitDirection, Vector3.down) > 0.99f)
					{
						if(mIsOverallLateralDirectionLeft)
						{
							ExitDirection = BlueberryUtils.RotateVector2d(Vector3.down, -1.0f);
						}
						else
						{
							ExitDirection = BlueberryUtils.RotateVector2d(Vector3.down, 1.0f);
						}
					}
				}
				LandOnSurface(mLandingAnchorData, ExitDirection, myCurrentVelocity.magnitude);
			}
		}
		else
		{
			Debug.Log("************* FUCK FUCK FUCK! ***********************");
			// An empty path is rebuilt from the player's current position and velocity.
			FindCollisionOnPredictionPath();
		}
	}

	/*
	 * Check for collision on platform
	 */
	public void OnCollisionEnter(Collision collision)
	{
		// Collision fallback that lands on a platform touched directly, skipped when the behavior
		// is disabled or the level outro has started.
		if (enabled && !mOwner.IsLevelOutroStarted) 
		{
			foreach (ContactPoint Contact in collision.contacts)
			{
				// Get Owner
				PlatformBaseElement OwnerPlatform = collision.transform.GetComponent<PlatformBaseElement>();
				if (OwnerPlatform != null)
				{
					float SpeedBuf;
					// Syncs the base direction and speed with the current velocity before they are
					// handed to LandOnSurface.
					GetSpeedAndDirection(out mCurrentDirection, out SpeedBuf);
					CurrentSpeed = SpeedBuf;
					if(ProjectConfig.IsDebugActive)
					{
						Debug.Log("OnCollisionEnter IN AIR");
						// Pauses the editor at the contact when debug is active.
						Debug.Break();
					}

					// The normal is approximated from the contact point towards the player,
					// flattened into the XY plane.
					Vector3 SurfaceNormal = mOwner.GetPlayerPosition() - Contact.point;
					SurfaceNormal.z = 0.0f;
					SurfaceNormal.Normalize();

					float Dot = Vector3.Dot(SurfaceNormal, mCurrentDirection);
					// Lands only when the motion is not mostly along that normal, e.g. moving
					// straight into the surface gives -1 and lands.
					if (Vector3.Dot(SurfaceNormal, mCurrentDirection) < 0.5f)
					{
						AnchorData ContactAnchor = new AnchorData();
						ContactAnchor.SetValidInfos(collision.transform, SurfaceNormal, Contact.point);
						// A contact whose anchor lies inside the platform is rejected and the next
						// contact is tried.
						if (!OwnerPlatform.IsInside(ContactAnchor.GetAnchorPosition(false)))
						{
							mLandingAnchorData = ContactAnchor;
							LandOnSurface(mLandingAnchorData, mCurrentDirection, CurrentSpeed);
							// Only the first accepted contact is used.
							break;
						}
						else if (ProjectConfig.IsDebugActive)
						{
							Debug.Log("Save by the safety belt!");
						}
					}
				}
			}
		}
	}
	#endregion Private Methods

	// ---------------------------------------------------------------
	//Own class
	#region Nested Class
	[System.Serializable]
	private class PredictionSample
	{
		#region PublicMembers
		/// <summary>
		/// Set from ClampVelocity when the sample is built, or as length / duration after the path
		/// is bent.
		/// </summary>
		public float Speed;
		/// <summary>
		/// Path length from the player to this sample, rebuilt by FollowPath as the player moves.
		/// </summary>
		public float DistanceFromOrigin;
		/// <summary>
		/// Time step for this sample; FollowPath shortens it for the sample currently being
		/// approached.
		/// </summary>
		public float SampleDuration;
		public float SampleLength;
		/// <summary>
		/// Time from the player to this sample; for the last sample it is the predicted time to
		/// landing.
		/// </summary>
		public float DurationFromOrigin;
		public Vector3 Velocity = Vector3.zero;
		public Vector3 CheckPosition = Vector3.zero;
		#endregion Members
	}
	#endregion Nested Class
}
