using UnityEngine;

/// <summary>
/// The player: owns the behaviour state machine (BHV* and Transition* components), the
/// sub-controllers (animation, tongue, colour), the caught bugs and the tuning values.
/// Declared from its callers; the methods have no behaviour yet.
/// </summary>
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Depth (z) of the player's plane; tongue rays and tutorial sprites are placed on it.
    /// </summary>
    public static float myZOrder;

    #region Tuning
    public float myMaxSpeed;
    /// <summary>
    /// Negative: it is applied as myGravity * Vector3.up.
    /// </summary>
    public float myGravity;
    public float myGroundOffset;
    public float myHardSurfaceFloorReboundRatio;
    public float myHardSurfaceReboundRatio;
    public float myMinimalSpeedForRebound;
    public float myMinimalSpeedForReboundWithBigBugInMouth;
    public float myMinimalReleaseDuringTransitionDelay;
    public float myMinimalReachDuration;
    public float myTongueLength;
    public float myTongueSpeed;
    public bool myTongueHitStars;
    public float myTongueWithCameleonInitSpeed;
    public float myTongueWithCameleonMaxSpeed;
    public float myReboundImpulseBonus;
    public int myReboundSequenceCount;
    public bool myPendulumUseInternalSpeed;
    public float myPendulumSlerpRopeLength;
    public float myPendulumSlerpRotationSpeed;
    public float myPendulumMinAnimSpeed;
    public float myPendulumMaxAnimSpeed;
    public float myPendulumMinFastAnimTreshold;
    public float myPendulumMaxFastAnimTreshold;
    public float myPendulumSwitchTriggerSpeed;
    public float myPendulumSwitchMinAnimSpeed;
    public float myPendulumSwitchMaxAnimSpeed;
    public bool myPendulumPushingAlwaysAvailable;
    public float myPendulumPushingBaseValue;
    public float myPendulumPushingGradientMaxSpeed;
    public float myPendulumPushingMaxVelocity;
    public float myPendulumPushingBestAngle;
    public float myPendulumPushingOpportunityAngle;
    public float myPendulumPushingDuration;
    #endregion

    #region Parts of the player model
    public Collider myHeadCollider;
    public ParticleEmitter mySnowFlakeEmitter;
    public SkinnedMeshRenderer mySkinnedRenderer;
    public SkinnedMeshRenderer[] myPikeRenderers;
    public Renderer myBandennaRenderer;
    public Transform myBandennaTransform;
    public Transform myBigBugInMouth;
    #endregion

    #region State
    public BehaviorList myCurrentBehavior = BehaviorList.None;
    public OctogonalDirection myReboundDirection = OctogonalDirection.None;
    public int myReboundSequenceValue;
    public bool mIsNeedToFlipBandenna;
    public bool SkipEndAnimation;
    public int mTongueThrow;
    public int mTongueRelease;
    public int mResetCount;

    public bool IsLevelIntroFinished { get; set; }
    public bool IsLevelOutroStarted { get; set; }
    public bool IsPlayerControlActivated { get; private set; }
    public int BugCount { get; private set; }
    public int BigBugCount { get; private set; }
    #endregion

    public T GetController<T>(PlayerControllerList Controller) where T : Component
    {
        return null;
    }

    public BHVBase GetCurrentBehavior()
    {
        return null;
    }

    /// <summary>
    /// Leaves the current behaviour for NewBehavior, handing it Data.
    /// </summary>
    public void SwitchBehavior(BehaviorList NewBehavior, TransitionData Data)
    {
    }

    /// <summary>
    /// Called when the tongue latches: the tag and normal of the target decide the next behaviour.
    /// </summary>
    public void ApplyTongueTransition(string ObjectTag, Vector3 Normal)
    {
    }

    public Vector3 GetPlayerPosition()
    {
        return transform.position;
    }

    public void SetPlayerPosition(Vector3 Position)
    {
        transform.position = Position;
    }

    public Quaternion GetPlayerRotation()
    {
        return transform.rotation;
    }

    public void SetPlayerRotation(Quaternion Rotation)
    {
        transform.rotation = Rotation;
    }

    public Vector3 ClampVelocity(Vector3 Velocity, out float Speed)
    {
        Speed = Velocity.magnitude;
        return Velocity;
    }

    public void ActivatePlayerControl()
    {
    }

    public void DeactivatePlayerControl()
    {
    }

    public void ActivateColliders(bool Active)
    {
    }

    public void SetPlayerVisible(bool Visible)
    {
    }

    public void OnGamePause(bool Paused)
    {
    }

    public bool IsJuicyBugInMouth()
    {
        return false;
    }

    public bool TrapBug(BugElement Bug)
    {
        return false;
    }

    public bool TrapJuicyBug(BigJuicyBugElement Bug)
    {
        return false;
    }

    public void ReleaseAnykindOfBug(bool IsForced)
    {
    }

    public void EnterDangerTrigger()
    {
    }

    public void DisplayStarTrail()
    {
    }
}
