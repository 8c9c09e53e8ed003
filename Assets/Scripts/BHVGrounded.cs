/*
 * Keeps the player stuck to a surface, using the TransitionToGroundData passed in through
 * SetTransitionData. That data must be set before EnterState, which reads it to choose a landing
 * animation from the surface normal. While active, each update eases the player toward the anchor.
 * A tap on a droppable surface starts a timed drop that moves the player out along the surface
 * normal, adding a sine-shaped lift on walls, and then switches to InAir. ExitState clears the
 * ground data.
 */
using UnityEngine;


public class BHVGrounded : BHVBase
{
    public float myBhvGroundOffsetTolerance = 0.5f;
    /// <summary>
    /// Fraction of the remaining gap closed on each update by UpdateRotAndPos.
    /// </summary>
    public float myGroundSlerpStrength = 0.25f;
    /// <summary>
    /// Distance moved away from the surface during a drop. The 45Up value is used only for triangle
    /// elements whose normal points upward.
    /// </summary>
    public float myDistanceFromSurface = 1f;
    public float myDistanceFromSurface45Up = 1.5f;
    /// <summary>
    /// Speed given to InAir, with direction straight down, when a drop ends.
    /// </summary>
    public float myDropInAirEntrySpeed = 0f;
    /// <summary>
    /// Peak of the sine lift during a wall drop; it also sets the length of the overhead ray check.
    /// </summary>
    public float myMaxHeightReached = 0.5f;
    public float myDropFromWallDuration = 0.5f;

    /// <summary>
    /// Seconds elapsed since the drop began.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private float mTimer;

    [SerializeField]
    [HideInInspector]
    private bool mDoTransitionToInAir;

    /// <summary>
    /// Position, surface normal and lift direction captured when a drop begins, so the drop path
    /// does not depend on the current pose.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private Vector3 mInitPos = Vector3.zero;

    [SerializeField]
    [HideInInspector]
    private Vector3 mInitNormal = Vector3.right;

    [SerializeField]
    [HideInInspector]
    private Vector3 mInitUp = Vector3.up;

    [SerializeField]
    [HideInInspector]
    private TransitionToGroundData mDataToGround;

    [HideInInspector]
    [SerializeField]
    private float mCurrentDistanceFromWall;

    /// <summary>
    /// BHVBase.ModifyTraceIfNeeded reads this to skip surface clamping while the player drops.
    /// </summary>
    public bool IsDoingTransitionToInAir
    {
        get { return mDoTransitionToInAir;}
    }
    public override void SetTransitionData(TransitionData Data)
    {
        // The cast gives null for other data types, and EnterState would then fail when it reads
        // the data.
        mDataToGround = Data as TransitionToGroundData;
    }
    public TransitionToGroundData GetGroundData()
    {
        return mDataToGround;
    }
    /// <summary>
    /// While stuck, this reports the surface up and zero speed. During a drop it reports the last
    /// frame's displacement.
    /// </summary>
    public override void GetSpeedAndDirection(out Vector3 Direction, out float Speed)
    {
        Direction = mCurrentDirection;
        Speed = CurrentSpeed;
    }

    public override void EnterState()
    {
        base.EnterState();

        mCurrentDirection = mTransform.up;
        CurrentSpeed = 0f;
        mDoTransitionToInAir = false;
        mDataToGround.AnchorData.TriggerColorChanging();
        // A normal within the 0.75 dot band of up chooses the ground idle animation, one near down
        // chooses the ceiling idle, and anything else is treated as a wall, facing into it.
        // Arrival from ToSurface passes 0 instead of .15 as the first timing argument.
        if (Vector3.Dot(mDataToGround.AnchorData.TargetNormal, Vector3.up) > 0.75f)
        {
            if (mDataToGround.TransitionFrom == BehaviorList.ToSurface)
            {
                mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).PlayAnimation(AnimationType.Landing, AnimationType.IdleGround, mDataToGround.Direction, 0f, 0.15f);
            }
            else
            {
                mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).PlayAnimation(AnimationType.Landing, AnimationType.IdleGround, mDataToGround.Direction, .15f, 0.15f);
            }
        }
        else if (Vector3.Dot(mDataToGround.AnchorData.TargetNormal, Vector3.down) > 0.75f)
        {
            if (mDataToGround.TransitionFrom == BehaviorList.ToSurface)
            {
                mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).PlayAnimation(AnimationType.Landing, AnimationType.IdleCeiling, mDataToGround.Direction, 0f, 0.15f);
            }
            else
            {
                mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).PlayAnimation(AnimationType.Landing, AnimationType.IdleCeiling, mDataToGround.Direction, .15f, 0.15f);
            }
        }
        else
        {
            if (mDataToGround.TransitionFrom == BehaviorList.ToSurface)
            {
                mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).PlayAnimation(AnimationType.Landing, AnimationType.IdleWall, -mDataToGround.AnchorData.TargetNormal, 0f, 0.15f);
            }
            else
            {
                mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).PlayAnimation(AnimationType.Landing, AnimationType.IdleWall, -mDataToGround.AnchorData.TargetNormal, .15f, 0.15f);
            }
        }
        mOwner.myReboundSequenceValue = 0;
    }
    /// <summary>
    /// Exits the state.
    /// </summary>
    /// <param name="ToState">To state.</param>
    public override void ExitState(BehaviorList ToState)
    {
        base.ExitState(ToState);
        // GetGroundNormal, GetGroundPosition and DoTapAction dereference this field, so they fail
        // after exit. UpdateRotAndPos and SetGroundStartUpValues check for null.
        mDataToGround = null;
    }

    /// <summary>
    /// Sets the ground start up values.
    /// </summary>
    public void SetGroundStartUpValues()
    {
        // Applies the anchor pose at once, rather than easing as UpdateRotAndPos does.
        if(mDataToGround != null)
        {
            Quaternion Rot = Quaternion.identity;
            Rot.SetLookRotation(Vector3.forward,mDataToGround.AnchorData.TargetNormal);
            mOwner.SetPlayerRotation(Rot);
            mOwner.SetPlayerPosition(mDataToGround.AnchorData.GetAnchorPosition() + mDataToGround.AnchorData.TargetNormal * mOwner.myGroundOffset);
        }
    }

    /// <summary>
    /// Gets the ground normal.
    /// </summary>
    /// <returns>The ground normal.</returns>
    public Vector3 GetGroundNormal()
    {
        return mDataToGround.AnchorData.TargetNormal;
    }
    /// <summary>
    /// Gets the ground position.
    /// </summary>
    /// <returns>The ground position.</returns>
    public Vector3 GetGroundPosition()
    {
        return mDataToGround.AnchorData.GetAnchorPosition();
    }

    /// <summary>
    /// Dos the tap action.
    /// </summary>
    protected override void DoTapAction()
    {
        // Ignored during a drop or when BlueberryUtils rejects the normal.
        if(!mDoTransitionToInAir && BlueberryUtils.IsNormalIsDropable(mDataToGround.AnchorData.TargetNormal))
        {
			SoundManager.Instance.PlaySound2D("Unstick");
            InitTransitionToInAir();
        }
    }

    /// <summary>
    /// Chooses the drop distance, records the starting pose and computes a signed lift direction.
    /// On an upright wall whose normal is (1,0,0), transform.right is (0,-1,0), so -right·up is 1
    /// and the lift is up. Ceilings and floors use down.
    /// </summary>
    private void InitTransitionToInAir()
    {
        if (mDataToGround.AnchorData.GetPlatformElement() is TriangleElement)
        {
            if (Vector3.Dot(mDataToGround.AnchorData.TargetNormal, Vector3.up) > 0)
                mCurrentDistanceFromWall = myDistanceFromSurface45Up;
            else
                mCurrentDistanceFromWall = myDistanceFromSurface;
        }
        else
        {
            mCurrentDistanceFromWall = myDistanceFromSurface;
        }

        mTimer = 0f;
        mInitPos = mOwner.GetPlayerPosition();
        mInitNormal = mTransform.up;
        if (Vector3.Dot(mInitNormal, Vector3.right) > 0.5f)
        {
            mInitUp = Vector3.up * (Vector3.Dot(-mTransform.right, Vector3.up));
        }
        else if (Vector3.Dot(mInitNormal, Vector3.left) > 0.5f)
        {
            mInitUp = Vector3.up * (Vector3.Dot(mTransform.right, Vector3.up));
        }
        else
        {
            mInitUp = Vector3.down;
        }
        // Casts upward from halfway out along the normal. A hit at distance d scales the lift by 1
        // − clamp01(d / myMaxHeightReached); for example, with a maximum of 0.5 a hit at 0.2 gives
        // a factor of 0.6.
        Ray ray = new Ray(mOwner.GetPlayerPosition() + mInitNormal * myDistanceFromSurface/2f, Vector3.up);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, mInitUp.magnitude * (myMaxHeightReached + mOwner.myGroundOffset)))
        {
            mInitUp = mInitUp * (1f - Mathf.Clamp01(hit.distance / myMaxHeightReached));
        }
        Quaternion Rot = new Quaternion();
        Rot.SetLookRotation(Vector3.forward, Vector3.up);
        mOwner.SetPlayerRotation(Rot);
        PlayerAnimationController Anim = mOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation);
        if (Mathf.Abs(Vector3.Dot(mDataToGround.AnchorData.TargetNormal, Vector3.right)) > 0.5f)
        {
            if (!Anim.IsLookingLeft)
            {
                Anim.PlayAnimation("ReleaseWallRightUp", "Fall", 0f, 0.15f);
            }
            else
            {
                Anim.PlayAnimation("ReleaseWallLeftUp", "Fall", 0f, 0.15f);
            }
        }
        else
        {
            if (!Anim.IsLookingLeft)
            {
                Anim.PlayAnimation("ReleaseCeilingRight", "Fall", 0f, 0.15f);
            }
            else
            {
                Anim.PlayAnimation("ReleaseCeilingLeft", "Fall", 0f, 0.15f);
            }
        }
        // The flag is set last, after the pose and animation, so UpdateBehavior starts the drop on
        // the next update.
        mDoTransitionToInAir = true;
    }

    /// <summary>
    /// Progress runs from 0 to 1 over myDropFromWallDuration. Lift is
    /// sin(π·progress)·myMaxHeightReached: with a duration of 0.5 and a timer of 0.25 the progress
    /// is 0.5 and the lift is at its peak, and it returns to about 0 at the end. The outward offset
    /// grows linearly, and lift applies only on walls.
    /// </summary>
    private void UpdateTransitionToInAir()
    {
        mTimer += Time.deltaTime;
        float Progress = Mathf.Clamp01(mTimer / myDropFromWallDuration);
        float Height = Mathf.Sin(Mathf.PI * Progress) * myMaxHeightReached;
        Vector3 TargetPos = mInitPos + mInitNormal * mCurrentDistanceFromWall * Progress;
        if (Mathf.Abs(Vector3.Dot(mInitNormal, Vector3.right)) > 0.5f)
        {
            TargetPos += Height * mInitUp;
        }
        Vector3 DeltaPos = TargetPos - mOwner.GetPlayerPosition();
        mCurrentDirection = DeltaPos.normalized;
        // The per-frame displacement becomes the reported speed, clamped by CurrentSpeed to the
        // owner's maximum.
        CurrentSpeed = DeltaPos.magnitude;
        mOwner.SetPlayerPosition(TargetPos);
        if(ProjectConfig.IsDebugActive)
        {
            if (Vector3.Dot(mInitNormal, Vector3.right) > 0)
            {
                Debug.DrawLine(mOwner.GetPlayerPosition(), mOwner.GetPlayerPosition() + BlueberryUtils.RotateVector2d(-mInitNormal, -45f) * mOwner.myGravity / 2f, Color.magenta);
                Debug.DrawLine(mOwner.GetPlayerPosition(), mOwner.GetPlayerPosition() + mInitNormal, Color.white);
            }
            else
            {
                Debug.DrawLine(mOwner.GetPlayerPosition(), mOwner.GetPlayerPosition() + BlueberryUtils.RotateVector2d(-mInitNormal, 45f) * mOwner.myGravity / 2f, Color.magenta);
                Debug.DrawLine(mOwner.GetPlayerPosition(), mOwner.GetPlayerPosition() + -mInitNormal, Color.black);
            }
        }
        if (Progress >= 1)
        {
            TransitionData Data = new TransitionToInAirData(Vector3.down, myDropInAirEntrySpeed);
            mOwner.SwitchBehavior(BehaviorList.InAir, Data);
        }
    }

    /// <summary>
    /// Updates the behavior.
    /// </summary>
    public override void UpdateBehavior()
    {
        // Input runs first and may start a drop or switch state. During the outro the player keeps
        // settling onto the anchor even mid-drop.
        base.UpdateBehavior();
        if (mOwner.IsLevelOutroStarted)
        {
            UpdateRotAndPos();
        }
        else if (mDoTransitionToInAir)
        {
            UpdateTransitionToInAir();
        }
        else
            UpdateRotAndPos();
    }
    /// <summary>
    /// Each update closes a fixed fraction of the gap: with strength 0.25 a gap of 1 becomes 0.75,
    /// then 0.5625.
    /// </summary>
    private void UpdateRotAndPos()
    {
        if (mDataToGround != null)
        {
            Quaternion Rot = Quaternion.identity;
            Rot.SetLookRotation(Vector3.forward, mDataToGround.AnchorData.TargetNormal);
            mOwner.SetPlayerRotation(Quaternion.Slerp(mOwner.GetPlayerRotation(), Rot,myGroundSlerpStrength));
            mOwner.SetPlayerPosition(Vector3.Lerp(mOwner.GetPlayerPosition(), mDataToGround.AnchorData.GetAnchorPosition() + mDataToGround.AnchorData.TargetNormal * mOwner.myGroundOffset, myGroundSlerpStrength));
        }
    }
}
