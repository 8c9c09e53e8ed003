/*
 * Moves the player along platform surfaces, keeps them snapped to the ground below with raycasts,
 * and reacts to three kinds of event. While mySlideEvent is None, each UpdateBehavior probes in
 * priority order for a wall ahead, the end of the slide onto a next platform, and an edge to fall
 * off. The first anchor found is kept in mEventAnchor. The player then steers toward that anchor
 * and, on reaching it, hands off to Rebound, Grounded or InAir with new transition data that
 * carries direction and speed. DoNormalDisplacement applies speed, boost and slope gravity,
 * reverses on a stall, and drops to InAir when nothing is underneath. Platform lookups are cached
 * by instance ID, so they rerun only when the platform changes.
 */
using UnityEngine;

public class BHVSlide : BHVBase
{
	public float mySlideSpeedBoostDuration			= 0.25f;
	public float mySlideInitMinSpeed				= 5.0f;
	public float mySlideInitSpeedBoost				= 0.0f;
	public float mySlideExitToInAirOffset			= 0.5f;
	public float myRaycastingOffset					= 0.2f; // More than side collider, to avoid any jump
	public float mySlideExitNoGravityDuration		= 0.25f;
	public float myLerpSpeed						= 4.0f;
	public float mySlideGroundOffset				= 1.5f;
	public float mySlideWallOffset					= 1.1f;

	/// <summary>
	/// Counts down from mySlideSpeedBoostDuration; UpdateSpeedBoostValue pins it at -1 once it runs
	/// out.
	/// </summary>
	private float mTimer;
	private float mSpeedBoostValue;
	private	AnchorData mEventAnchor;

	private bool	mIsGoingTowardHisLeft				= false;
	/// <summary>
	/// Instance IDs of the last probed platforms; -1 means none, so the first hit after EnterState
	/// always refreshes the caches.
	/// </summary>
	private int		mLastNextPlatformIDVerified			= -1;
	private int		mLastUnderPlatformIDVerified		= -1;

	/// <summary>
	/// Inward surface direction, the negated normal; GetGroundNormal and the body rotation both
	/// derive from it.
	/// </summary>
	private Vector3 mDownDirection						= Vector3.down;
	private Vector3 mPlatformUnderGobberPosition		= Vector3.zero;
	private Vector3 mNextPlatformUnderGobberPosition	= Vector3.zero;
	/// <summary>
	/// Length of the FaceAnchorDirection vector for the platform below; CheckEndOfSlide uses it to
	/// lift its probe clear of that platform.
	/// </summary>
	private	float	mPlatformUnderGobberCenterOffset	= 0.0f;
	private TransitionToGroundData mDataToGround		= null;
	private PlatformBaseElement mPlatformUnderGobber	= null;
	private PlatformBaseElement	mNextPlatformUnderGobber= null;

	public enum SlideEvent
	{
		None,
		WallDetected,
		EndOfSlideDetected,
		SlideEdgeDetected,
	};
	/// <summary>
	/// Once set, it stays until a transition, except that DoNormalDisplacement resets it to None
	/// when the slide reverses.
	/// </summary>
	public	SlideEvent		mySlideEvent				= SlideEvent.None;

	/// <summary>
	/// Must be called before EnterState, which reads this data without a null check.
	/// </summary>
	public override void SetTransitionData (TransitionData Data)
	{
		mDataToGround = Data as TransitionToGroundData;
	}
	
	public override void GetSpeedAndDirection (out Vector3 Direction, out float Speed)
	{
		Direction = mCurrentDirection;
		Speed = CurrentSpeed;
	}
	
	public override void ExitState (BehaviorList ToState)
	{
		base.ExitState(ToState);
		mDataToGround = null;
		mEventAnchor = null;
		
		// Stops the snow particles and fades the looping sound over 0.2 s; -1 lets the next
		// EnterState start a fresh loop.
		mOwner.mySnowFlakeEmitter.emit = false;
		SoundManager.Instance.StopSoundWithCallback(mSlideSound, 0.2f,null);
		mSlideSound = -1;
	}
	
	/// <summary>
	/// Handle of the looping slide sound, or -1 when none is playing.
	/// </summary>
	int mSlideSound = -1;
	public override void EnterState ()
	{
		base.EnterState();

		// Boost restarts on every entry, and all platform caches and the event are cleared so the
		// first probes see a fresh state.
		mTimer = mySlideSpeedBoostDuration;
		mSpeedBoostValue = 0.0f;
		mEventAnchor = new AnchorData();

		mLastNextPlatformIDVerified = -1;
		mLastUnderPlatformIDVerified = -1;

		mPlatformUnderGobberPosition = Vector3.zero;
		mNextPlatformUnderGobberPosition = Vector3.zero;
		mPlatformUnderGobber = null;
		mNextPlatformUnderGobber = null;

		mySlideEvent = SlideEvent.None;

		mOwner.mySnowFlakeEmitter.emit = true;

		// Old Direction should reflect the one we are coming from
		float oldToNewDot = 0.0f;

		// With no anchor supplied, it looks up to 2 units below the player along local down for a
		// platform to slide on.
		if(mDataToGround.AnchorData == null)
		{
			mDataToGround.AnchorData = new AnchorData();
			Ray ray = new Ray(mOwner.GetPlayerPosition(),-mTransform.up);
			RaycastHit hit;
			if(BlueberryUtils.RaycastAllForPlatform(ray, out hit, 2.0f))
			{
				mDataToGround.AnchorData.SetValidInfos(hit.transform, hit.normal, hit.point);
			}
		}

		Vector3 oldDownDir = mDataToGround.Direction;
		mDownDirection = Vector3.Cross(oldDownDir, Vector3.forward);
		if(mDataToGround.AnchorData != null)
		{
			// The slope tangent is the normal crossed with forward: for a normal pointing up that
			// is +x. An incoming direction of (1,-1,0) has a dot of 1, which is not negative, so
			// the player slides right.
			oldDownDir = Vector3.Cross(mDataToGround.AnchorData.TargetNormal, Vector3.forward);
			mDownDirection = -mDataToGround.AnchorData.TargetNormal;
		}
		oldDownDir.Normalize ();
		oldToNewDot = Vector3.Dot (mDataToGround.Direction, oldDownDir);

		// Going slide right
		if(oldToNewDot >= 0.0f)
		{
			mCurrentDirection = oldDownDir;
			CurrentSpeed = mDataToGround.Speed;
			mIsGoingTowardHisLeft = false;
			mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).PlayAnimation("LandingSlideRight", "SlideRight", 0.15f, 0.15f);
		}
		// Going slide left
		else
		{
			mCurrentDirection = -oldDownDir;
			CurrentSpeed = mDataToGround.Speed;
			mIsGoingTowardHisLeft = true;
			mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).PlayAnimation("LandingSlideLeft", "SlideLeft", 0.15f, 0.15f);
		}

		// The slide never starts slower than the minimum: arriving at 2 gives 5 with defaults.
		CurrentSpeed = Mathf.Max(mySlideInitMinSpeed, CurrentSpeed);

		// Place player exactly on platform under him
		Vector3 underHeight = mOwner.GetPlayerPosition();
		// Zero displacement just snaps onto the surface below, and the position stays put if
		// nothing is hit. This relies on mySlideEvent already being reset to None above, since the
		// edge case skips the snap.
		GetUnderPlayerHeightAndPlatform(Vector3.zero, out underHeight);
		mOwner.SetPlayerPosition (underHeight);

		// Zero makes the next Rebound choose a random sequence start.
		mOwner.myReboundSequenceValue = 0;
		
		if(mSlideSound == -1)
		{
			mSlideSound = SoundManager.Instance.PlaySound2D("Slide", true);
		}
	}

	public Vector3 GetGroundNormal()
	{
		return -mDownDirection;
	}

	/// <summary>
	/// Re-aims along the surface within 5 units below; crossing with back instead of forward
	/// mirrors the tangent for a leftward slide. The direction is unchanged when nothing is hit.
	/// </summary>
	void UpdatePlayerDirection()
	{
		Ray ray = new Ray(mOwner.GetPlayerPosition(),mDownDirection);
		RaycastHit hit;
		if(BlueberryUtils.RaycastAllForPlatform(ray, out hit, 5.0f))
		{
			if (mIsGoingTowardHisLeft)
			{
				mCurrentDirection = Vector3.Cross(hit.normal, Vector3.back);
				mCurrentDirection.Normalize();
			}
			else
			{
				mCurrentDirection = Vector3.Cross(hit.normal, Vector3.forward);
				mCurrentDirection.Normalize();
			}
		}
	}

	bool GetUnderPlayerHeightAndPlatform(Vector3 Displacement, out Vector3 NewPosOnSlide)
	{
		// During an edge event the displaced position is returned as is and counts as supported,
		// so the player can travel past the platform.
		NewPosOnSlide = mOwner.GetPlayerPosition() + Displacement;

		// We are dealing with an internal corner or something, keep current position
		if(mySlideEvent == SlideEvent.SlideEdgeDetected)
			return true;

		Ray ray = new Ray(NewPosOnSlide, -mTransform.up);

		if(ProjectConfig.IsDebugActive)
			Debug.DrawLine(NewPosOnSlide, NewPosOnSlide + ray.direction * 5.0f, Color.green);
		RaycastHit hit;
		if(BlueberryUtils.RaycastAllForPlatform(ray, out hit, 5.0f))
		{
			int tempTransformID = hit.transform.GetInstanceID();
			if(mLastUnderPlatformIDVerified != tempTransformID)
			{
				// Down direction and platform data refresh only when the hit object changes, so a
				// single platform costs one component lookup.
				mDownDirection = -hit.normal;
				mLastUnderPlatformIDVerified = tempTransformID;
				mPlatformUnderGobberPosition = hit.transform.position;
				mPlatformUnderGobber = hit.transform.GetComponent<PlatformBaseElement>();

				Vector3 face;
				mPlatformUnderGobberCenterOffset = mPlatformUnderGobber.FaceAnchorDirection(hit.normal, out face).magnitude;
			}
			
			// Wall-decorated platforms use the smaller wall offset; defaults put the player 1.1 or
			// 1.5 units above the hit point along local up.
			if(mPlatformUnderGobber.myDecoration == PlatformDecoration.Wall)
			{
				NewPosOnSlide = hit.point + mTransform.up * mySlideWallOffset;
			}
			else
			{
				NewPosOnSlide = hit.point + mTransform.up * mySlideGroundOffset;
			}
			return true;
		}
		// False means no platform within 5 units below; DoNormalDisplacement turns that into a
		// switch to InAir.
		return false;
	}
	
	void UpdateSpeedBoostValue()
	{
		// Update slide boost value
		mTimer -= Time.deltaTime;

		if(mTimer >= 0.0f)
		{
			float progression = Mathf.Clamp01 (1.0f - mTimer / mySlideSpeedBoostDuration);
			// 1 - log10(1 + 9p) falls from 1 at p=0 to 0 at p=1; at p=0.5 it is about 0.26, so
			// most of the boost comes early.
			float progressionCurve = Mathf.Clamp01 (1.0f - Mathf.Log10(1 + 9*progression));
			
			mSpeedBoostValue = progressionCurve * mySlideInitSpeedBoost;
		}
		else
		{
			mTimer = -1.0f;
			mSpeedBoostValue = 0.0f;
		}
	}
	
	public bool UpdateUnhooking()
	{
		// We are sliding on top of a platform
		if(Vector3.Dot (mDownDirection, Vector3.up) > 0.9f)
		{
			PlayExitAnimation();
			TransitionToInAirData tmpData = new TransitionToInAirData(mCurrentDirection, CurrentSpeed);
			tmpData.LessGravityDuration = mySlideExitNoGravityDuration;
			mOwner.SwitchBehavior (BehaviorList.InAir, tmpData);
			return true;
		}

		// A triangle under the player followed by a cube whose centre lies within 1.5 units also
		// launches into the air with reduced gravity.
		if (mPlatformUnderGobber is TriangleElement && mNextPlatformUnderGobber is CubeElement)
		{
			Vector3 centerToCenter = mNextPlatformUnderGobberPosition - mPlatformUnderGobberPosition;
			if(centerToCenter.magnitude <= 1.5f)
			{
				PlayExitAnimation();
				TransitionToInAirData tmpData = new TransitionToInAirData(mCurrentDirection, CurrentSpeed);
				tmpData.LessGravityDuration = mySlideExitNoGravityDuration;
				mOwner.SwitchBehavior (BehaviorList.InAir, tmpData);
				return true;
			}
		}
		return false;
	}
	
	public override void UpdateBehavior ()
	{
		base.UpdateBehavior();
		
		if(!mIsExiting)
		{
			// Probing only happens with no event active; an event found here is handled in the
			// same frame.
			if(mySlideEvent == SlideEvent.None)
			{
				CheckForEvents();
			}
			
			switch(mySlideEvent)
			{
				case SlideEvent.None:
				{
					DoNormalDisplacement(mCurrentDirection);
					UpdateUnhooking();
				}
				break;
				case SlideEvent.WallDetected:
				{
					// Target point sits one ground offset out from the wall contact; dis measures
					// only the part of the gap along the wall normal.
					Vector3 pointOffset = mEventAnchor.GetAnchorPosition() + mEventAnchor.TargetNormal * mySlideGroundOffset;
					Vector3 playerToPoint = pointOffset - mOwner.GetPlayerPosition();
					
					Vector3 projectedAlongNormal = Vector3.Project(playerToPoint, mEventAnchor.TargetNormal);
					float dis = projectedAlongNormal.magnitude;
					
					playerToPoint.Normalize();
					
					if(ProjectConfig.IsDebugActive)
						Debug.DrawLine(mOwner.GetPlayerPosition(), pointOffset, Color.cyan);
					
					// We want to check first if we haven't moved passed the wall
					if(dis > 0.05f && Vector3.Dot (playerToPoint, mEventAnchor.TargetNormal) < 0.0f)
					{
						DoNormalDisplacement(playerToPoint);
					}
					else
					{
						// The Vector2 cast zeroes z, keeping the player on the play plane.
						mOwner.SetPlayerPosition ((Vector2)pointOffset);
						
						PlatformSurfaceType surfaceType = mEventAnchor.GetSurfaceType();
						TransitionToGroundData tmpData = new TransitionToGroundData(mCurrentDirection, CurrentSpeed);

						if(surfaceType != PlatformSurfaceType.StickySurface)
						{
							// Hard, porous and icy surfaces scale speed by the owner's rebound
							// ratio; other non-sticky surfaces rebound at full speed, while sticky
							// ones switch to Grounded instead.
							if(	surfaceType == PlatformSurfaceType.HardSurface ||
								surfaceType == PlatformSurfaceType.PorousSurface ||
								surfaceType == PlatformSurfaceType.IcySurface)
								tmpData.Speed *= mOwner.myHardSurfaceReboundRatio;

							// Keep the player above the platform he is sliding as long as he doesn't reach the wall
							if(mPlatformUnderGobber is CubeElement && mEventAnchor.GetPlatformElement() is CubeElement)
							{
								// Lifts the player along the ground normal by the gap between the
								// slide offset and the owner's normal ground offset.
								mOwner.SetPlayerPosition ((Vector2)(mOwner.GetPlayerPosition() - mDownDirection * (mySlideGroundOffset - mOwner.myGroundOffset)));
							}
							// A clone gives the next behavior its own anchor, since this one is
							// mutated by SetInvalidInfos and replaced on re-entry.
							tmpData.AnchorData = mEventAnchor.Clone();
							mOwner.SwitchBehavior (BehaviorList.Rebound, tmpData);
						}
						else
						{
					 		tmpData.AnchorData = mEventAnchor.Clone();
							mOwner.SwitchBehavior (BehaviorList.Grounded, tmpData);
						}
					}
				}
				break;
				case SlideEvent.EndOfSlideDetected:
				{
					Vector3 pointOffset = mEventAnchor.GetAnchorPosition() + mEventAnchor.TargetNormal * mySlideGroundOffset;
					Vector3 playerToPoint = pointOffset - mOwner.GetPlayerPosition();
					
					if(ProjectConfig.IsDebugActive)
						Debug.DrawLine(mOwner.GetPlayerPosition(), pointOffset, Color.cyan);
					
					playerToPoint.Normalize();
					
					// We are nowhere near the edge, periode. Restart rebounding
					if(Vector3.Dot (playerToPoint, mCurrentDirection) > 0.0f)
					{
						mCurrentDirection = playerToPoint;
						DoNormalDisplacement(mCurrentDirection);
					}
					else if(Vector3.Dot (mEventAnchor.TargetNormal, Vector3.up) > 0.95f)
					{
						if(mEventAnchor.GetSurfaceType() == PlatformSurfaceType.SpongySurface)
						{
							TransitionToGroundData tmpData = new TransitionToGroundData(mCurrentDirection, CurrentSpeed);
							tmpData.AnchorData = mEventAnchor.Clone();
							mOwner.SwitchBehavior (BehaviorList.Rebound, tmpData);
						}
						else
						{
							TransitionToGroundData tmpData = new TransitionToGroundData(mCurrentDirection, CurrentSpeed);
							tmpData.AnchorData = mEventAnchor.Clone();
							mOwner.SwitchBehavior (BehaviorList.Grounded, tmpData);
						}
					}
					else
					{
						if(	mEventAnchor.GetSurfaceType() != PlatformSurfaceType.StickySurface)
						{
							TransitionToGroundData tmpData = new TransitionToGroundData(mCurrentDirection, CurrentSpeed);
							tmpData.AnchorData = mEventAnchor.Clone();
							
							// On sloped landings every non-sticky surface except spongy loses
							// speed by the rebound ratio.
							if(mEventAnchor.GetSurfaceType() != PlatformSurfaceType.SpongySurface)
								tmpData.Speed *= mOwner.myHardSurfaceReboundRatio;
							
							mOwner.SwitchBehavior (BehaviorList.Rebound, tmpData);
						}
						else
						{
							TransitionToGroundData tmpData = new TransitionToGroundData(mCurrentDirection, CurrentSpeed);
							tmpData.AnchorData = mEventAnchor.Clone();
							mOwner.SwitchBehavior (BehaviorList.Grounded, tmpData);
						}
					}
				}
				break;
				case SlideEvent.SlideEdgeDetected:
				{
					Vector3 outsideDownDir;
					
					if (mIsGoingTowardHisLeft)
					{
						// Perpendicular to the edge face normal in the plane, with the side chosen
						// by travel direction; the target lies beyond the edge by the exit offset
						// along the normal and 0.75 plus the ground offset along this
						// perpendicular.
						outsideDownDir = Vector3.Cross(mEventAnchor.TargetNormal, Vector3.forward);
						outsideDownDir.Normalize ();
					}
					else
					{
						outsideDownDir = Vector3.Cross(mEventAnchor.TargetNormal, Vector3.back);
						outsideDownDir.Normalize();
					}
					
					Vector3 pointOffset = mEventAnchor.GetAnchorPosition() + mEventAnchor.TargetNormal * mySlideExitToInAirOffset + outsideDownDir * (0.75f + mySlideGroundOffset);
					Vector3 playerToPoint = pointOffset - mOwner.GetPlayerPosition();
					
					float dis = playerToPoint.magnitude;
					
					if(ProjectConfig.IsDebugActive)
						Debug.DrawLine(mOwner.GetPlayerPosition(), pointOffset, Color.cyan);
					
					playerToPoint.Normalize();
					
					// The player keeps moving while the target lies ahead, then leaves to InAir
					// with reduced gravity.
					if(dis > 0.0f && Vector3.Dot (playerToPoint, mCurrentDirection) > 0.0f)
					{
						DoNormalDisplacement(playerToPoint);
					}
					else
					{
						PlayExitAnimation();
						TransitionToInAirData tmpData = new TransitionToInAirData(mCurrentDirection, CurrentSpeed);
						tmpData.LessGravityDuration = mySlideExitNoGravityDuration;
						mOwner.SwitchBehavior (BehaviorList.InAir, tmpData);
					}
				}
				break;
			}

			Quaternion newRotationNeeded = Quaternion.identity;
			// Target orientation keeps facing forward with its up along the ground normal; the
			// lerp factor, about 0.067 per frame at 60 fps with defaults, eases toward it and is
			// capped at 1 on long frames.
			newRotationNeeded.SetLookRotation(Vector3.forward, -mDownDirection);;
			mOwner.SetPlayerRotation( Quaternion.Lerp (mOwner.GetPlayerRotation(), newRotationNeeded, Mathf.Clamp01(Time.deltaTime * myLerpSpeed) ));
		}
	}

	void PlayExitAnimation()
	{
		if (mIsGoingTowardHisLeft)
		{
			mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).PlayAnimation("SlideLeftExit", "MomentumLeft", 0.15f, 0.15f);
		}
		else
		{
			mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).PlayAnimation("SlideRightExit", "MomentumRight", 0.15f, 0.15f);
		}
	}

	void DoNormalDisplacement(Vector3 Direction)
	{
		// Boost is added per frame and clamped to 0 to max. Slope gravity then adds myGravity
		// scaled by how far Direction points upward.
		float velocity = Mathf.Clamp (CurrentSpeed + mSpeedBoostValue * Time.deltaTime, 0, mOwner.myMaxSpeed);
		velocity += mOwner.myGravity * Vector3.Dot (Direction, Vector3.up) * Time.deltaTime;
		
		// We are sliding on a slope upper to 90 degrees, it means we return back and go up
		if(velocity <= 0.0f)
		{
			mySlideEvent = SlideEvent.None;
			
			mIsGoingTowardHisLeft = !mIsGoingTowardHisLeft;
			mCurrentDirection = -mCurrentDirection;
			if (mIsGoingTowardHisLeft)
			{
				mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).PlayAnimation("SlideLeft", 0.15f);
			}
			else
			{
				mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).PlayAnimation("SlideRight", 0.15f);
			}
			
			mEventAnchor.SetInvalidInfos(mOwner.GetPlayerPosition());
			velocity = Mathf.Abs(velocity);
		}
		
		CurrentSpeed = Mathf.Min (velocity, mOwner.myMaxSpeed);

		Vector3 displacement = Direction * CurrentSpeed * Time.deltaTime;
		Vector3 newPositionOnSlide = mOwner.GetPlayerPosition() + displacement;

		Vector3 dirPlayerToOut = (newPositionOnSlide - mOwner.GetPlayerPosition()).normalized;
		// Casts along the step for exactly the step length; any platform hit cancels this frame's
		// move, so position, direction and boost stay unchanged.
		Ray checkCornerRay = new Ray(mOwner.GetPlayerPosition(), dirPlayerToOut);

		RaycastHit hit;
		if(BlueberryUtils.RaycastAllForPlatform(checkCornerRay, out hit, CurrentSpeed * Time.deltaTime))
		{
			if(ProjectConfig.IsDebugActive)
				Debug.Log("COLLISION FOUND ON PATH!");
		}
		else if(GetUnderPlayerHeightAndPlatform(displacement, out newPositionOnSlide))
		{
			UpdatePlayerDirection();
			UpdateSpeedBoostValue();

			mOwner.SetPlayerPosition(newPositionOnSlide);
		}
		else
		{
			PlayExitAnimation();
			TransitionToInAirData tmpData = new TransitionToInAirData(mCurrentDirection, CurrentSpeed);
			tmpData.LessGravityDuration = mySlideExitNoGravityDuration;
			mOwner.SwitchBehavior (BehaviorList.InAir, tmpData);
		}
	}
	
	void CheckForEvents()
	{
		// We want to try to rebound before slide
		CheckWallCollisions();
		if (mEventAnchor.IsValidTarget)
		{
			mySlideEvent = SlideEvent.WallDetected;
			return;
		}

		bool isGround = false;
		CheckEndOfSlide(out isGround);
		if (mEventAnchor.IsValidTarget)
		{
			mySlideEvent = SlideEvent.EndOfSlideDetected;
			return;
		}

		if (!isGround)
		{
			CheckSlideEdge();
			if (mEventAnchor.IsValidTarget)
			{
				mySlideEvent = SlideEvent.SlideEdgeDetected;
				return;
			}
		}
	}
	
	bool CheckWallCollisions()
	{
		// Casts from 0.2 below the player along the travel direction, 3.2 units with defaults.
		// Only Groundable platforms hit while climbing steeply, or almost head-on (within about 41
		// degrees), become the anchor.
		Ray wallCheck = new Ray(mOwner.GetPlayerPosition() - mTransform.up * 0.2f, mCurrentDirection);
		
		if(ProjectConfig.IsDebugActive)
			Debug.DrawLine(wallCheck.origin, wallCheck.origin + wallCheck.direction * (3.0f + myRaycastingOffset), Color.red);
		
		RaycastHit hit;
		if(BlueberryUtils.RaycastAllForPlatform(wallCheck, out hit, 3.0f + myRaycastingOffset))
		{
			if(hit.transform.tag == "Groundable")
			{
				PlatformBaseElement element = hit.transform.GetComponent<PlatformBaseElement>();

				if (element != null)
				{
					if(Vector3.Dot (mCurrentDirection, Vector3.up) > 0.75f ||
						Vector3.Dot (mCurrentDirection, hit.normal) < -0.75f)
					{
						mEventAnchor.SetValidInfos(hit.transform, hit.normal, hit.point);
					}
				}
			}
			// True for any hit; CheckForEvents ignores the result and checks the anchor's validity
			// instead.
			return true;
		}
		return false;
	}

	void CheckEndOfSlide(out bool IsAGroundDetected)
	{
		IsAGroundDetected = false;

		Vector3 groundedOutDir = Vector3.zero;

		// We are sliding to the left
		if (mIsGoingTowardHisLeft)
		{
			// Travel tangent, built like the one in UpdatePlayerDirection but from the cached down
			// direction.
			groundedOutDir = Vector3.Cross(-mDownDirection, Vector3.back);
		}
		// We are sliding to the right
		else
		{
			groundedOutDir = Vector3.Cross(-mDownDirection, Vector3.forward);
		}
		groundedOutDir.Normalize ();

		// Starts above the current platform's centre, raised along the normal and shifted 1.5
		// units ahead, then casts back down twice that height: with defaults and a 0.5 centre
		// offset, raised 1.45 and cast 2.9.
		Ray groundRay = new Ray(mPlatformUnderGobberPosition - mDownDirection * (0.75f + myRaycastingOffset + mPlatformUnderGobberCenterOffset) + (groundedOutDir * 1.5f), mDownDirection);

		RaycastHit hit;
		if(BlueberryUtils.RaycastAllForPlatform(groundRay, out hit, 2.0f * (0.75f + myRaycastingOffset + mPlatformUnderGobberCenterOffset)))
		{
			IsAGroundDetected = true;
			int tempTransformID = hit.transform.GetInstanceID();
			// A platform already checked is skipped, so the event fires once per new platform; icy
			// or wall-decorated next platforms are recorded but set no anchor.
			if(mLastNextPlatformIDVerified != tempTransformID)
			{
				// Once we've found the edge, we should be at the end of the slide, but we want to ignore that event if the
				// next platform is icy (we want to gain some exterior speed).
				mLastNextPlatformIDVerified = tempTransformID;
				mNextPlatformUnderGobber = hit.transform.GetComponent<PlatformBaseElement>();
				mNextPlatformUnderGobberPosition = hit.transform.position;
				if(	mNextPlatformUnderGobber == null ||
					(mNextPlatformUnderGobber.mySurfaceType != PlatformSurfaceType.IcySurface &&
					mNextPlatformUnderGobber.myDecoration != PlatformDecoration.Wall))
				{
					mEventAnchor.SetValidInfos(hit.transform, hit.normal, hit.point);
				}
			}
		}

		if(ProjectConfig.IsDebugActive)
		{
			// Draw circle for under transform
			Debug.DrawLine(mPlatformUnderGobberPosition, mPlatformUnderGobberPosition + Vector3.left * 0.2f, Color.black);
			Debug.DrawLine(mPlatformUnderGobberPosition, mPlatformUnderGobberPosition + Vector3.right * 0.2f, Color.black);
			Debug.DrawLine(mPlatformUnderGobberPosition, mPlatformUnderGobberPosition + Vector3.up * 0.2f, Color.black);
			Debug.DrawLine(mPlatformUnderGobberPosition, mPlatformUnderGobberPosition + Vector3.down * 0.2f, Color.black);

			// Draw circle for next
			Debug.DrawLine(mNextPlatformUnderGobberPosition, mNextPlatformUnderGobberPosition + Vector3.left * 0.2f, Color.red);
			Debug.DrawLine(mNextPlatformUnderGobberPosition, mNextPlatformUnderGobberPosition + Vector3.right * 0.2f, Color.red);
			Debug.DrawLine(mNextPlatformUnderGobberPosition, mNextPlatformUnderGobberPosition + Vector3.up * 0.2f, Color.red);
			Debug.DrawLine(mNextPlatformUnderGobberPosition, mNextPlatformUnderGobberPosition + Vector3.down * 0.2f, Color.red);

			// Draw collision raycast
			Debug.DrawLine(groundRay.origin, groundRay.origin + groundRay.direction * (2.0f * myRaycastingOffset + 2.25f), Color.blue);
		}
	}

	void CheckSlideEdge()
	{
		// Starts 1.5 units ahead of the current platform's centre and casts 3 units back, so it
		// reaches the platform from outside; any hit becomes the edge anchor.
		Ray edgeRay = new Ray(mPlatformUnderGobberPosition + mCurrentDirection * 1.5f, -mCurrentDirection);
		
		if(ProjectConfig.IsDebugActive)
			Debug.DrawLine(edgeRay.origin, edgeRay.origin + edgeRay.direction * 3.0f, Color.red);
		
		RaycastHit hit;
		if(BlueberryUtils.RaycastAllForPlatform(edgeRay, out hit, 3.0f))
		{
			mEventAnchor.SetValidInfos(hit.transform, hit.normal, hit.point);
		}
	}
}
