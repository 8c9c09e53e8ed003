/*
 * Moves the player along an arc around a tongue anchor from entry until the swing can be handed to
 * the Pendulum behavior. SetTransitionData must run before EnterState, because EnterState and
 * every later call read mToPendulumData. EnterState picks the swing side, entry angle, exit vector
 * and animations. UpdateBehavior then runs one of two modes each frame. While swinging, it
 * advances the remaining angle, caps the rope against the launching platform, adds gravity and
 * push speed, and blends animations; when the angle reaches zero it switches to Pendulum with the
 * same data object. After a wall ray or collision sets mIsGroundDetected, it slides the player to
 * the hit point and calls LandOnSurface; a tap release or a deactivated anchor switches to InAir
 * instead.
 */
using System;
using UnityEngine;

/// <summary>
/// Per-entry state sits in the hidden serialized fields and is reset in EnterState; the public my*
/// fields are tuning values for the wall rays, the launch-platform rays and the entry speed.
/// </summary>
public class TransitionToPendulum : TransitionBase
{
    #region Serialized Fields

    /// <summary>
    /// Acceleration added to InternalSpeed each swing frame, recomputed by UpdatePushingValue from
    /// mPushingWantedValue and the timer.
    /// </summary>
    [SerializeField][HideInInspector] private float mPushingCurrentValue = 0.0f;
    /// <summary>
    /// Counts down from myPendulumPushingDuration after a push; UpdatePushingValue pins it to -1
    /// once it goes negative, which means no push is active.
    /// </summary>
    [SerializeField][HideInInspector] private float mPushingTimerValue = 0.0f;
    /// <summary>
    /// Peak push acceleration chosen in GiveSomePushing from the player's angle below the anchor.
    /// </summary>
    [SerializeField][HideInInspector] private float mPushingWantedValue = 0.0f;

    /// <summary>
    /// Degrees of arc from the entry vector to the exit vector; negated when the swing goes left,
    /// so its sign matches the signed remaining angle in UpdateBehavior.
    /// </summary>
    [SerializeField][HideInInspector] private float mCurrentEntryAngle = 0.0f;
    /// <summary>
    /// Entry vector rotated by mCurrentEntryAngle; the arc is finished when the player-to-anchor
    /// vector lines up with it.
    /// </summary>
    [SerializeField][HideInInspector] private Vector3 mExitVec = Vector3.zero;
    /// <summary>
    /// Unit vector from the player to the anchor at the moment of entry; every swing position is
    /// rebuilt from it.
    /// </summary>
    [SerializeField][HideInInspector] private Vector3 mEntryVec = Vector3.zero;

    /// <summary>
    /// Upper bound on the rope length set by launch-platform hits; it only ever shrinks through
    /// Mathf.Min, and the 9999 start value leaves the rope unbounded until a hit.
    /// </summary>
    [SerializeField][HideInInspector] private float mGroundMaximalLength = 0.0f;
    /// <summary>
    /// Once true, swing updates, pushes and rope cuts stop and UpdateBehavior moves the player
    /// toward mLandingAnchorData instead.
    /// </summary>
    [SerializeField][HideInInspector] private bool mIsGroundDetected = false;
    /// <summary>
    /// Landing target written by ValidEnoughSpaceToDoPendulum or OnCollisionEnter, in the same step
    /// that sets mIsGroundDetected.
    /// </summary>
    [SerializeField][HideInInspector] private AnchorData mLandingAnchorData = null;
    [SerializeField][HideInInspector] private TransitionToPendulumData mToPendulumData = null;
    /// <summary>
    /// Set from the x comparison with the anchor in EnterState and on every swing frame.
    /// </summary>
    [SerializeField][HideInInspector] private bool mIsPlayerLeftToAnchor = false;
    /// <summary>
    /// False only while coming from Grounded and the launch-platform rays still hit; once true,
    /// those rays are no longer cast.
    /// </summary>
    [SerializeField][HideInInspector] private bool mIsLaunchingPlatformExited = false;

    /// <summary>
    /// Player rotation captured when landing is detected; it is the start of the rotation lerp
    /// toward the surface normal.
    /// </summary>
    [SerializeField][HideInInspector] Quaternion mInitRot = Quaternion.identity;
    [SerializeField][HideInInspector] private float mInternalSpeed = 0.0f;

    /// <summary>
    /// The slow and fast clips for the chosen side, cached in EnterState so the per-frame weight
    /// and speed writes skip name lookups.
    /// </summary>
    [SerializeField][HideInInspector] private AnimationState mPendulumSlowAnimation = null;
    [SerializeField][HideInInspector] private AnimationState mPendulumFastAnimation = null;
    /// <summary>
    /// True when the fast clip holds at least half the weight; GiveSomePushing uses it to pick the
    /// fast or normal boost clip.
    /// </summary>
    [SerializeField][HideInInspector] private bool mIsPlayingFastAnim = false;
    /// <summary>
    /// Time since PendulumSwitch started, used to fade its weight in over 0.25 seconds.
    /// </summary>
    [SerializeField][HideInInspector] private float mSwitchingBlendTimer = 0.0f;

    /// <summary>
    /// Time since entry, used to fade the slow and fast clip weights in over the first 0.25
    /// seconds.
    /// </summary>
    [HideInInspector][SerializeField] private float mEnterBlendTimer = 0.0f;

    #endregion


    #region Serialized Fields Bindings

    /// <summary>
    /// Offsets along the player-to-anchor direction for the start points of the three wall rays;
    /// positive values move the start toward the anchor.
    /// </summary>
    public float myGroundCheckTopRayOffset = 0.5f;
    public float myGroundCheckMiddleRayOffset = -0.5f;
    public float myGroundCheckBottomRayOffset = -1f;
    /// <summary>
    /// Length of each wall ray cast along the current motion direction.
    /// </summary>
    public float myWallDistanceCheck = 2f;
    /// <summary>
    /// Launch-platform check depth: this minimum, plus myGroundToPendulumHeightDiff scaled by the
    /// pendulum animation weight.
    /// </summary>
    public float myGroundToPendulumMinHeightDiff = 0.2f;
    public float myGroundToPendulumHeightDiff = 0.1f;
    /// <summary>
    /// Backward shift of the launch-platform rays against the swing tangent, also scaled by the
    /// animation weight.
    /// </summary>
    public float myGroundToPendulumFrontDiff = 0.65f;
    /// <summary>
    /// Speed used instead of the incoming speed when the transition data carries zero or a negative
    /// speed.
    /// </summary>
    public float myMinimalPendulumEntrySpeed = 7.0f;
    /// <summary>
    /// Arc in degrees between entry and exit; a value of 90 means the player is handed to Pendulum
    /// a quarter turn after attaching.
    /// </summary>
    public float myEntryToPendulumAngle = 90.0f;
    /// <summary>
    /// Offsets along the launching surface tangent for the two side rays, one behind and one ahead
    /// of the back ray.
    /// </summary>
    public float myGroundToPendulumBackOffset = -0.25f;
    public float myGroundToPendulumFrontOffset = 0.25f;
    #endregion
        

    #region Constructor
    
    // Constructor
    public TransitionToPendulum() : base() { }
    #endregion

    #region TransitionBehavior Inherited Functions

    /// <summary>
    /// The as-cast gives null for any data object that is not a TransitionToPendulumData.
    /// </summary>
    public override void SetTransitionData(TransitionData Data)
    {
        mToPendulumData = Data as TransitionToPendulumData;
    }

    /// <summary>
    /// Reports the current motion direction and speed; the speed is the value the InternalSpeed
    /// setter mirrors.
    /// </summary>
    public override void GetSpeedAndDirection(out Vector3 Direction, out float Speed)
    {
        Direction = mCurrentDirection;
        Speed = CurrentSpeed;
    }

    /// <summary>
    /// Every write through this setter also writes CurrentSpeed, so the two match unless
    /// CurrentSpeed is set directly, as OnCollisionEnter does.
    /// </summary>
    private float InternalSpeed
    {
        get
        {
            return mInternalSpeed;
        }
        set
        {
            this.mInternalSpeed = value;
            CurrentSpeed = mInternalSpeed;
        }
    }

    public override void EnterState()
    {
        // Every per-entry field is reset here, because the same component instance is reused each
        // time the player attaches.
        base.EnterState();
        mEnterBlendTimer = 0f;

        mPushingCurrentValue = 0.0f;
        mPushingTimerValue = 0.0f;
        mPushingWantedValue = 0.0f;

        mToPendulumData.IsPushingDoneInThisCycle = false;
        mIsPlayingFastAnim = false;

        mPendulumSlowAnimation = null;
        mPendulumFastAnimation = null;

        mOwner.myReboundSequenceValue = 0;

        // Defaults to true so the launch-platform rays are skipped; it is cleared further down
        // only when the transition comes from Grounded.
        mIsLaunchingPlatformExited = true;

        mIsGroundDetected = false;

        mInitRot = Quaternion.identity;

        // Points from the player to the anchor; it is normalized after the 9999 cap is set.
        mEntryVec = mToPendulumData.AnchorData.GetAnchorPosition() - mOwner.GetPlayerPosition();
        mGroundMaximalLength = 9999f;
        mEntryVec.Normalize();
        var entrySpeed = mToPendulumData.Speed;


        this.mCurrentEntryAngle = myEntryToPendulumAngle;
        this.mCurrentDirection = mEntryVec;
        // With a positive incoming speed, the side is chosen from the incoming direction. Two
        // points are built at the anchor, offset by the entry vector rotated by plus and minus the
        // entry angle. Whichever point the velocity direction aims at more closely decides the
        // side: if the +angle point wins, the swing goes left and the angle is negated.
        if (entrySpeed > 0f)
        {
            InternalSpeed = entrySpeed;
            var rightVec = mToPendulumData.AnchorData.GetAnchorPosition() + BlueberryUtils.RotateVector2d(mEntryVec, mCurrentEntryAngle);
            var leftVec = mToPendulumData.AnchorData.GetAnchorPosition() + BlueberryUtils.RotateVector2d(mEntryVec, -mCurrentEntryAngle);
            if (ProjectConfig.IsDebugActive)
            {
                Debug.DrawLine(mToPendulumData.AnchorData.GetAnchorPosition(), leftVec, Color.blue);
                Debug.DrawLine(mToPendulumData.AnchorData.GetAnchorPosition(), rightVec, Color.red);

                Debug.DrawLine(mOwner.GetPlayerPosition(), leftVec, Color.blue);
                Debug.DrawLine(mOwner.GetPlayerPosition(), rightVec, Color.red);
                Debug.DrawLine(mOwner.GetPlayerPosition(), mOwner.GetPlayerPosition() + mToPendulumData.Direction, Color.yellow);
            }

            // Dot products of unit vectors, so both values lie in [-1, 1]; equal values fall
            // through to the right-going branch.
            float rightDot = Vector3.Dot((rightVec - mOwner.GetPlayerPosition()).normalized, mToPendulumData.Direction);
            float leftDot = Vector3.Dot((leftVec - mOwner.GetPlayerPosition()).normalized, mToPendulumData.Direction);

            if (rightDot > leftDot)
            {
                mToPendulumData.IsGoingLeft = true;
                mCurrentEntryAngle *= -1f;
            }
            else
            {
                mToPendulumData.IsGoingLeft = false;
            }
        }
        else
        {
            // With no usable incoming speed, the side comes from position. A negative dot with
            // Vector3.left means the player is to the right of the anchor in x, so the swing goes
            // left; a player exactly above or below goes right.
            InternalSpeed = myMinimalPendulumEntrySpeed;

            if (Vector3.Dot((mOwner.GetPlayerPosition() - mToPendulumData.AnchorData.GetAnchorPosition()).normalized, Vector3.left) < 0f)
            {
                mToPendulumData.IsGoingLeft = true;
                mCurrentEntryAngle *= -1f;
            }
            else
            {
                mToPendulumData.IsGoingLeft = false;
            }
        }

        // A player at the same x as the anchor counts as left of it.
        if (mOwner.GetPlayerPosition().x > mToPendulumData.AnchorData.GetAnchorPosition().x)
        {
            mIsPlayerLeftToAnchor = false;
        }
        else
        {
            mIsPlayerLeftToAnchor = true;
        }

        // Only a Grounded start runs the launch-platform rays, because only then is the surface
        // under the player in the way of the early arc.
        if (mToPendulumData.TransitionFrom == BehaviorList.Grounded)
        {
            mIsLaunchingPlatformExited = false;
        }

        // Both clips are started, then set to zero weight below, so UpdateAnimationWeights can
        // fade them in from nothing.
        var playerAnimationController = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation);
        if (mToPendulumData.IsGoingLeft)
        {
            mPendulumFastAnimation = playerAnimationController.AnimationContainer["PendulumLeftFast"];
            mPendulumSlowAnimation = playerAnimationController.AnimationContainer["PendulumLeft"];

            playerAnimationController.AnimationContainer.Play("PendulumLeftFast");
            playerAnimationController.AnimationContainer.Play("PendulumLeft");
        }
        else
        {
            mPendulumFastAnimation = playerAnimationController.AnimationContainer["PendulumRightFast"];
            mPendulumSlowAnimation = playerAnimationController.AnimationContainer["PendulumRight"];

            playerAnimationController.AnimationContainer.Play("PendulumRightFast");
            playerAnimationController.AnimationContainer.Play("PendulumRight");
        }

        mPendulumSlowAnimation.weight = 0f;
        mPendulumFastAnimation.weight = 0f;

        // Computed after any negation above, so the exit vector lies on the side the player swings
        // toward.
        mExitVec = BlueberryUtils.RotateVector2d(mEntryVec, mCurrentEntryAngle);
    }

    /// <summary>
    /// Going on to Pendulum keeps the animations, hook and helper running, because the Pendulum
    /// behavior continues with the same data object. Any other target stops the clips, ends
    /// hooking, hides the push helper, and blends into Momentum when the target is InAir. Both data
    /// references are cleared on every exit.
    /// </summary>
    public override void ExitState(BehaviorList ToState)
    {
        if (ToState != BehaviorList.Pendulum)
        {
			PlayerAnimationController playerAnimationController = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation);

            // Both clips are null-checked before stopping, since they stay null if EnterState did
            // not reach its animation setup.
            if (mPendulumFastAnimation != null)
            {
                playerAnimationController.AnimationContainer.Stop(mPendulumFastAnimation.name);
            }
            if (mPendulumSlowAnimation != null)
            {
                playerAnimationController.AnimationContainer.Stop(mPendulumSlowAnimation.name);
            }

            playerAnimationController.AnimationContainer.Stop("PendulumSwitch");

			// Null-checks the data before reading the anchor's hook.
			if (mToPendulumData != null)
			{
				var hook = mToPendulumData.AnchorData.GetHook();
				if (hook != null)
				{
					hook.HookingEnd();
				}
			}

            PendulumHelper.Instance.ChangePendulumHelperButtonState(PendulumHelperState.Inactive);

            
            if (ToState == BehaviorList.InAir)
            {
                mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).PlayAnimation(AnimationType.Pendulum, AnimationType.Momentum, mCurrentDirection,0.15f,0.15f);
            }
        }

        mLandingAnchorData = null;
        mToPendulumData = null;
        base.ExitState(ToState);
    }
    #endregion

    /// <summary>
    /// Releases at once after the minimal duration; an earlier tap is only recorded in
    /// mReleaseTriggered.
    /// </summary>
    protected override void DoTapAction()
    {
        if (IsMinimalDurationForReleaseReached())
        {
            CutTheRope();
        }
        else
        {
            mReleaseTriggered = true;
        }
    }

    /// <summary>
    /// Ignored while landing or exiting, and while any boost clip for the current side is playing,
    /// so a push cannot restart mid-boost. The best zone gives the full gradient bonus. Elsewhere
    /// the bonus falls linearly with angle: with opportunity 40, best 15 and an angle of 25
    /// degrees, lerp is (40-25)/(40-15) = 0.6. Both results are clamped to [base value, max
    /// velocity].
    /// </summary>
    public void GiveSomePushing(PendulumHelperState CurrentPendulumHelperState)
    {
		if (!mIsGroundDetected && !mIsExiting)
		{
			var playerAnimationController = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation);

			//Test if already playing boost anim
			bool isNoBoostPlaying = true;
			if (mToPendulumData.IsGoingLeft)
			{
				if (playerAnimationController.AnimationContainer.IsPlaying("PendulumLeftFastBoost") || playerAnimationController.AnimationContainer.IsPlaying("PendulumLeftBoost"))
				{
					isNoBoostPlaying = false;
				}
			}
			else
			{
				if (playerAnimationController.AnimationContainer.IsPlaying("PendulumRightFastBoost") || playerAnimationController.AnimationContainer.IsPlaying("PendulumRightBoost"))
				{
					isNoBoostPlaying = false;
				}
			}

			if (isNoBoostPlaying)
			{
				PendulumHelper.Instance.StartPulse();

				// The state comes from the caller rather than from UpdatePushingAvailability, so
				// the bonus matches the zone the button showed.
				if (CurrentPendulumHelperState == PendulumHelperState.BestZone)
				{
					mPushingWantedValue = Mathf.Clamp(
						mOwner.myPendulumPushingBaseValue + mOwner.myPendulumPushingGradientMaxSpeed, 
						mOwner.myPendulumPushingBaseValue,
						mOwner.myPendulumPushingMaxVelocity);
				}
				else
				{
					float angle = Vector3.Angle((mOwner.GetPlayerPosition() - mToPendulumData.AnchorData.GetAnchorPosition()).normalized, Vector3.down);
					// Outside the best zone, the bonus falls from full at the best angle to none at
					// the opportunity angle.
					float lerp = Mathf.Clamp01((mOwner.myPendulumPushingOpportunityAngle - angle) / (mOwner.myPendulumPushingOpportunityAngle - mOwner.myPendulumPushingBestAngle));
					mPushingWantedValue = Mathf.Clamp(
						mOwner.myPendulumPushingBaseValue + lerp * mOwner.myPendulumPushingGradientMaxSpeed, 
						mOwner.myPendulumPushingBaseValue,
						mOwner.myPendulumPushingMaxVelocity);
				}
					

				// Restarting the timer is what starts the push curve in UpdatePushingValue on the
				// next swing frame.
				mPushingTimerValue = mOwner.myPendulumPushingDuration;

				// Marks the push as used; from then on UpdatePushingAvailability shows Inactive
				// unless pushing is always available.
				mToPendulumData.IsPushingDoneInThisCycle = true;

				if (mToPendulumData.IsGoingLeft)
				{
					if (mIsPlayingFastAnim)
					{
						playerAnimationController.PlayAnimation("PendulumLeftFastBoost", 0.1f);
					}
					else
					{
						playerAnimationController.PlayAnimation("PendulumLeftBoost", 0.1f);
					}
				}
				else
				{
					if (mIsPlayingFastAnim)
					{
						playerAnimationController.PlayAnimation("PendulumRightFastBoost", 0.1f);
					}
					else
					{
						playerAnimationController.PlayAnimation("PendulumRightBoost", 0.1f);
					}
				}
			}
		}
    }


    /// <summary>
    /// Does nothing once landing is detected, so a late tap cannot cancel a landing. Otherwise it
    /// releases the tongue, keeps tracking an active bug on the anchor, adds the hook's velocity,
    /// and switches to InAir.
    /// </summary>
    protected override void CutTheRope()
    {
        mReleaseTriggered = false;

        if (!mIsGroundDetected)
        {
            mOwner.mTongueRelease++;

            TongueController tongueController = mOwner.GetController<TongueController>(PlayerControllerList.Tongue);
            tongueController.ReleaseTongue();

            BugElement bugElement = mToPendulumData.AnchorData.GetBugElement();
            if (bugElement != null && bugElement.gameObject.active == true)
            {
                tongueController.AddTrackedBug(bugElement);
            }
            HookPointElement hookElement = mToPendulumData.AnchorData.GetHook();
            var velocity = hookElement != null ? hookElement.GetVelocity() : Vector3.zero;
            // Adds the moving hook's velocity to the swing velocity. For example, direction
            // (1,0,0) at speed 10 plus a hook velocity of (0,2,0) gives (10,2,0), so the new speed
            // is about 10.2.
            if (velocity.sqrMagnitude > 0f)
            {
                var wantedVector = mCurrentDirection * InternalSpeed;
                wantedVector += velocity;
                mCurrentDirection = wantedVector.normalized;
                InternalSpeed = wantedVector.magnitude;
            }
            // CurrentSpeed equals InternalSpeed here, because the setter above has just mirrored
            // it.
            TransitionToInAirData Data = new TransitionToInAirData(mCurrentDirection, CurrentSpeed);
            
            if (hookElement != null)
            {
                hookElement.HookingEnd();
            }

            mOwner.SwitchBehavior(BehaviorList.InAir, Data);
        }
    }

    /// <summary>
    /// Runs one of two modes per frame: the swing toward the exit vector, or sliding onto a
    /// detected surface. During the level outro it does only the base update.
    /// </summary>
    public override void UpdateBehavior()
    {
        base.UpdateBehavior();

        if (mOwner.IsLevelOutroStarted)
        {
            return;
        }

		if (!mIsExiting)
		{
            if (!mIsGroundDetected)
			{
				if (mToPendulumData.AnchorData.IsAnchorActive())
				{
					var playerAnimationController = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation);

					// The rope length is measured from the actual distance each frame, so the
					// angle step follows any rope change applied the frame before.
					Vector3 ToAnchor = mToPendulumData.AnchorData.GetAnchorPosition() - mOwner.GetPlayerPosition();
					float pendulumRopeLength = ToAnchor.magnitude;
					ToAnchor.Normalize();

					// Availability is refreshed before the push value, so the helper button
					// reflects this frame's angle.
					UpdatePushingAvailability();
					UpdatePushingValue();

					InternalSpeed = InternalSpeed + (mPushingCurrentValue * Time.deltaTime);

					float distance = CurrentSpeed * Time.deltaTime;
					// Converts the arc distance into degrees on a circle of the rope's radius. For
					// example, speed 10 and a frame of 0.02 seconds give 0.2 units; with a rope of
					// 2 that is 0.2 * 360 / (4π), about 5.73 degrees.
					float rotatedAngle = distance * 360.0f / (2.0f * Mathf.PI * pendulumRopeLength);

					float fixedAngle = 0f;
					// Vector3.Angle is unsigned from 0 to 180; the sign is flipped for left swings
					// so the remaining angle shares the sign of mCurrentEntryAngle.
					float angleToExit = Vector3.Angle(ToAnchor, mExitVec);
					if (mToPendulumData.IsGoingLeft)
					{
						angleToExit *= -1.0f;
					}
					// Moves the remaining angle toward zero by this frame's arc without passing
					// it. For example, a right swing with 30 degrees left and a 5.73 degree step
					// gives 24.27; a 40 degree step clamps to 0.
					if (angleToExit < 0)
					{
						fixedAngle = Mathf.Clamp(angleToExit + rotatedAngle, mCurrentEntryAngle, 0);
					}
					else
					{
						fixedAngle = Mathf.Clamp(angleToExit - rotatedAngle, 0, mCurrentEntryAngle);
					}
							
					// Zero remaining angle means the arc is done; a speed at or below zero also
					// ends it. Either way the same data object is handed to Pendulum with the
					// speed and direction it needs.
					if (Mathf.Abs(fixedAngle) <= 0 || CurrentSpeed <= 0)
					{
                        if (mOwner.myPendulumUseInternalSpeed)
                        {
                            mToPendulumData.Speed = InternalSpeed;
                        }
                        else
                        {
						    mToPendulumData.Speed = CurrentSpeed;
						}
						mToPendulumData.Direction = mCurrentDirection;
						mOwner.SwitchBehavior(BehaviorList.Pendulum, mToPendulumData);
					}
					else
					{
						// Unit vector from the anchor toward the player after covering (entry
						// angle minus remaining angle). At the start it equals -mEntryVec, and at
						// zero remaining it points opposite the exit vector.
						Vector3 playerPosInEntry = BlueberryUtils.RotateVector2d(-mEntryVec, mCurrentEntryAngle - fixedAngle);

						Vector3 finalRight = Vector3.right;
						Vector3 checkRight = Vector3.right;
						// finalRight is perpendicular to the rope and checkRight to the launching
						// surface normal; the cross direction flips with the side, so the minus
						// sign used below always points against the direction of travel.
						if (mToPendulumData.IsGoingLeft)
						{
							finalRight = Vector3.Cross(ToAnchor, Vector3.forward);
							checkRight = Vector3.Cross(mToPendulumData.GroundedInitNormal, Vector3.forward);
						}
						else
						{
							finalRight = Vector3.Cross(ToAnchor, Vector3.back);
							checkRight = Vector3.Cross(mToPendulumData.GroundedInitNormal, -Vector3.forward);
						}

                        // Checks only while leaving a Grounded launch and until a frame in which
                        // none of the three rays hit.
                        if ((mToPendulumData.TransitionFrom == BehaviorList.Grounded) && mIsLaunchingPlatformExited == false)
						{
							// Takes the larger of the two pendulum clip weights, so the check
							// grows deeper and farther back as the swing pose fades in.
							float animationWeightComp = Mathf.Max(mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).GetAnimationWeight("PendulumLeft"), mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).GetAnimationWeight("PendulumRight"));

							float checkLength = myGroundToPendulumMinHeightDiff + myGroundToPendulumHeightDiff * animationWeightComp;
							float backCheckFrontOffset = myGroundToPendulumFrontDiff * animationWeightComp;

							// Each ray starts 1 unit above the predicted position along the
							// launching normal and points back down it. The back ray sits at the
							// predicted position shifted against travel; the side rays add offsets
							// along the surface tangent.
							Vector3 finalPosInEntryForBackCheck = mToPendulumData.AnchorData.GetAnchorPosition() + (playerPosInEntry * mToPendulumData.CurrentPendulumRopeLength) + (backCheckFrontOffset * -finalRight);
							var backRay = new Ray(finalPosInEntryForBackCheck + mToPendulumData.GroundedInitNormal * 1f, -mToPendulumData.GroundedInitNormal);

							Vector3 finalPosInEntryForLeftCheck = mToPendulumData.AnchorData.GetAnchorPosition() +
								(playerPosInEntry * mToPendulumData.CurrentPendulumRopeLength) + (backCheckFrontOffset * -finalRight) + (checkRight * myGroundToPendulumBackOffset);
							var leftRay = new Ray(finalPosInEntryForLeftCheck + mToPendulumData.GroundedInitNormal * 1f, -mToPendulumData.GroundedInitNormal);

							Vector3 finalPosInEntryForRightCheck = mToPendulumData.AnchorData.GetAnchorPosition() + 
								(playerPosInEntry * mToPendulumData.CurrentPendulumRopeLength) + (backCheckFrontOffset * -finalRight) + (checkRight * myGroundToPendulumFrontOffset);
							var rightRay = new Ray(finalPosInEntryForRightCheck + mToPendulumData.GroundedInitNormal * 1f, -mToPendulumData.GroundedInitNormal);

							if (ProjectConfig.IsDebugActive)
							{
								Debug.DrawLine(mToPendulumData.AnchorData.GetAnchorPosition(), 
									mToPendulumData.AnchorData.GetAnchorPosition() + (playerPosInEntry * mToPendulumData.CurrentPendulumRopeLength), Color.blue);

								Debug.DrawLine(backRay.origin, backRay.origin + backRay.direction * (1f + mOwner.myGroundOffset + checkLength), 
									Color.red);
								Debug.DrawLine(backRay.origin + Vector3.right * 0.2f, backRay.origin + Vector3.left * 0.2f, Color.blue);
								Debug.DrawLine(backRay.origin + Vector3.up * 0.2f, backRay.origin + Vector3.down * 0.2f, Color.blue);

								Debug.DrawLine(leftRay.origin, leftRay.origin + leftRay.direction * (1f + mOwner.myGroundOffset + checkLength), 
									Color.red);
								Debug.DrawLine(leftRay.origin + Vector3.right * 0.2f, leftRay.origin + Vector3.left * 0.2f, Color.blue);
								Debug.DrawLine(leftRay.origin + Vector3.up * 0.2f, leftRay.origin + Vector3.down * 0.2f, Color.blue);

								Debug.DrawLine(rightRay.origin, rightRay.origin + rightRay.direction * (1f + mOwner.myGroundOffset + checkLength), 
									Color.red);
								Debug.DrawLine(rightRay.origin + Vector3.right * 0.2f, rightRay.origin + Vector3.left * 0.2f, Color.blue);
								Debug.DrawLine(rightRay.origin + Vector3.up * 0.2f, rightRay.origin + Vector3.down * 0.2f, Color.blue);
							}

							RaycastHit hit;
							bool isLaunchingPlatformHit = false;
							// On a hit, the cap becomes the rope length minus how far the surface
							// reaches into the ray's range. For example, rope 3, ground offset 0.5
							// and check length 0.25 give a ray of 1.75; a hit at 1.5 intrudes
							// 0.25, so the cap is 2.75.
							if (BlueberryUtils.RaycastAllForPlatform(backRay, out hit, 1f + mOwner.myGroundOffset + checkLength))
							{
								isLaunchingPlatformHit = true;
								mGroundMaximalLength = Mathf.Min(
									mGroundMaximalLength,
									mToPendulumData.CurrentPendulumRopeLength - (1f + mOwner.myGroundOffset + checkLength - hit.distance));
							}

							if (BlueberryUtils.RaycastAllForPlatform(leftRay, out hit, 1f + mOwner.myGroundOffset + checkLength))
							{
								isLaunchingPlatformHit = true;
								Vector3 checkCorner = Vector3.Cross(mToPendulumData.GroundedInitNormal, Vector3.forward);

								mGroundMaximalLength = Mathf.Min(
									mGroundMaximalLength,
									mToPendulumData.CurrentPendulumRopeLength - (1f + mOwner.myGroundOffset + checkLength - hit.distance));
							}

							if (BlueberryUtils.RaycastAllForPlatform(rightRay, out hit, 1f + mOwner.myGroundOffset + checkLength))
							{
								isLaunchingPlatformHit = true;
								Vector3 checkCorner = Vector3.Cross(mToPendulumData.GroundedInitNormal, Vector3.forward);

								mGroundMaximalLength = Mathf.Min(
									mGroundMaximalLength,
									mToPendulumData.CurrentPendulumRopeLength - (1f + mOwner.myGroundOffset + checkLength - hit.distance));
							}

							// The first frame with no hit ends the launch-platform checks for the
							// rest of this transition.
							if (!isLaunchingPlatformHit)
							{
								mIsLaunchingPlatformExited = true;
							}
						}

						// Eases the rope length toward the wanted length with Mathfx.Sinerp at a
						// rate scaled by frame time, and never lets it exceed the ground cap.
						mToPendulumData.CurrentPendulumRopeLength = Mathf.Min(mGroundMaximalLength,
							Mathfx.Sinerp(
							mToPendulumData.CurrentPendulumRopeLength,
							mToPendulumData.WantedPendulumRopeLength,
							mOwner.myPendulumSlerpRopeLength * Time.deltaTime));

						// Update Planned Wanted rope length that will be modified by user and clamp it too
						mToPendulumData.WantedPendulumRopeLength = Mathf.Min(mGroundMaximalLength, mToPendulumData.WantedPendulumRopeLength);

						Vector3 finalPosInEntry = mToPendulumData.AnchorData.GetAnchorPosition() + (playerPosInEntry * mToPendulumData.CurrentPendulumRopeLength);

						// Taken before the player is moved, so it is this frame's displacement
						// direction; the wall rays and any InAir release use it as the motion
						// direction.
						mCurrentDirection = (finalPosInEntry - mOwner.GetPlayerPosition()).normalized;

                        // The wall rays start from the pre-move position. A hit here sets landing
                        // mode, but the player is still placed on the arc this frame.
                        ValidEnoughSpaceToDoPendulum(ToAnchor);

						mOwner.SetPlayerPosition(finalPosInEntry);

						Quaternion finalRotation = Quaternion.identity;
						// Points the player's up axis at the anchor, approached gradually at
						// myPendulumSlerpRotationSpeed.
						finalRotation.SetLookRotation(Vector3.forward, ToAnchor);
						mOwner.SetPlayerRotation(Quaternion.Lerp(mOwner.GetPlayerRotation(), finalRotation, Time.deltaTime * mOwner.myPendulumSlerpRotationSpeed));

						// Adds the tangential part of gravity: the dot product is the cosine
						// between the travel tangent -finalRight and straight down, scaled by
						// -myGravity and frame time.
						InternalSpeed = InternalSpeed + Vector3.Dot(-finalRight, Vector3.down) * -mOwner.myGravity * Time.deltaTime;

						bool isPlayerLeftToAnchor = true;
						if (mOwner.GetPlayerPosition().x > mToPendulumData.AnchorData.GetAnchorPosition().x)
						{
							isPlayerLeftToAnchor = false;
						}


						if (isPlayerLeftToAnchor != mIsPlayerLeftToAnchor)
						{
							mIsPlayerLeftToAnchor = isPlayerLeftToAnchor;
						}

						// Maps speed linearly onto the animation speed range without clamping. For
						// example, min 1, max 2 and half of myMaxSpeed give 1.5; speeds above
						// myMaxSpeed go past the max.
						float value = mOwner.myPendulumMinAnimSpeed + (mOwner.myPendulumMaxAnimSpeed - mOwner.myPendulumMinAnimSpeed) * (CurrentSpeed / mOwner.myMaxSpeed);
						mPendulumSlowAnimation.speed = value;
						mPendulumFastAnimation.speed = value;


						// Runs before the weight update; while the switch clip plays, the slow and
						// fast weights keep their last values.
						UpdateSwitchingAnimation();

						if (!mToPendulumData.IsPlayingSwitchingAnimation)
						{
							UpdateAnimationWeights();
						}

						// Debug rays below the anchor mark the opportunity and best push angles on
						// both sides.
						if (ProjectConfig.IsDebugActive)
						{
							Vector3 BottomLeftPushingValue = BlueberryUtils.RotateVector(-mOwner.myPendulumPushingOpportunityAngle, Vector3.forward, Vector3.down * 5f);
							Vector3 BottomLeftPushingBestValue = BlueberryUtils.RotateVector(-mOwner.myPendulumPushingBestAngle, Vector3.forward, Vector3.down * 5f);
							Vector3 BottomRightPushingValue = BlueberryUtils.RotateVector(mOwner.myPendulumPushingOpportunityAngle, Vector3.forward, Vector3.down * 5f);
							Vector3 BottomRightPushingBestValue = BlueberryUtils.RotateVector(mOwner.myPendulumPushingBestAngle, Vector3.forward, Vector3.down * 5f);

							Debug.DrawLine(mToPendulumData.AnchorData.GetAnchorPosition(), mToPendulumData.AnchorData.GetAnchorPosition() + BottomLeftPushingValue, Color.red);
							Debug.DrawLine(mToPendulumData.AnchorData.GetAnchorPosition(), mToPendulumData.AnchorData.GetAnchorPosition() + BottomLeftPushingBestValue, Color.green);
							Debug.DrawLine(mToPendulumData.AnchorData.GetAnchorPosition(), mToPendulumData.AnchorData.GetAnchorPosition() + BottomRightPushingValue, Color.red);
							Debug.DrawLine(mToPendulumData.AnchorData.GetAnchorPosition(), mToPendulumData.AnchorData.GetAnchorPosition() + BottomRightPushingBestValue, Color.green);
						}
					}
				}
				else
				{
					// If anchor has been deactivated
					var hookElement = mToPendulumData.AnchorData.GetHook();
					if (hookElement != null)
					{
						hookElement.HookingEnd();
					}
					// The hook is ended and the tongue released before switching, matching a
					// manual release.
					TongueController tongueController = mOwner.GetController<TongueController>(PlayerControllerList.Tongue);
					tongueController.ReleaseTongue();
					// The hook velocity is added to the swing velocity so the release carries the
					// anchor's motion.
					var velocity = hookElement != null ? hookElement.GetVelocity() : Vector3.zero;
					if (velocity.sqrMagnitude > 0f)
					{
						var wantedVector = mCurrentDirection * InternalSpeed;
						wantedVector += velocity;
						mCurrentDirection = wantedVector.normalized;
						InternalSpeed = wantedVector.magnitude;
					}

					// The direction and speed at this moment, including any hook velocity, become
					// the InAir start values.
					TransitionToInAirData Data = new TransitionToInAirData(mCurrentDirection, CurrentSpeed);
					mOwner.SwitchBehavior(BehaviorList.InAir, Data);
				}
			}
			else
			{
                // Landing mode: a minimum speed of 2 makes sure the player still reaches the
                // surface after a slow swing.
                InternalSpeed = Mathf.Max(InternalSpeed, 2.0f);
                // The target sits myGroundOffset out from the hit point along its normal, so the
                // player rests just off the surface.
                mCurrentDirection = mLandingAnchorData.GetAnchorPosition() + mLandingAnchorData.TargetNormal * mOwner.myGroundOffset - mOwner.GetPlayerPosition();
                var toTarget = mCurrentDirection.magnitude;

                // Normalize direction
                mCurrentDirection.Normalize();

                // The step is limited to the remaining distance, so the player never overshoots
                // the target.
                float distanceToMove = Mathf.Min(toTarget, CurrentSpeed * Time.deltaTime);
                float distanceCheck = toTarget - distanceToMove;

                if (distanceCheck < 0f)
                {
                    distanceToMove = toTarget;
                }

                // Equals the fraction of this frame's remaining distance covered by this step. For
                // example, 4 units away with a 1 unit step leaves 3, so the lerp factor is 0.25.
                float normalLerp = 1f - (Mathf.Clamp01(distanceCheck/ toTarget));

				// Set new position
                mOwner.SetPlayerPosition(mOwner.GetPlayerPosition() + mCurrentDirection * distanceToMove);

                bool canRotateTowardsNormal = true;
                PlatformBaseElement platform = mLandingAnchorData.GetPlatformElement();
                // Only sticky surfaces turn the player toward their normal; on other surfaces the
                // rotation is left as it is.
                if (platform.mySurfaceType != PlatformSurfaceType.StickySurface) canRotateTowardsNormal = false;
				if (canRotateTowardsNormal)
				{
					Quaternion finalRotation = Quaternion.identity;
					finalRotation.SetLookRotation(Vector3.forward, mLandingAnchorData.TargetNormal);
                    mOwner.SetPlayerRotation(Quaternion.Lerp(mInitRot, finalRotation, normalLerp));
				}

                // Within 0.1 units the hook is ended and LandOnSurface takes over with the current
                // direction and speed.
                if (distanceCheck < 0.1f)
                {
                    HookPointElement hookElement = mToPendulumData.AnchorData.GetHook();
                    
                    if (hookElement != null)
                    {
                        hookElement.HookingEnd();
                    }

                    LandOnSurface(mLandingAnchorData, mCurrentDirection, CurrentSpeed);
                }
			}
		}
    }

    /// <summary>
    /// Below the trigger speed, PendulumSwitch is rewound and started once, fades in over 0.25
    /// seconds, and plays faster as speed nears the trigger; left swings play it backward. For
    /// example, trigger 4 and speed 1 give (4-1)/4 = 0.75, a factor of 0.25 toward the max speed.
    /// Above the trigger, the clip blends out over 0.25 seconds.
    /// </summary>
    private void UpdateSwitchingAnimation()
    {
        if (CurrentSpeed < mOwner.myPendulumSwitchTriggerSpeed)
        {
			var playerAnimationController = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation);
            if (!mToPendulumData.IsPlayingSwitchingAnimation)
            {
                mSwitchingBlendTimer = 0.0f;
                playerAnimationController.AnimationContainer.Rewind("PendulumSwitch");
                playerAnimationController.AnimationContainer.Play("PendulumSwitch");
                mToPendulumData.IsPlayingSwitchingAnimation = true;
            }

            var slerpFactor = 1f - Mathf.Clamp01((mOwner.myPendulumSwitchTriggerSpeed - CurrentSpeed) / mOwner.myPendulumSwitchTriggerSpeed);
            var animationSpeed = mOwner.myPendulumSwitchMinAnimSpeed + slerpFactor * (mOwner.myPendulumSwitchMaxAnimSpeed - mOwner.myPendulumSwitchMinAnimSpeed);

            mSwitchingBlendTimer += Time.deltaTime;
            var weight = Mathf.Clamp01(mSwitchingBlendTimer / 0.25f);

            if (mToPendulumData.IsGoingLeft)
            {
                animationSpeed *= -1f;
            }  

            playerAnimationController.AnimationContainer["PendulumSwitch"].speed = animationSpeed;
            playerAnimationController.AnimationContainer["PendulumSwitch"].weight = weight;
        }
        else if (mToPendulumData.IsPlayingSwitchingAnimation)
        {
            mToPendulumData.IsPlayingSwitchingAnimation = false;
            var playerAnimationController = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation);
            playerAnimationController.AnimationContainer.Blend("PendulumSwitch",0, 0.25f);
        }
    }

    /// <summary>
    /// The entry fade scales both clips from 0 to full over 0.25 seconds. Below the fast threshold
    /// only the slow clip plays. Above it, the fast weight is 1 - (maxThreshold - speed) /
    /// (myMaxSpeed - maxThreshold), clamped to 0..1. For example, maxThreshold 8, myMaxSpeed 12 and
    /// speed 6 give 1 - 2/4 = 0.5, which counts as playing fast; speeds at or above 8 give full
    /// fast weight.
    /// </summary>
    private void UpdateAnimationWeights()
    {
        mEnterBlendTimer += Time.deltaTime;
        var EnterWeight = 1f;
        if (mEnterBlendTimer < 0.25f)
        {
            EnterWeight = Mathf.Clamp01(mEnterBlendTimer / 0.25f);
        }
        var absSpeed = Mathf.Abs(CurrentSpeed);
        if (absSpeed < mOwner.myPendulumMinFastAnimTreshold)
        {
            mIsPlayingFastAnim = false;
            mPendulumSlowAnimation.weight = 1f * EnterWeight;
            mPendulumFastAnimation.weight = 0f;
        }
        else
        {
            float speedClamped = Mathf.Clamp(absSpeed, 0f, mOwner.myPendulumMaxFastAnimTreshold);
            float fastAnimWeight = 1f -
                                    Mathf.Clamp01((mOwner.myPendulumMaxFastAnimTreshold - absSpeed)/(mOwner.myMaxSpeed - mOwner.myPendulumMaxFastAnimTreshold));

            mPendulumSlowAnimation.weight = (1f - fastAnimWeight) * EnterWeight;
            mPendulumFastAnimation.weight = fastAnimWeight * EnterWeight;
            if (fastAnimWeight >= 0.5f)
            {
                mIsPlayingFastAnim = true;
            }
            else
            {
                mIsPlayingFastAnim = false;
            }
        }
    }

    /// <summary>
    /// Sets the push button state from the angle between the anchor-to-player vector and straight
    /// down: BestZone inside the best angle, OpportunityWindow inside the opportunity angle,
    /// otherwise Inactive. After a push, both zones show Inactive unless pushing is always
    /// available.
    /// </summary>
    private void UpdatePushingAvailability()
    {
        if (!mIsGroundDetected && !mIsExiting)
        {
            float angle = Vector3.Angle((mOwner.GetPlayerPosition() - mToPendulumData.AnchorData.GetAnchorPosition()).normalized, Vector3.down);
            if (angle < mOwner.myPendulumPushingBestAngle)
            {
                if (!mToPendulumData.IsPushingDoneInThisCycle || mOwner.myPendulumPushingAlwaysAvailable)
                {
                    PendulumHelper.Instance.ChangePendulumHelperButtonState(PendulumHelperState.BestZone);
                }
                else if(mToPendulumData.IsPushingDoneInThisCycle)
                {
                    PendulumHelper.Instance.ChangePendulumHelperButtonState(PendulumHelperState.Inactive);
                }
            }
            else if (angle < mOwner.myPendulumPushingOpportunityAngle)
            {
                if (!mToPendulumData.IsPushingDoneInThisCycle || mOwner.myPendulumPushingAlwaysAvailable)
                {
                    PendulumHelper.Instance.ChangePendulumHelperButtonState(PendulumHelperState.OpportunityWindow);
                }
                else if(mToPendulumData.IsPushingDoneInThisCycle)
                {
                    PendulumHelper.Instance.ChangePendulumHelperButtonState(PendulumHelperState.Inactive);
                }
            }
            else
            {
                PendulumHelper.Instance.ChangePendulumHelperButtonState(PendulumHelperState.Inactive);
            }
        }
        else
        {
            PendulumHelper.Instance.ChangePendulumHelperButtonState(PendulumHelperState.Inactive);
        }
    }

    /// <summary>
    /// Ramps the push with log10(1 + 9t), where t goes from 0 to 1 as the timer runs down; the
    /// curve rises fastest early. For example, t = 0.5 gives log10(5.5), about 0.74 of the wanted
    /// value. The push drops straight to zero once the timer goes negative.
    /// </summary>
    private void UpdatePushingValue()
    {
        mPushingTimerValue -= Time.deltaTime;
        if (mPushingTimerValue >= 0)
        {
            var timerWanted = Mathf.Clamp01(1f - (mPushingTimerValue / mOwner.myPendulumPushingDuration));

            var lerpvalue = Mathf.Log10(1f + (9f * timerWanted));

            mPushingCurrentValue = lerpvalue * mPushingWantedValue;
        }
        else
        {
            // Holding the timer at -1 keeps it negative, so later frames stay in this branch until
            // GiveSomePushing resets it.
            mPushingTimerValue = -1f;
            mPushingCurrentValue = 0f;
        }
    }

    /// <summary>
    /// Casts three rays along the current motion direction, from points offset toward or away from
    /// the anchor. The middle ray is tested first, then the top, then the bottom. The first hit
    /// becomes the landing target, stores the current rotation as the lerp start, and releases the
    /// tongue.
    /// </summary>
    private void ValidEnoughSpaceToDoPendulum(Vector3 ToAnchorVec)
	{
        Vector3 frontOffset = ToAnchorVec * myGroundCheckTopRayOffset;
        var topRay = new Ray(mOwner.GetPlayerPosition() + frontOffset, mCurrentDirection);

        frontOffset = ToAnchorVec * myGroundCheckMiddleRayOffset;
        var middleRay = new Ray(mOwner.GetPlayerPosition() + frontOffset, mCurrentDirection);

        frontOffset = ToAnchorVec * myGroundCheckBottomRayOffset;
        var bottomRay = new Ray(mOwner.GetPlayerPosition() + frontOffset, mCurrentDirection);

		if (ProjectConfig.IsDebugActive)
		{
			Debug.DrawLine(topRay.origin, topRay.origin + topRay.direction * myWallDistanceCheck);
			Debug.DrawLine(middleRay.origin, middleRay.origin + middleRay.direction * myWallDistanceCheck);
			Debug.DrawLine(bottomRay.origin, bottomRay.origin + bottomRay.direction * myWallDistanceCheck);
		}

		RaycastHit SurfaceRaycastHit;
		if (BlueberryUtils.RaycastAllForPlatform(middleRay, out SurfaceRaycastHit, myWallDistanceCheck))
		{
            mIsGroundDetected = true;
			mLandingAnchorData = new AnchorData();
			mLandingAnchorData.SetValidInfos(SurfaceRaycastHit.transform, SurfaceRaycastHit.normal, SurfaceRaycastHit.point);

			mInitRot = mOwner.GetPlayerRotation();

			mOwner.GetController<TongueController>(PlayerControllerList.Tongue).ReleaseTongue();
		}
		else if (BlueberryUtils.RaycastAllForPlatform(topRay, out SurfaceRaycastHit, myWallDistanceCheck))
		{
			mIsGroundDetected = true;
			mLandingAnchorData = new AnchorData();
			mLandingAnchorData.SetValidInfos(SurfaceRaycastHit.transform, SurfaceRaycastHit.normal, SurfaceRaycastHit.point);

			mInitRot = mOwner.GetPlayerRotation();

			mOwner.GetController<TongueController>(PlayerControllerList.Tongue).ReleaseTongue();
		}
        else if (BlueberryUtils.RaycastAllForPlatform(bottomRay, out SurfaceRaycastHit, myWallDistanceCheck))
        {
            mIsGroundDetected = true;
            mLandingAnchorData = new AnchorData();
            mLandingAnchorData.SetValidInfos(SurfaceRaycastHit.transform, SurfaceRaycastHit.normal, SurfaceRaycastHit.point);

            mInitRot = mOwner.GetPlayerRotation();

            mOwner.GetController<TongueController>(PlayerControllerList.Tongue).ReleaseTongue();
        }
    }

    /// <summary>
    /// Considers collisions only while swinging, while the component is enabled, and outside the
    /// outro. A contact on a platform is used for landing when the player is not moving mostly away
    /// from it, and only when the contact point is not inside that platform. The first accepted
    /// contact ends the loop.
    /// </summary>
    public void OnCollisionEnter(Collision collision)
    {
        if (enabled && !mOwner.IsLevelOutroStarted)
        {
		    if (!mIsGroundDetected)
		    {
				foreach (ContactPoint c in collision.contacts)
				{
					// Looked up on the collision's transform, so every contact of one collision
					// gets the same platform component.
					PlatformBaseElement platformElement = collision.transform.GetComponent<PlatformBaseElement>();

					if (platformElement != null)
					{
						Vector3 normal = c.normal;
						float speed;
						GetSpeedAndDirection(out mCurrentDirection, out speed);
						CurrentSpeed = speed;

						if (ProjectConfig.IsDebugActive)
						{
							Debug.Log("OnCollisionEnter IN PENDULUM");
							// Debug.Break pauses the editor on each pendulum collision when debug
							// is active.
							Debug.Break();
						}

						Vector3 pointToPlayer = mOwner.GetPlayerPosition() - c.point;
						// Flattened to the XY plane before normalizing, so depth differences do
						// not affect the dot test.
						pointToPlayer.z = 0;
						pointToPlayer.Normalize();
						var playerdot = Vector3.Dot(pointToPlayer, mCurrentDirection);

                        // A dot below 0.5 means the motion is more than 60 degrees off the
                        // direction away from the contact, so the player is heading into or along
                        // the surface.
                        if (Vector3.Dot(pointToPlayer, mCurrentDirection) < 0.5f)
                        {
							AnchorData contactAnchor = new AnchorData();
							// pointToPlayer goes into the normal argument, where the wall check
							// passes the raycast hit normal.
							contactAnchor.SetValidInfos(collision.transform, pointToPlayer, c.point);

                            if (!platformElement.IsInside(contactAnchor.GetAnchorPosition()))
                            {
                                mLandingAnchorData = contactAnchor;

                                mIsGroundDetected = true;

                                mInitRot = mOwner.GetPlayerRotation();

                                mOwner.GetController<TongueController>(PlayerControllerList.Tongue).ReleaseTongue();

                                break;
                            }
                            else
                            {
                                if (ProjectConfig.IsDebugActive)
                                {
                                    Debug.Log("Save by the safety belt!");
                                }
                            }
                        }
					}
				}
			}
        }
    }
}
