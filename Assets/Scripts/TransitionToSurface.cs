/*
 * Pulls the player along the tongue toward an anchor on a surface or hook. SetTransitionData must
 * supply a TransitionToGroundData before EnterState, because every later step reads its anchor.
 * EnterState fixes the speed range and the starting aim. UpdateBehavior re-aims each frame at the
 * anchor, eases the speed up, rotates and moves the player. On arrival it either slingshots into
 * InAir or lands through LandOnSurface. A tap can cut the tongue and switch to InAir early, and
 * collisions on the way can replace the anchor with the contact point.
 */
using System;
using UnityEngine;

public class TransitionToSurface : TransitionBase
{
    /// <summary>
    /// The time over which speed eases from mInitSpeed to mTargetSpeed.
    /// </summary>
    public float myReachingMaxSpeedDuration = 0.5f;
    /// <summary>
    /// The time over which rotation blends from the entry rotation to facing the travel direction.
    /// </summary>
    public float mySlerpTowardSurfaceDuration = .15f;
    /// <summary>
    /// On a landable surface, steering rotation stops once the estimated time to arrival drops
    /// below this.
    /// </summary>
    public float mySlerpToSurfaceDuration = .25f;
    /// <summary>
    /// Used twice: it is subtracted from the remaining distance, and that remainder must then fall
    /// below it for arrival.
    /// </summary>
    public float myReachingTargetTolerance = 0.1f;
    public float myUpCollisionTrajectoryCheck = .25f;
    public float myDownCollisionTrajectoryCheck = .25f;
        
    [HideInInspector] [SerializeField] private float mInitSpeed = 0;
    [SerializeField] [HideInInspector]private float mTargetSpeed = 0;
    [SerializeField] [HideInInspector]private Vector3 mEntryDir = Vector3.zero;
    [SerializeField] [HideInInspector]private Quaternion mInitRotation = Quaternion.identity;
    [SerializeField] [HideInInspector]private TransitionToGroundData mDataToGround = null;
    [SerializeField] [HideInInspector]private float mTimer = 0f;
    [HideInInspector] [SerializeField] private bool mGroundAnimStarted = false;

    //-------------------------------------------------------------
    //
    public override void SetTransitionData(TransitionData Data)
    {
        // A payload of another type becomes null here.
        mDataToGround = Data as TransitionToGroundData;
    }

    //-------------------------------------------------------------
    //
    public override void GetSpeedAndDirection(out Vector3 Direction, out float Speed)
    {
        Direction = mCurrentDirection;
        Speed = CurrentSpeed;
    }

    //-------------------------------------------------------------
    //
    public override void EnterState()
    {
        // mTimer restarts so the speed ramp and rotation blend begin again for each pull.
        base.EnterState();
        mOwner.myReboundSequenceValue = 0;
        mTimer = 0f;

        Vector3 toTarget = Vector3.zero;
        // A platform anchor is pushed out along its normal by the ground offset so the player
        // stops above the surface. Other anchors, such as hooks, are aimed at directly.
        if (mDataToGround.AnchorData.GetPlatformElement() != null)
        {
            toTarget = mDataToGround.AnchorData.GetAnchorPosition(false) + mDataToGround.AnchorData.TargetNormal * mOwner.myGroundOffset - mOwner.GetPlayerPosition();
        }
        else
        {
            toTarget = mDataToGround.AnchorData.GetAnchorPosition(false) - mOwner.GetPlayerPosition();
        }
        Vector3 toTargetDir = toTarget.normalized;
    
        // Both speeds are at least the incoming speed, so momentum is never lost. For example, an
        // incoming 30 with defaults of 12 and 25 gives a constant 30.
        mInitSpeed = Mathf.Max(mOwner.myTongueWithCameleonInitSpeed, mDataToGround.Speed);
        mTargetSpeed = Mathf.Max(mOwner.myTongueWithCameleonMaxSpeed, mDataToGround.Speed);
        mEntryDir = toTargetDir;
        mInitRotation = mOwner.transform.rotation;
    
        mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).PlayAnimation(AnimationType.Stretch, toTargetDir, .35f);

        CurrentSpeed = mInitSpeed;
        mCurrentDirection = toTargetDir;
    }
 
    //-------------------------------------------------------------
    //
    public override void ExitState(BehaviorList ToState)
    {
        // The anchor's hook is released on any exit, and the payload is dropped afterwards, so a
        // new one is needed before the next entry.
        mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).PlayAnimation(AnimationType.Stretch, AnimationType.Momentum, mCurrentDirection, 0f, .15f);

        if(mDataToGround != null)
        {
            HookPointElement hook = mDataToGround.AnchorData.GetHook();
            if(hook != null)
                hook.HookingEnd();
        }
        base.ExitState(ToState);
        mDataToGround = null;
    }

    //-------------------------------------------------------------
    //
    protected override void DoTapAction()
    {
        // Before the minimal duration, the cut is only recorded in mReleaseTriggered instead of
        // happening at once.
        if (IsMinimalDurationForReleaseReached())
            CutTheRope();
        else
            mReleaseTriggered = true;
    }

 
    //-------------------------------------------------------------
    //
    protected override void CutTheRope()
    {
        mReleaseTriggered = false;
    
        TongueController tongueController = mOwner.GetController<TongueController>(PlayerControllerList.Tongue);
        tongueController.ReleaseTongue();

        // A live bug on the anchor stays tracked by the tongue after release.
        BugElement bugEle = mDataToGround.AnchorData.GetBugElement();
        if (bugEle != null && bugEle.gameObject.active == true)
        {
            tongueController.AddTrackedBug (bugEle);
        }

        // The player keeps the current direction and speed when entering InAir.
        TransitionToInAirData transitionData = new TransitionToInAirData(mCurrentDirection, CurrentSpeed);
        mOwner.SwitchBehavior(BehaviorList.InAir, transitionData);
    }

   
    //-------------------------------------------------------------
    //
    public override void UpdateBehavior()
    {
        base.UpdateBehavior();

        // Movement freezes once the level outro starts.
        if (mOwner.IsLevelOutroStarted)
            return;

        if(mIsExiting == false)
        {
            mTimer += Time.deltaTime;
            if(ProjectConfig.IsDebugActive)
            {
                Debug.DrawLine(mDataToGround.AnchorData.GetAnchorPosition(false),
                               mDataToGround.AnchorData.GetAnchorPosition(false) + mDataToGround.AnchorData.TargetNormal, Color.red);
                Debug.DrawLine(mDataToGround.AnchorData.GetAnchorPosition(false) + mDataToGround.AnchorData.TargetNormal,
                               mDataToGround.AnchorData.GetAnchorPosition(false) + mDataToGround.AnchorData.TargetNormal - mEntryDir, Color.black);
            }
            // The target is recomputed each frame, so a moving anchor is followed.
            Vector3 platformTargetPos = mDataToGround.AnchorData.GetAnchorPosition(false) + mDataToGround.AnchorData.TargetNormal * mOwner.myGroundOffset;
            Vector3 toPlatformDir = platformTargetPos - mOwner.GetPlayerPosition();
            float targetDistance = toPlatformDir.magnitude;

            mCurrentDirection = toPlatformDir.normalized;
            // The speed eases from mInitSpeed to mTargetSpeed as mTimer goes from 0 to the ramp
            // duration. After that, the clamp holds it at mTargetSpeed.
            CurrentSpeed = Mathfx.Hermite(mInitSpeed, mTargetSpeed, Mathf.Clamp01(mTimer/myReachingMaxSpeedDuration));
    
            Quaternion goalRotation = Quaternion.identity;                    
            // The step never overshoots the target. Example: tolerance 0.1, distance 0.5 and step
            // 0.35 leave 0.05, which is below 0.1, so arrival happens this frame.
            float distanceToCover = Mathf.Min(targetDistance, CurrentSpeed * Time.deltaTime);
            float distanceLeft = Mathf.Max(0f, targetDistance - distanceToCover - myReachingTargetTolerance);
            float timeLeft = distanceLeft/CurrentSpeed;
            bool canGroundLandOn = false;
            // Landing applies only when the anchor is not slingshotable and is either sticky, or
            // icy with WillLand approving the current velocity.
            if (mDataToGround.AnchorData.IsSlingShotable() == false)
            {
                if (mDataToGround.AnchorData.GetSurfaceType() == PlatformSurfaceType.StickySurface)
                {
                    canGroundLandOn = true;
                }
                else if (mDataToGround.AnchorData.GetSurfaceType() == PlatformSurfaceType.IcySurface && WillLand(mDataToGround.AnchorData, mCurrentDirection, CurrentSpeed))
                {
                    canGroundLandOn = true;
                }
            }
            
            // Near arrival on a landable surface the steering rotation stops, so the landing
            // orientation set on arrival takes over.
            if (canGroundLandOn == true && timeLeft < mySlerpToSurfaceDuration)
            {
                if (mGroundAnimStarted == false)
                {
                    mGroundAnimStarted = true;
                }
            }
            else
            {
                goalRotation.SetLookRotation(Vector3.forward, mCurrentDirection);
                mOwner.SetPlayerRotation(Quaternion.Lerp(mInitRotation, goalRotation, Mathf.Clamp01(mTimer/mySlerpTowardSurfaceDuration)));
            }

            // On arrival the player is snapped onto the offset anchor point, whatever distance was
            // left.
            if (distanceLeft < myReachingTargetTolerance)
            {
                if(mDataToGround.AnchorData.WillTriggerColorChanging(mOwner.GetController<PlayerColorController>(PlayerControllerList.Color).CurrentColor) == true)
                {
                    mDataToGround.AnchorData.TriggerColorChanging();
                }
                mOwner.SetPlayerPosition(mDataToGround.AnchorData.GetAnchorPosition(false) + mDataToGround.AnchorData.TargetNormal * mOwner.myGroundOffset);
                // A slingshot anchor does not hold the player: the tongue is released and the
                // player flies on in InAir with the same velocity.
                if (mDataToGround.AnchorData.IsSlingShotable() == true)
                {
                    TongueController tongueController = mOwner.GetController<TongueController>(PlayerControllerList.Tongue);
                    BugElement bugEle = mDataToGround.AnchorData.GetBugElement();
                    if (bugEle != null && bugEle.gameObject.active == true)
                    {
                        tongueController.AddTrackedBug (bugEle);
                    }
                    tongueController.ReleaseTongue();
                    mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).StopTongueAnimation();

                    TransitionToInAirData transitionData = new TransitionToInAirData(mCurrentDirection, CurrentSpeed);
                    mOwner.SwitchBehavior(BehaviorList.InAir, transitionData);
            
                }
                else
                {
                    if (canGroundLandOn == true)
                    {
                        goalRotation.SetLookRotation(Vector3.forward, mDataToGround.AnchorData.TargetNormal);
                        mOwner.SetPlayerRotation(goalRotation);
                    }
            
                    if (mDataToGround.AnchorData.GetSurfaceType() == PlatformSurfaceType.SpongySurface)
                    {
                        // A spongy surface adds the rebound bonus to the speed handed to
                        // LandOnSurface.
                        CurrentSpeed = CurrentSpeed + mOwner.myReboundImpulseBonus;        
                    }
                    LandOnSurface(mDataToGround.AnchorData, mCurrentDirection, CurrentSpeed);
                    mOwner.GetController<TongueController>(PlayerControllerList.Tongue).ClearTongue();
                    mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).StopTongueAnimation();                
                }
            }
            else
            {
                // Not there yet, so the player advances by this frame's step along the fresh aim.
                mOwner.SetPlayerPosition(mOwner.GetPlayerPosition () + distanceToCover * mCurrentDirection);
            }
        }
    }

    //-------------------------------------------------------------
    //
    public void OnCollisionEnter (Collision collision)
    {
        // Only the active behavior reacts, and nothing changes during the outro.
        if (this.enabled == true && mOwner.IsLevelOutroStarted == false)
        {
            ContactPoint[] contacts = collision.contacts;
            foreach (ContactPoint point in contacts)
            {
                PlatformBaseElement otherPlatform = collision.transform.GetComponent<PlatformBaseElement>();
                if (otherPlatform != null)
                {
                    float speed;
                    GetSpeedAndDirection(out mCurrentDirection, out speed);
                    CurrentSpeed = speed;
    
                    if(ProjectConfig.IsDebugActive)
                    {
                        Debug.Log("OnCollisionEnter IN AIR");
                        Debug.Break();
                    }
                    // The normal points from the contact to the player and is flattened to the xy
                    // plane.
                    Vector3 contactNormal = mOwner.GetPlayerPosition() - point.point;
                    contactNormal.z = 0;
         
                    contactNormal.Normalize();
                    // A dot below 0.5 means the normal is more than 60 degrees from the travel
                    // direction. A surface being moved into gives a negative dot.
                    if (Vector3.Dot(contactNormal, mCurrentDirection) < 0.5f)
                    {
                        AnchorData contactAnchor = new AnchorData();
                        contactAnchor.SetValidInfos(collision.transform, contactNormal, point.point);
                        // A contact point inside the platform is rejected. The first accepted
                        // contact releases any old hook and becomes the new anchor, and the loop
                        // stops there.
                        if (otherPlatform.IsInside(contactAnchor.GetAnchorPosition(false)) == false)
                        {
                            if(mDataToGround != null)
                            {
                                HookPointElement hook = mDataToGround.AnchorData.GetHook();
                                if(hook != null)
                                    hook.HookingEnd();
                            }
                            mDataToGround.AnchorData = contactAnchor;
                            break;
                        }
                        else if(ProjectConfig.IsDebugActive == true)
                        {
                            Debug.Log ("Save by the safety belt!"); 
                        }
                    }
                }
            }
        }
    }
}
