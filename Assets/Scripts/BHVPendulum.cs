/*
 * Moves the player around a tongue anchor while swinging, and hands control to the in-air
 * behaviour on release or to a landing when a surface lies ahead. Each frame, UpdateBehavior
 * changes a signed radial speed with gravity, player pushes and air resistance, then rotates the
 * player around the anchor at the current rope length. SetTransitionData must run before
 * EnterState, which reads the TransitionToPendulumData it stores; ExitState clears that data
 * again. A surface found by the forward rays in ValidEnoughSpaceToDoPendulum or by
 * OnCollisionEnter sets mIsGroundDetected, and UpdateBehavior then glides the player to that point
 * and calls LandOnSurface. Pushes arrive through GiveSomePushing, with the zone that
 * UpdatePushingAvailability last sent to PendulumHelper, and UpdatePushingValue eases each push in
 * over a fixed duration.
 */
using UnityEngine;

public class BHVPendulum : BHVBase
{
    /// <summary>
    /// When true, each new position comes from rotating the live direction from anchor to player,
    /// so a moving anchor carries the player along. When false, the stored unit offset
    /// mLocalVecToAnchor is rotated instead and the player's actual position is not read for the
    /// new position.
    /// </summary>
    public bool myPendulumUseTheHookDisplacement;

    /// <summary>
    /// Length of the three forward rays in ValidEnoughSpaceToDoPendulum. A platform hit within this
    /// distance ends the swing and starts the landing.
    /// </summary>
    public float myWallDistanceCheck = 2.0f;
    /// <summary>
    /// Per-second amount taken off the magnitude of the radial speed. It is applied against the
    /// sign of the speed.
    /// </summary>
    public float myAirResistance = 0.05f;
    /// <summary>
    /// Offsets along the direction from the player to the anchor for the three wall rays. Positive
    /// values move the ray origin toward the anchor and negative values move it away. The middle
    /// ray is tested first, then the top ray, then the bottom ray.
    /// </summary>
    public float myGroundCheckTopRayOffset = 0.5f;
    public float myGroundCheckMiddleRayOffset = -0.5f;
    public float myGroundCheckBottomRayOffset = -1.0f;
    /// <summary>
    /// Longest reduced-gravity time handed to the in-air state on a tap release. It is scaled by
    /// how horizontal the rope is at that moment.
    /// </summary>
    public float myJumpLessGravityDuration = 0.25f;
    /// <summary>
    /// Seconds between the line-of-sight raycasts from the player to the anchor.
    /// </summary>
    public float myTongueCheckCollisionFrequency = 0.2f;
    /// <summary>
    /// Extra rotation lerp rate reached at full speed. It is scaled by the ratio of the absolute
    /// radial speed to myMaxSpeed.
    /// </summary>
    public float myPendulumLerpModifierWithSpeed = 5.0f;

    [HideInInspector]
    [SerializeField]
    private float mPushingCurrentValue = 0.0f;

    [SerializeField]
    [HideInInspector]
    private float mPushingTimerValue = 0.0f;

    [SerializeField]
    [HideInInspector]
    private float mPushingWantedValue = 0.0f;

    [SerializeField]
    [HideInInspector]
    private bool mIsGoingLeftBefore = false;

    [SerializeField]
    [HideInInspector]
    private bool mIsGroundDetected = false;

    [SerializeField]
    [HideInInspector]
    private AnchorData mLandingAnchorData = null;

    [SerializeField]
    [HideInInspector]
    private Quaternion mInitRot = Quaternion.identity;

    [SerializeField]
    [HideInInspector]
    private TransitionToPendulumData mToPendulumData = null;

    [SerializeField]
    [HideInInspector]
    private float mCurrentRadialSpeed = 0.0f;

    [SerializeField]
    [HideInInspector]
    private bool mIsPlayerLeftToAnchor = false;

    [SerializeField]
    [HideInInspector]
    private Vector3 mLocalVecToAnchor = Vector3.zero;

    [SerializeField]
    [HideInInspector]
    private float mTongueCollisionTimer = 0.0f;

    [SerializeField]
    [HideInInspector]
    private AnimationState mPendulumSlowAnimation = null;

    [HideInInspector]
    [SerializeField]
    private AnimationState mPendulumFastAnimation = null;

    [HideInInspector]
    [SerializeField]
    private float mInternalSpeed = 0.0f;

    [SerializeField]
    [HideInInspector]
    private bool mIsPlayingFastAnim = false;

    [HideInInspector]
    [SerializeField]
    private float mTotalAngle = 0.0f;

    [SerializeField]
    [HideInInspector]
    private float mBlendTimer = 0.0f;

    /// <summary>
    /// Must receive a TransitionToPendulumData before EnterState runs, since EnterState reads the
    /// stored data without a null check. Any other type leaves the field null.
    /// </summary>
    public override void SetTransitionData(TransitionData Data)
    {
        mToPendulumData = Data as TransitionToPendulumData;
    }

    /// <summary>
    /// Reports the unsigned speed and the direction of the last frame's actual displacement.
    /// OnCollisionEnter calls it as well.
    /// </summary>
    public override void GetSpeedAndDirection(out Vector3 Direction, out float Speed)
    {
        Direction = mCurrentDirection;
        Speed = CurrentSpeed;
    }

    /// <summary>
    /// Returns the anchor position while swing data exists. After ExitState clears the data, it
    /// returns the player's own position.
    /// </summary>
    public Vector3 GetPendulumPosition()
    {
        if(mToPendulumData != null)
            return mToPendulumData.AnchorData.GetAnchorPosition(false);

        return mOwner.GetPlayerPosition();
    }

    /// <summary>
    /// Resets all per-swing state from the transition data and derives the starting signed speed
    /// and direction from IsGoingLeft.
    /// </summary>
    public override void EnterState()
    {
        base.EnterState();
        
        mPendulumSlowAnimation = null;
        mPendulumFastAnimation = null;

        mPushingCurrentValue = 0.0f;
        mPushingTimerValue = 0.0f;
        mPushingWantedValue = 0.0f;
        // Seeded from the incoming direction so the first frame does not read as a reversal.
        mIsGoingLeftBefore = mToPendulumData.IsGoingLeft;
        mIsPlayingFastAnim = false;

        mOwner.myReboundSequenceValue = 0;

        mIsGroundDetected = false;
        mLandingAnchorData = null;
        mInitRot = Quaternion.identity;
        // A random starting phase spreads the tongue checks, so the first one comes somewhere
        // within one interval rather than exactly after it.
        mTongueCollisionTimer = myTongueCheckCollisionFrequency * Random.value;
        mLocalVecToAnchor = (mOwner.GetPlayerPosition() - mToPendulumData.AnchorData.GetAnchorPosition(false)).normalized;
        mTotalAngle = 0.0f;

        CurrentSpeed = mToPendulumData.Speed;
        if(!mToPendulumData.IsGoingLeft)
        {
            // With the transform upright, Cross(back, up) is +x and Cross(forward, up) is -x. The
            // direction therefore matches the sign given to mCurrentRadialSpeed.
            mCurrentDirection = Vector3.Cross(Vector3.back, mTransform.up);
            mCurrentDirection.Normalize();

            mCurrentRadialSpeed = mToPendulumData.Speed;
        }
        else
        {
            mCurrentDirection = Vector3.Cross(Vector3.forward, mTransform.up);
            mCurrentDirection.Normalize();

            mCurrentRadialSpeed = -mToPendulumData.Speed;
        }

        // A player exactly level with the anchor on x counts as being left of it.
        if(mOwner.GetPlayerPosition().x > mToPendulumData.AnchorData.GetAnchorPosition(false).x)
        {
            mIsPlayerLeftToAnchor = false;
        }
        else
        {
            mIsPlayerLeftToAnchor = true;
        }
        
        if(mOwner.myPendulumUseInternalSpeed)
        {
            mInternalSpeed = mCurrentRadialSpeed;
        }

        CurrentSpeed = Mathf.Abs(mCurrentRadialSpeed);

        // Only the slow and fast clip references for the current direction are fetched here.
        // UpdateBehavior plays the clips on a direction change and sets their speed and weight
        // each frame.
        PlayerAnimationController animationController = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation);
        if(mToPendulumData.IsGoingLeft)
        {
            mPendulumFastAnimation = animationController.AnimationContainer["PendulumLeftFast"];
            mPendulumSlowAnimation = animationController.AnimationContainer["PendulumLeft"];
        }
        else
        {
            mPendulumFastAnimation = animationController.AnimationContainer["PendulumRightFast"];
            mPendulumSlowAnimation = animationController.AnimationContainer["PendulumRight"];
        }

        if(mToPendulumData.IsPlayingSwitchingAnimation)
        {
            // When a switch clip carries over from the previous state, an infinite timer makes
            // Clamp01(mBlendTimer / 0.25) equal 1. The clip then stays at full weight instead of
            // fading in again.
            mBlendTimer = float.PositiveInfinity;
        }

    }

    public override void ExitState(BehaviorList ToState)
    {
        // Stops every swing clip, ends the hook and hides the push helper before the swing data is
        // dropped.
        base.ExitState(ToState);

        PlayerAnimationController animationController = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation);
        if(mPendulumFastAnimation != null)
            animationController.AnimationContainer.Stop(mPendulumFastAnimation.name);

        if(mPendulumSlowAnimation != null)
            animationController.AnimationContainer.Stop(mPendulumSlowAnimation.name);

        // The switch clip is stopped by name because no state reference to it is kept.
        animationController.AnimationContainer.Stop("PendulumSwitch");

        if(mToPendulumData != null)
        {
            HookPointElement hook = mToPendulumData.AnchorData.GetHook();
            if(hook != null)
            {
                hook.HookingEnd();
            }
        }

        if(ToState == BehaviorList.InAir)
        {
            // Leaving into the air blends the momentum animation in along the last swing
            // direction.
            mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).PlayAnimation(AnimationType.Pendulum, AnimationType.Momentum, mCurrentDirection, 0.15f, 0.15f);
        }

        PendulumHelper.Instance.ChangePendulumHelperButtonState(PendulumHelperState.Inactive);

        mLandingAnchorData = null;
        // Clearing the data makes GetPendulumPosition fall back to the player position.
        mToPendulumData = null;
    }

    protected override void DoTapAction()
    {
        // A tap is ignored once a landing surface has been chosen.
        if(!mIsGroundDetected)
        {
            TapAction();
        }
    }

    /// <summary>
    /// Called from outside with the helper zone currently shown. The push is skipped while a boost
    /// clip for the current direction is playing, so a push cannot restart mid-boost.
    /// </summary>
    public void GiveSomePushing(PendulumHelperState CurrentPendulumHelperState)
    {
        if(!mIsGroundDetected && !mIsExiting)
        {
            PlayerAnimationController animationController = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation);

            bool isNoBoostPlaying = true;
            if(mToPendulumData.IsGoingLeft)
            {
                if(animationController.AnimationContainer.IsPlaying("PendulumLeftFastBoost") || animationController.AnimationContainer.IsPlaying("PendulumLeftBoost"))
                {
                    isNoBoostPlaying = false;
                }
            }
            else
            {
                if(animationController.AnimationContainer.IsPlaying("PendulumRightFastBoost") || animationController.AnimationContainer.IsPlaying("PendulumRightBoost"))
                {
                    isNoBoostPlaying = false;
                }
            }

            if(isNoBoostPlaying)
            {
                PendulumHelper.Instance.StartPulse();

                if(CurrentPendulumHelperState == PendulumHelperState.BestZone)
                {
                    // In always-available mode, best-zone pushes stack on the previous target.
                    // With base 2, gradient 3 and max 10, successive pushes give 5, then 10, then
                    // 10. Otherwise each best-zone push resets the target to 5.
                    if(mOwner.myPendulumPushingAlwaysAvailable)
                    {
                        mPushingWantedValue = Mathf.Clamp(mPushingWantedValue + mOwner.myPendulumPushingBaseValue + mOwner.myPendulumPushingGradientMaxSpeed, 
                                                           mOwner.myPendulumPushingBaseValue, 
                                                           mOwner.myPendulumPushingMaxVelocity);
                    }
                    else
                    {
                        mPushingWantedValue = Mathf.Clamp(mOwner.myPendulumPushingBaseValue + mOwner.myPendulumPushingGradientMaxSpeed, 
                                                           mOwner.myPendulumPushingBaseValue, 
                                                           mOwner.myPendulumPushingMaxVelocity);
                    }
                }
                else
                {
                    float angle = Vector3.Angle((mOwner.GetPlayerPosition() - mToPendulumData.AnchorData.GetAnchorPosition(false)).normalized, Vector3.down);
                    // 1 at the best angle and 0 at the opportunity angle, so outside the best zone
                    // a push gains less the further the swing is from the bottom.
                    float percentageBetween = Mathf.Clamp01((mOwner.myPendulumPushingOpportunityAngle - angle) / (mOwner.myPendulumPushingOpportunityAngle - mOwner.myPendulumPushingBestAngle));

                    // For the opportunity window, with opportunity 60°, best 20° and the player at
                    // 40°, the percentage is (60-40)/(60-20) = 0.5. The non-stacking target is
                    // then base + 0.5 × gradient.
                    if(mOwner.myPendulumPushingAlwaysAvailable)
                    {
                        mPushingWantedValue = Mathf.Clamp(mPushingWantedValue + mOwner.myPendulumPushingBaseValue + (percentageBetween * mOwner.myPendulumPushingGradientMaxSpeed), 
                                                           mOwner.myPendulumPushingBaseValue, 
                                                           mOwner.myPendulumPushingMaxVelocity);
                    }
                    else
                    {
                        mPushingWantedValue = Mathf.Clamp(mOwner.myPendulumPushingBaseValue + (percentageBetween * mOwner.myPendulumPushingGradientMaxSpeed), 
                                                           mOwner.myPendulumPushingBaseValue, 
                                                           mOwner.myPendulumPushingMaxVelocity);
                    }
                }

                // Restarting the timer makes UpdatePushingValue ramp the new push from zero.
                mPushingTimerValue = mOwner.myPendulumPushingDuration;
                // Marks this cycle's push as used. UpdatePushingAvailability then shows Inactive
                // until a reversal or until the player rises above the anchor.
                mToPendulumData.IsPushingDoneInThisCycle = true;
                
                // The boost clip is chosen to match whichever of the slow or fast swing clips
                // dominates the blend.
                if(mToPendulumData.IsGoingLeft)
                {
                    if(mIsPlayingFastAnim)
                        animationController.PlayAnimation("PendulumLeftFastBoost", 0.1f);
                    else
                        animationController.PlayAnimation("PendulumLeftBoost", 0.1f);
                }
                else
                {
                    if(mIsPlayingFastAnim)
                        animationController.PlayAnimation("PendulumRightFastBoost", 0.1f);
                    else
                        animationController.PlayAnimation("PendulumRightBoost", 0.1f);
                }
            }
        }
    }

    /// <summary>
    /// Releases the tongue and leaves for the in-air state with the current swing velocity. The
    /// velocity of a moving hook is added to it, and reduced gravity is granted by rope angle.
    /// </summary>
    private void TapAction()
    {
        if(!mIsGroundDetected && !mIsExiting)
        {
            mOwner.mTongueRelease++;

            TongueController tongueController = mOwner.GetController<TongueController>(PlayerControllerList.Tongue);
            tongueController.ReleaseTongue();

	        // Any bug held by the anchor is handed to the tongue controller to track after
	        // release.
	        BugElement bug = mToPendulumData.AnchorData.GetBugElement();
	        if(bug != null)
	        {
	        	tongueController.AddTrackedBug(bug);
	        }

	        HookPointElement hook = mToPendulumData.AnchorData.GetHook();
	        Vector3 hookVelocity = hook != null ? hook.GetVelocity() : Vector3.zero;
	        // Only a moving hook changes the launch. Its velocity is added vectorially, so both
	        // the direction and the speed can change.
	        if(hookVelocity.sqrMagnitude > 0.0f)
	        {
		    	Vector3 currentVelocity = mCurrentDirection * CurrentSpeed;
	        	currentVelocity += hookVelocity;

				mCurrentDirection = currentVelocity.normalized;
		    	CurrentSpeed = currentVelocity.magnitude;
	        }
	        	
            // Cross(dirToAnchor, forward) has a vertical part equal to -dirToAnchor.x. The
            // difference is therefore 0 with the player straight below or above the anchor and 1
            // with the rope horizontal, which scales the reduced-gravity time from none to the
            // full myJumpLessGravityDuration.
            Vector3 toAnchorCross = Vector3.Cross((mToPendulumData.AnchorData.GetAnchorPosition(false) - mOwner.GetPlayerPosition()).normalized, Vector3.forward);
            float difference = Mathf.Abs(Vector3.Dot(toAnchorCross, Vector3.up));

            TransitionToInAirData transitionInAir = new TransitionToInAirData(mCurrentDirection, CurrentSpeed);
            if(difference > 0.0f)
            {
                transitionInAir.LessGravityDuration = myJumpLessGravityDuration * difference;
            }

            mOwner.SwitchBehavior(BehaviorList.InAir, transitionInAir);
        }
    }

    /// <summary>
    /// Runs a raycast from the player to the anchor every myTongueCheckCollisionFrequency seconds.
    /// A platform hit on any object other than the anchor's target releases the tongue through
    /// TapAction.
    /// </summary>
    private void ValidateTongueCollision()
    {
        mTongueCollisionTimer += Time.deltaTime;
        if(mTongueCollisionTimer >= myTongueCheckCollisionFrequency)
        {
            // Subtracting the interval instead of zeroing it keeps the leftover time, so the
            // checks stay on a steady rhythm.
            mTongueCollisionTimer -= myTongueCheckCollisionFrequency;

            float distanceToAnchor = (mToPendulumData.AnchorData.GetAnchorPosition(false) - mOwner.GetPlayerPosition()).magnitude;
            Vector3 dirToAnchor = (mToPendulumData.AnchorData.GetAnchorPosition(false) - mOwner.GetPlayerPosition()).normalized;
            Ray tongueRay = new Ray(mOwner.GetPlayerPosition(), dirToAnchor);
            if(ProjectConfig.IsDebugActive)
            {
                Debug.DrawLine(tongueRay.origin, tongueRay.origin + (dirToAnchor * distanceToAnchor));
            }
            
            RaycastHit hitInfo;
            if(BlueberryUtils.RaycastAllForPlatform(tongueRay, out hitInfo, distanceToAnchor))
            {
                // Game object instance IDs are compared, so hitting the anchor's own object does
                // not count as a blocked line.
                if(hitInfo.transform.gameObject.GetInstanceID() != mToPendulumData.AnchorData.TransformTarget.gameObject.GetInstanceID())
                {
                    TapAction();
                }
            }
        }
    }

    /// <summary>
    /// Runs one frame of the state: swing physics while no surface is found, otherwise the glide
    /// onto the found surface. Nothing runs once the level outro has started or while the state is
    /// exiting.
    /// </summary>
    public override void UpdateBehavior()
    {
        base.UpdateBehavior();

        if(mOwner.IsLevelOutroStarted)
            return;

        if(!mIsExiting)
        {
            if(!mIsGroundDetected)
            {
                // If the anchor becomes inactive mid-swing, the else branch below drops the player
                // into the air.
                if(mToPendulumData.AnchorData.IsAnchorActive())
                {
                    PlayerAnimationController animationController = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation);

                    // The rope length eases toward its wanted length at a rate clamped to at most
                    // a full catch-up per frame.
                    mToPendulumData.CurrentPendulumRopeLength = Mathf.Lerp(mToPendulumData.CurrentPendulumRopeLength, mToPendulumData.WantedPendulumRopeLength, Mathf.Clamp01(Time.deltaTime * mOwner.myPendulumSlerpRopeLength));

                    Vector3 dirToAnchor = (mToPendulumData.AnchorData.GetAnchorPosition(false) - mOwner.GetPlayerPosition()).normalized;

                    // The tangent is Cross(dirToAnchor, ±forward), picked by side. Its dot with
                    // down works out to |dirToAnchor.x|: 0 with the player straight below the
                    // anchor and 1 with the rope horizontal. That dot scales the gravity term
                    // below.
                    Vector3 perpendicularRadialDirection = Vector3.right;
                    bool isPlayerLeftToAnchor = true;
                    if(mOwner.GetPlayerPosition().x > mToPendulumData.AnchorData.GetAnchorPosition(false).x)
                    {
                        isPlayerLeftToAnchor = false;
                        perpendicularRadialDirection = Vector3.Cross(dirToAnchor, -Vector3.forward);
                    }
                    else
                    {
                        perpendicularRadialDirection = Vector3.Cross(dirToAnchor, Vector3.forward);
                    }

                    // Read from the speed before this frame's changes. It is compared with the
                    // stored IsGoingLeft further down to detect a direction change.
                    bool isGoingLeft = false;
                    if(mCurrentRadialSpeed < 0.0f)
                        isGoingLeft = true;

                    // We switch the player's side relative to his anchor
                    if(isPlayerLeftToAnchor != mIsPlayerLeftToAnchor)
                    {
                        mIsPlayerLeftToAnchor = isPlayerLeftToAnchor;
                    }

                    // Both outer branches apply the same rule: the gravity term is added when the
                    // player is left of the anchor and subtracted when on the right, whatever the
                    // stored direction.
                    if(mToPendulumData.IsGoingLeft)
                    {
                        if(isPlayerLeftToAnchor)
                        {
                            mCurrentRadialSpeed += Vector3.Dot(perpendicularRadialDirection, Vector3.down) * -mOwner.myGravity * Time.deltaTime;
                            mInternalSpeed += Vector3.Dot(perpendicularRadialDirection, Vector3.down) * -mOwner.myGravity * Time.deltaTime;
                        }
                        else
                        {
                            mInternalSpeed -= Vector3.Dot(perpendicularRadialDirection, Vector3.down) * -mOwner.myGravity * Time.deltaTime;
                            mCurrentRadialSpeed -= Vector3.Dot(perpendicularRadialDirection, Vector3.down) * -mOwner.myGravity * Time.deltaTime;
                        }
                    }
                    else
                    {
                        if(!isPlayerLeftToAnchor)
                        {
                            mInternalSpeed -= Vector3.Dot(perpendicularRadialDirection, Vector3.down) * -mOwner.myGravity * Time.deltaTime;
                            mCurrentRadialSpeed -= Vector3.Dot(perpendicularRadialDirection, Vector3.down) * -mOwner.myGravity * Time.deltaTime;
                        }
                        else
                        {
                            mInternalSpeed += Vector3.Dot(perpendicularRadialDirection, Vector3.down) * -mOwner.myGravity * Time.deltaTime;
                            mCurrentRadialSpeed += Vector3.Dot(perpendicularRadialDirection, Vector3.down) * -mOwner.myGravity * Time.deltaTime;
                        }
                    }

                    UpdatePushingAvailability();
                    UpdatePushingValue();

                    // A push cycle reopens on the frame after a direction flip, or whenever the
                    // player is above the anchor's height.
                    if(mIsGoingLeftBefore != mToPendulumData.IsGoingLeft || Vector3.Dot(dirToAnchor, Vector3.down) > 0.0f)
                    {
                        mToPendulumData.IsPushingDoneInThisCycle = false;
                    }

                    mIsGoingLeftBefore = mToPendulumData.IsGoingLeft;

                    // In internal-speed mode the radial speed is replaced by the internal copy
                    // before pushes and drag are applied. The copy is then updated before the
                    // clamp below, so the copy itself stays unclamped.
                    if(mOwner.myPendulumUseInternalSpeed)
                    {
                        mCurrentRadialSpeed = mInternalSpeed;
                    }

                    // The push is applied in the direction of travel, so it adds to the swing
                    // speed whichever way the player is moving.
                    mCurrentRadialSpeed += mPushingCurrentValue * Time.deltaTime * Mathf.Sign(mCurrentRadialSpeed);

                    mCurrentRadialSpeed -= myAirResistance * Time.deltaTime * Mathf.Sign(mCurrentRadialSpeed);

                    if(mOwner.myPendulumUseInternalSpeed)
                    {
                        mInternalSpeed = mCurrentRadialSpeed;
                    }

                    mCurrentRadialSpeed = Mathf.Clamp(mCurrentRadialSpeed, -mOwner.myMaxSpeed, mOwner.myMaxSpeed);

                    // Near the bottom of the arc (anchor within roughly 18° of straight up), the
                    // speed is held at a magnitude of at least 0.5 so the swing does not come to
                    // rest there.
                    if(Mathf.Abs(mCurrentRadialSpeed) < 0.5f && Vector3.Dot(dirToAnchor, Vector3.up) > 0.95f)
                    {
                        mCurrentRadialSpeed = 0.5f * Mathf.Sign(mCurrentRadialSpeed);
                    }

                    // The arc length is converted to degrees. At speed 6, a 0.02 s frame and a
                    // 2-unit rope, deltaPos is 0.12 and deltaAngle is 0.12 × 360 / (4π), about
                    // 3.44°. mTotalAngle gets the same amount, signed by the direction of travel.
                    float deltaPos = mCurrentRadialSpeed * Time.deltaTime;
                    float deltaAngle = (Mathf.Abs(deltaPos) * 360.0f) / (2.0f * Mathf.PI * mToPendulumData.CurrentPendulumRopeLength);

                    mTotalAngle += (deltaPos * 180.0f / Mathf.PI) / mToPendulumData.CurrentPendulumRopeLength ;
                    // Each full turn in either direction wraps the total by 360 and adds one to
                    // the achievement count.
                    if(mTotalAngle > 360.0f)
                    {
                        mTotalAngle -= 360.0f;
                        CountAchievement achievement = AchievementManager.Instance.Get<CountAchievement>("getdizzyyet");
                        achievement.AddToCount(1);
                        achievement.ReportProgress();
                    }
                    else if(mTotalAngle < -360.0f)
                    {
                        mTotalAngle += 360.0f;
                        CountAchievement achievement = AchievementManager.Instance.Get<CountAchievement>("getdizzyyet");
                        achievement.AddToCount(1);
                        achievement.ReportProgress();
                    }

                    // On a change of travel direction, both clips for the new side are started,
                    // the scarf flip is requested, and the stored direction is updated for the
                    // next frame.
                    if(isGoingLeft != mToPendulumData.IsGoingLeft)
                    {
                        mOwner.mIsNeedToFlipBandenna = true;

                        if(isGoingLeft)
                        {
                            animationController.AnimationContainer.Play("PendulumLeftFast");
                            animationController.AnimationContainer.Play("PendulumLeft");
                            mPendulumFastAnimation = animationController.AnimationContainer["PendulumLeftFast"];
                            mPendulumSlowAnimation = animationController.AnimationContainer["PendulumLeft"];
                        }
                        else
                        {
                            animationController.AnimationContainer.Play("PendulumRightFast");
                            animationController.AnimationContainer.Play("PendulumRight");
                            mPendulumFastAnimation = animationController.AnimationContainer["PendulumRightFast"];
                            mPendulumSlowAnimation = animationController.AnimationContainer["PendulumRight"];
                        }

                        mToPendulumData.IsGoingLeft = isGoingLeft;
                    }


                    // The clip speed rises linearly with the fraction of max speed. With min 0.5,
                    // max 1.5 and half of max speed, both clips play at 1.0.
                    float playAnimSpeed = mOwner.myPendulumMinAnimSpeed + 
                                        (mOwner.myPendulumMaxAnimSpeed - mOwner.myPendulumMinAnimSpeed) * Mathf.Abs(mCurrentRadialSpeed / mOwner.myMaxSpeed);
                    mPendulumSlowAnimation.speed = playAnimSpeed;
                    mPendulumFastAnimation.speed = playAnimSpeed;

                    UpdateSwitchingAnimation();
                    // The slow and fast weights are left alone while the switch clip is running.
                    if(!mToPendulumData.IsPlayingSwitchingAnimation)
                    {
                        UpdateAnimationWeights();
                    }

                    // Debug view: 5-unit lines from the anchor at the best angle (green) and the
                    // opportunity angle (red) on both sides of straight down.
                    if(ProjectConfig.IsDebugActive)
                    {
                        Vector3 opportunityAngleNeg = BlueberryUtils.RotateVector(-mOwner.myPendulumPushingOpportunityAngle, Vector3.forward, (Vector3.down * 5.0f));
                        Vector3 bestAngleNeg = BlueberryUtils.RotateVector(-mOwner.myPendulumPushingBestAngle, Vector3.forward, (Vector3.down * 5.0f));
                        Vector3 opportunityAnglePos = BlueberryUtils.RotateVector(mOwner.myPendulumPushingOpportunityAngle, Vector3.forward, (Vector3.down * 5.0f));
                        Vector3 bestAnglePos = BlueberryUtils.RotateVector(mOwner.myPendulumPushingBestAngle, Vector3.forward, (Vector3.down * 5.0f));

                        Debug.DrawLine(mToPendulumData.AnchorData.GetAnchorPosition(false), mToPendulumData.AnchorData.GetAnchorPosition(false) + opportunityAngleNeg, Color.red);
                        Debug.DrawLine(mToPendulumData.AnchorData.GetAnchorPosition(false), mToPendulumData.AnchorData.GetAnchorPosition(false) + bestAngleNeg, Color.green);
                        Debug.DrawLine(mToPendulumData.AnchorData.GetAnchorPosition(false), mToPendulumData.AnchorData.GetAnchorPosition(false) + opportunityAnglePos, Color.red);
                        Debug.DrawLine(mToPendulumData.AnchorData.GetAnchorPosition(false), mToPendulumData.AnchorData.GetAnchorPosition(false) + bestAnglePos, Color.green);
                    }

                    Vector3 newPosition = Vector3.zero;

                    if(myPendulumUseTheHookDisplacement)
                    {
                        // -dirToAnchor is the direction from the anchor to the player. Rotating it
                        // by this frame's angle and scaling it by the rope length places the
                        // player on the circle.
                        newPosition = mToPendulumData.AnchorData.GetAnchorPosition(false) + (BlueberryUtils.RotateVector2d(-dirToAnchor, deltaAngle * Mathf.Sign(mCurrentRadialSpeed)) * mToPendulumData.CurrentPendulumRopeLength);
                    }
                    else
                    {
                        mLocalVecToAnchor = BlueberryUtils.RotateVector2d(mLocalVecToAnchor, deltaAngle * Mathf.Sign(mCurrentRadialSpeed));
                        newPosition = mToPendulumData.AnchorData.GetAnchorPosition(false) + (mLocalVecToAnchor * mToPendulumData.CurrentPendulumRopeLength);
                    }

                    // The direction is taken from the actual displacement, so transitions out of
                    // this state launch along the arc's tangent.
                    mCurrentDirection = (newPosition - mOwner.GetPlayerPosition()).normalized;
                    mOwner.SetPlayerPosition(newPosition);

                    Quaternion quat = Quaternion.identity;
                    // The player's up axis is turned toward the anchor. With a base rate of 5, a
                    // modifier of 5 and half of max speed, the lerp factor is (5 + 2.5) ×
                    // deltaTime.
                    quat.SetLookRotation(Vector3.forward, dirToAnchor);
                    float percentVelocityPassedInRot = Mathf.Clamp01(Mathf.Abs(mCurrentRadialSpeed) / mOwner.myMaxSpeed);
                    mOwner.SetPlayerRotation(Quaternion.Lerp(mOwner.GetPlayerRotation(), quat, Mathf.Clamp01((mOwner.myPendulumSlerpRotationSpeed + percentVelocityPassedInRot * myPendulumLerpModifierWithSpeed) * Time.deltaTime)));

                    // The wall rays run after the move, along the new travel direction.
                    ValidEnoughSpaceToDoPendulum(dirToAnchor);

                    // The tongue check is skipped once the wall rays have found a surface, since
                    // the tongue was already released there.
                    if(!mIsGroundDetected)
                    {
                        ValidateTongueCollision();
                    }
                }
                else
                {
                    // Loss of the anchor releases without the hook velocity or the reduced gravity
                    // that TapAction adds.
                    mOwner.GetController<TongueController>(PlayerControllerList.Tongue).ReleaseTongue();

                    TransitionToInAirData transitionFly = new TransitionToInAirData(mCurrentDirection, CurrentSpeed);
                    mOwner.SwitchBehavior(BehaviorList.InAir, transitionFly);
                }

                CurrentSpeed = Mathf.Abs(mCurrentRadialSpeed);
            }
            else
            {
                // The glide speed is at least 2, so a landing started from a slow swing still
                // completes.
                CurrentSpeed = Mathf.Max(CurrentSpeed, 2.0f);

                // The target point sits off the surface along its normal by the owner's ground
                // offset.
                Vector3 dirToLand = mLandingAnchorData.GetAnchorPosition(false) + (mLandingAnchorData.TargetNormal * mOwner.myGroundOffset) - mOwner.GetPlayerPosition();
                float distToLand = dirToLand.magnitude;

                dirToLand.Normalize();
                mCurrentDirection = -dirToLand;

                // percentagePlayed is this frame's step as a share of the remaining distance. With
                // 1 unit left, speed 2 and a 0.02 s frame, the step is 0.04, and the lerp moves
                // exactly that far.
                float stepDistance = Mathf.Min(distToLand, CurrentSpeed * Time.deltaTime);
                float distanceLeft = distToLand - stepDistance;
                float percentagePlayed = 1.0f - Mathf.Clamp01(distanceLeft / distToLand);

                mOwner.SetPlayerPosition(Vector3.Lerp(mOwner.GetPlayerPosition(), mLandingAnchorData.GetAnchorPosition(false) + (mLandingAnchorData.TargetNormal * mOwner.myGroundOffset), percentagePlayed));

                bool updateRotation = true;
                PlatformBaseElement currentPlatformElement = mLandingAnchorData.GetPlatformElement();
                // The player is turned to the surface normal only when landing on a sticky
                // surface; on any other surface type the rotation is left as it is.
                if(currentPlatformElement.mySurfaceType != PlatformSurfaceType.StickySurface)
                    updateRotation = false;

                if(updateRotation)
                {
                    Quaternion quat = Quaternion.identity;
                    quat.SetLookRotation(Vector3.forward, mLandingAnchorData.TargetNormal);

                    mOwner.SetPlayerRotation(Quaternion.Lerp(mInitRot, quat, percentagePlayed));
                }

                // Within 0.1 units of the target, control passes to LandOnSurface with the last
                // direction and speed.
                if(distanceLeft < 0.1f)
                {
                    LandOnSurface(mLandingAnchorData, mCurrentDirection, CurrentSpeed);
                }
            }
        }
    }

    /// <summary>
    /// Below the owner's switch trigger speed, starts the switch clip once from its beginning, then
    /// sets its speed and weight every frame. Above that speed, fades the clip out over 0.25 s and
    /// clears the flag.
    /// </summary>
    private void UpdateSwitchingAnimation()
    {
        if(Mathf.Abs(mCurrentRadialSpeed) < mOwner.myPendulumSwitchTriggerSpeed)
        {
            PlayerAnimationController animationController = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation);
            if(!mToPendulumData.IsPlayingSwitchingAnimation)
            {
                mBlendTimer = 0.0f;
                animationController.AnimationContainer.Rewind("PendulumSwitch");
                animationController.AnimationContainer.Play("PendulumSwitch");
                mToPendulumData.IsPlayingSwitchingAnimation = true;
            }

            // The clip speed goes from the minimum at standstill to the maximum at the trigger
            // speed. With trigger 2 and speed 1 the percentage is 0.5. The sign of the radial
            // speed is applied afterwards, so leftward motion gives a negative clip speed.
            float percentageSpeedSwitch = 1.0f - Mathf.Clamp01((mOwner.myPendulumSwitchTriggerSpeed - Mathf.Abs(mCurrentRadialSpeed)) / mOwner.myPendulumSwitchTriggerSpeed);
            float switchAnimConcern = mOwner.myPendulumSwitchMinAnimSpeed + (percentageSpeedSwitch * (mOwner.myPendulumSwitchMaxAnimSpeed - mOwner.myPendulumSwitchMinAnimSpeed));
            mBlendTimer += Time.deltaTime;

            // The weight ramps from 0 to 1 over the first 0.25 s after the clip starts.
            float switchWeightConcern = Mathf.Clamp01(mBlendTimer / 0.25f);

            switchAnimConcern *= Mathf.Sign(mCurrentRadialSpeed);
            animationController.AnimationContainer["PendulumSwitch"].speed = switchAnimConcern;
            animationController.AnimationContainer["PendulumSwitch"].weight = switchWeightConcern;
        }
        else if(mToPendulumData.IsPlayingSwitchingAnimation)
        {
            mToPendulumData.IsPlayingSwitchingAnimation = false;

            PlayerAnimationController animationController = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation);
            animationController.AnimationContainer.Blend("PendulumSwitch", 0.0f, 0.25f);
        }
    }

    /// <summary>
    /// Splits weight between the slow and fast clips by speed. Below the owner's minimum fast
    /// threshold only the slow clip is weighted.
    /// </summary>
    private void UpdateAnimationWeights()
    {
        float absSpeed = Mathf.Abs(mCurrentRadialSpeed);

        if(absSpeed < mOwner.myPendulumMinFastAnimTreshold)
        {
            mIsPlayingFastAnim = false;
            mPendulumSlowAnimation.weight = 1.0f;
            mPendulumFastAnimation.weight = 0.0f;
        }
        else
        {
            mPendulumSlowAnimation.weight = 0.0f;
            mPendulumFastAnimation.weight = 1.0f;

            // With myMaxSpeed 10 and a max fast threshold of 8, a speed of 7 gives 1 - (8-7)/2 =
            // 0.5, an even blend that counts as fast. Speeds of 8 or more give 1, and 6 or less
            // gives 0.
            float slowFastFactor = 1.0f - Mathf.Clamp01((mOwner.myPendulumMaxFastAnimTreshold - absSpeed) / (mOwner.myMaxSpeed - mOwner.myPendulumMaxFastAnimTreshold));
            mPendulumSlowAnimation.weight = 1.0f - slowFastFactor;
            mPendulumFastAnimation.weight = slowFastFactor;

            if(slowFastFactor >= 0.5f)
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
    /// Sets the helper button from the angle between straight down and the direction from the
    /// anchor to the player. Below the best angle it shows BestZone, and below the opportunity
    /// angle it shows OpportunityWindow. Either zone is offered only when this cycle's push is
    /// unused, pushing is always available, or a reversal just happened; otherwise, and when
    /// landing or exiting, it shows Inactive.
    /// </summary>
    private void UpdatePushingAvailability()
    {
        if(!mIsGroundDetected && !mIsExiting)
        {
            float angle = Vector3.Angle((mOwner.GetPlayerPosition() - mToPendulumData.AnchorData.GetAnchorPosition(false)).normalized, Vector3.down);
            if(angle < mOwner.myPendulumPushingBestAngle)
            {
                if(!mToPendulumData.IsPushingDoneInThisCycle || mOwner.myPendulumPushingAlwaysAvailable || mIsGoingLeftBefore != mToPendulumData.IsGoingLeft)
                {
                    PendulumHelper.Instance.ChangePendulumHelperButtonState(PendulumHelperState.BestZone);
                }
                else if(mToPendulumData.IsPushingDoneInThisCycle)
                {
                    PendulumHelper.Instance.ChangePendulumHelperButtonState(PendulumHelperState.Inactive);
                }
            }
            else if(angle < mOwner.myPendulumPushingOpportunityAngle)
            {
                if(!mToPendulumData.IsPushingDoneInThisCycle || mOwner.myPendulumPushingAlwaysAvailable || mIsGoingLeftBefore != mToPendulumData.IsGoingLeft)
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
    /// Scales the push by log10(1 + 9r), where r goes from 0 to 1 as the timer runs down. At r =
    /// 0.5 that gives about 0.74, so the push rises quickly, reaches full strength at the end of
    /// the duration, and is then cut to zero.
    /// </summary>
    private void UpdatePushingValue()
    {
        mPushingTimerValue -= Time.deltaTime;
        if(mPushingTimerValue >= 0.0f)
        {
            float ratio = Mathf.Clamp01(1.0f - (mPushingTimerValue / mOwner.myPendulumPushingDuration));
            float decreaseImpact = Mathf.Log10(1.0f + 9.0f * ratio);

            mPushingCurrentValue = decreaseImpact * mPushingWantedValue;
        }
        else
        {
            // Parking the timer at -1 keeps it from drifting further negative frame after frame.
            mPushingTimerValue = -1.0f;
            mPushingCurrentValue = 0.0f;
        }
    }

    /// <summary>
    /// Casts three rays ahead along the travel direction from points shifted along the rope. The
    /// first one to hit a platform, in middle, top, bottom order, sets the landing anchor from the
    /// hit, saves the rotation and releases the tongue.
    /// </summary>
    private void ValidEnoughSpaceToDoPendulum(Vector3 ToAnchorVec)
    {
        Ray groundCheckRay = new Ray(mOwner.GetPlayerPosition() + (ToAnchorVec * myGroundCheckTopRayOffset), mCurrentDirection);
        Ray groundCheckRay2 = new Ray(mOwner.GetPlayerPosition() + (ToAnchorVec * myGroundCheckMiddleRayOffset), mCurrentDirection);
        Ray groundCheckRay3 = new Ray(mOwner.GetPlayerPosition() + (ToAnchorVec * myGroundCheckBottomRayOffset), mCurrentDirection);
        if(ProjectConfig.IsDebugActive)
        {
            Debug.DrawLine(groundCheckRay.origin, groundCheckRay.origin + (groundCheckRay.direction * myWallDistanceCheck));
            Debug.DrawLine(groundCheckRay2.origin, groundCheckRay2.origin + (groundCheckRay2.direction * myWallDistanceCheck));
            Debug.DrawLine(groundCheckRay3.origin, groundCheckRay3.origin + (groundCheckRay3.direction * myWallDistanceCheck));
        }
        
        RaycastHit hitInfo;
        if(BlueberryUtils.RaycastAllForPlatform(groundCheckRay2, out hitInfo, myWallDistanceCheck))
        {
            mIsGroundDetected = true;
            mLandingAnchorData = new AnchorData();
            mLandingAnchorData.SetValidInfos(hitInfo.transform, hitInfo.normal, hitInfo.point);
            mInitRot = mOwner.GetPlayerRotation();
            mOwner.GetController<TongueController>(PlayerControllerList.Tongue).ReleaseTongue();
        }
        else if(BlueberryUtils.RaycastAllForPlatform(groundCheckRay, out hitInfo, myWallDistanceCheck))
        {
            mIsGroundDetected = true;
            mLandingAnchorData = new AnchorData();
            mLandingAnchorData.SetValidInfos(hitInfo.transform, hitInfo.normal, hitInfo.point);
            mInitRot = mOwner.GetPlayerRotation();
            mOwner.GetController<TongueController>(PlayerControllerList.Tongue).ReleaseTongue();
        }
        else if(BlueberryUtils.RaycastAllForPlatform(groundCheckRay3, out hitInfo, myWallDistanceCheck))
        {
            mIsGroundDetected = true;
            mLandingAnchorData = new AnchorData();
            mLandingAnchorData.SetValidInfos(hitInfo.transform, hitInfo.normal, hitInfo.point);
            mInitRot = mOwner.GetPlayerRotation();
            mOwner.GetController<TongueController>(PlayerControllerList.Tongue).ReleaseTongue();
        }
    }

    /// <summary>
    /// Handles physics contacts while this behaviour is enabled, the outro has not started and no
    /// landing surface has been chosen yet. The first contact on a platform that passes both tests
    /// becomes the landing anchor.
    /// </summary>
    public void OnCollisionEnter(Collision collision)
    {
        if(enabled && !mOwner.IsLevelOutroStarted)
        {
            if(!mIsGroundDetected)
            {
                foreach(ContactPoint contact in collision.contacts)
                {
                    PlatformBaseElement platform = collision.transform.GetComponent<PlatformBaseElement>();
                    if(platform != null)
                    {
                        float speed;
                        // This refreshes mCurrentDirection and CurrentSpeed from this state's own
                        // values before the contact test.
                        GetSpeedAndDirection(out mCurrentDirection, out speed);
                        CurrentSpeed = speed;

                        if(ProjectConfig.IsDebugActive)
                        {
                            Debug.Log("OnCollisionEnter IN AIR");
                            // With debug active, the editor is paused so the contact can be
                            // inspected.
                            Debug.Break();
                        }

                        // The contact normal points from the contact point to the player and is
                        // flattened onto the z = 0 plane, since the swing is planar.
                        Vector3 contactNormal = (mOwner.GetPlayerPosition() - contact.point);
                        contactNormal.z = 0.0f;
                        contactNormal.Normalize();

                        // A contact is rejected only when the player is moving away from the
                        // surface within 60° of this normal (dot of 0.5 or more). Head-on and
                        // glancing contacts are accepted.
                        if(Vector3.Dot(contactNormal, mCurrentDirection) < 0.5f)
                        {
                            AnchorData newAnchorData = new AnchorData();
                            newAnchorData.SetValidInfos(collision.transform, contactNormal, contact.point);

                            // A contact point that lies inside the platform is skipped, and the
                            // loop tries the next contact.
                            if(!platform.IsInside(newAnchorData.GetAnchorPosition(false)))
                            {
                                mLandingAnchorData = newAnchorData;
                                mIsGroundDetected = true;
                                mInitRot = mOwner.GetPlayerRotation();
                                mOwner.GetController<TongueController>(PlayerControllerList.Tongue).ReleaseTongue();
                                
                                break;
                            }
                            else
                            {
                                if(ProjectConfig.IsDebugActive)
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
