using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player: owns the behaviour state machine (BHV* and Transition* components, one of them
/// enabled and updated each frame by GameController), the sub-controllers (animation, tongue,
/// colour), the eaten bugs, the tuning values and the level's end: touching the object named
/// "EndTrigger" starts the outro, then the score screen.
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
    /// <summary>
    /// Length the rope eases to once latched on a pendulum hook, when the tongue is longer.
    /// </summary>
    public float myPendulumRopeLength = 4.5f;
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
    public int BugCount { get { return mEatenBugs.Count; } }
    public int BigBugCount { get { return mJuicyBug != null ? 1 : 0; } }
    #endregion

    private BHVBase[] mBehaviors;
    private readonly Component[] mControllers = new Component[3];
    private readonly List<BugElement> mEatenBugs = new List<BugElement>();
    private BigJuicyBugElement mJuicyBug;
    private Vector3 mSpawnPosition;
    private Quaternion mSpawnRotation;
    private string mEndingAnimation;
    private bool mIsScoreShown;
    private bool mIsPaused;

    /// <summary>
    /// Registers before the behaviours start, as they take their owner from GameController.
    /// </summary>
    void Awake()
    {
        GameController.Instance.Player = this;
        GameController.Instance.PlayerTransform = transform;
        // In BehaviorList order.
        mBehaviors = new BHVBase[] { null, GetComponent<BHVGrounded>(), GetComponent<BHVInAir>(), GetComponent<BHVPendulum>(),
            GetComponent<BHVRebound>(), GetComponent<BHVSlide>(), GetComponent<TransitionToPendulum>(), GetComponent<TransitionToSurface>() };
    }

    /// <summary>
    /// Called once the level is loaded: the loaded position is the spawn point, and the player drops
    /// from it.
    /// </summary>
    public void Spawn()
    {
        mSpawnPosition = transform.position;
        mSpawnRotation = transform.rotation;
        myZOrder = mSpawnPosition.z;
        ColorManager.Instance.SetPlayerMaterial(mySkinnedRenderer.material);
        SwitchBehavior(BehaviorList.InAir, new TransitionToInAirData(Vector3.down, 0f));
    }

    /// <summary>
    /// Back to the spawn point with nothing eaten and the controllers reset, for a restart.
    /// </summary>
    public void ResetPlayer()
    {
        while (BugCount + BigBugCount > 0)
        {
            ReleaseAnykindOfBug(true);
        }
        IsLevelOutroStarted = IsLevelIntroFinished = SkipEndAnimation = mIsScoreShown = mIsPaused = false;
        GetController<TongueController>(PlayerControllerList.Tongue).Reset();
        GetController<PlayerAnimationController>(PlayerControllerList.Animation).Reset();
        GetController<PlayerColorController>(PlayerControllerList.Color).Reset();
        SetPlayerVisible(true);
        transform.position = mSpawnPosition;
        transform.rotation = mSpawnRotation;
        Time.timeScale = 1f;
        SwitchBehavior(BehaviorList.InAir, new TransitionToInAirData(Vector3.down, 0f));
    }

    /// <summary>
    /// One frame: the current behaviour, then the outro once the level is over.
    /// </summary>
    public void UpdateController()
    {
        if (mIsPaused)
        {
            return;
        }
        GetCurrentBehavior().UpdateBehavior();
        // The score screen comes when the ending clip is over, or at once on a tap.
        if (IsLevelOutroStarted && !mIsScoreShown && (SkipEndAnimation || !GetController<PlayerAnimationController>(PlayerControllerList.Animation).AnimationContainer.IsPlaying(mEndingAnimation)))
        {
            mIsScoreShown = true;
            ScreenManager.Instance.SwitchScreen("ScoreScreen");
        }
    }

    public void OnTriggerEnter(Collider Other)
    {
        if (Other.name == "EndTrigger" && !IsLevelOutroStarted)
        {
            StartOutro();
        }
    }

    /// <summary>
    /// The level is won: the clock stops, the ending clip plays, the bars come in and the camera
    /// zooms on the player.
    /// </summary>
    private void StartOutro()
    {
        PlayerAnimationController animation = GetController<PlayerAnimationController>(PlayerControllerList.Animation);
        mEndingAnimation = "EndingEasyRight";
        if (Profile.Instance.GetGameMode() != GameMode.Easy)
        {
            // The clip of the surface the player stands on, in the way it faces.
            float up = Vector3.Dot(transform.up, Vector3.up);
            mEndingAnimation = (up > 0.75f ? "EndingGround" : up < -0.75f ? "EndingCeiling" : "EndingWall") + (animation.IsLookingLeft ? "Left" : "Right") + (Mathf.Abs(up) > 0.75f ? "" : "Up");
        }
        animation.StopTongueAnimation();
        animation.AnimationContainer.CrossFade(mEndingAnimation, 0.15f);
        GetController<TongueController>(PlayerControllerList.Tongue).ClearTongue();
        IsLevelOutroStarted = true;
        ScoreManager.Instance.StopTimer();
        GameController.Instance.GameCamera.SwitchCamTo(Cam.Outro);
        GameController.Instance.CinematicPlaneController.StartIntro();
    }

    public T GetController<T>(PlayerControllerList Controller) where T : Component
    {
        Component controller = mControllers[(int)Controller];
        if (controller == null)
        {
            mControllers[(int)Controller] = controller = GetComponentInChildren<T>();
        }
        return (T)controller;
    }

    public BHVBase GetCurrentBehavior()
    {
        return mBehaviors[(int)myCurrentBehavior];
    }

    /// <summary>
    /// Leaves the current behaviour for NewBehavior, handing it Data. Leaving a rope for the air
    /// slows time down for a moment; any other switch ends that.
    /// </summary>
    public void SwitchBehavior(BehaviorList NewBehavior, TransitionData Data)
    {
        BehaviorList previous = myCurrentBehavior;
        BHVBase current = GetCurrentBehavior();
        Data.TransitionFrom = previous;
        if (current != null)
        {
            current.ExitState(NewBehavior);
            current.enabled = false;
        }
        myCurrentBehavior = NewBehavior;
        current = GetCurrentBehavior();
        current.SetTransitionData(Data);
        current.enabled = true;
        current.EnterState();
        GetComponent<LeapOfFateEffectController>().InitLeapOfFate(NewBehavior == BehaviorList.InAir &&
            (previous == BehaviorList.Pendulum || previous == BehaviorList.ToPendulum || previous == BehaviorList.ToSurface));
    }

    /// <summary>
    /// Called when the tongue latches: a pendulum hook (or a flying bug) gives a swing, any other
    /// target (a surface, a slingshot hook, a resting bug) a pull toward it.
    /// </summary>
    public void ApplyTongueTransition(string ObjectTag, Vector3 Normal)
    {
        AnchorData anchor = GetController<TongueController>(PlayerControllerList.Tongue).mTargetAnchor.Clone();
        Vector3 direction;
        float speed;
        GetCurrentBehavior().GetSpeedAndDirection(out direction, out speed);
        HookPointElement hook = ObjectTag == "Groundable" ? null : anchor.GetHook();
        if (hook != null)
        {
            hook.HookingStart();
        }
        if (hook != null && !hook.IsSlingShotable())
        {
            TransitionToPendulumData data = new TransitionToPendulumData(direction, speed);
            data.AnchorData = anchor;
            data.CurrentPendulumRopeLength = Vector3.Distance(anchor.GetAnchorPosition(), GetPlayerPosition());
            data.WantedPendulumRopeLength = Mathf.Min(data.CurrentPendulumRopeLength, myPendulumRopeLength);
            data.GroundedInitPosition = GetPlayerPosition();
            if (myCurrentBehavior == BehaviorList.Grounded)
            {
                data.GroundedInitNormal = ((BHVGrounded)GetCurrentBehavior()).GetGroundNormal();
            }
            SwitchBehavior(BehaviorList.ToPendulum, data);
        }
        else
        {
            TransitionToGroundData data = new TransitionToGroundData(direction, speed);
            data.AnchorData = anchor;
            SwitchBehavior(BehaviorList.ToSurface, data);
        }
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

    /// <summary>
    /// Velocity cut down to myMaxSpeed; Speed is its length.
    /// </summary>
    public Vector3 ClampVelocity(Vector3 Velocity, out float Speed)
    {
        Speed = Mathf.Min(Velocity.magnitude, myMaxSpeed);
        return Velocity.normalized * Speed;
    }

    /// <summary>
    /// The intro is over: taps and swipes are read from now on, and the bars leave, showing the
    /// buttons.
    /// </summary>
    public void ActivatePlayerControl()
    {
        IsPlayerControlActivated = IsLevelIntroFinished = true;
        GameController.Instance.CinematicPlaneController.StartOutro(true);
    }

    public void DeactivatePlayerControl()
    {
        IsPlayerControlActivated = false;
    }

    public void ActivateColliders(bool Active)
    {
        foreach (Collider collider in GetComponentsInChildren<Collider>())
        {
            collider.enabled = Active;
        }
    }

    public void SetPlayerVisible(bool Visible)
    {
        mySkinnedRenderer.enabled = myBandennaRenderer.enabled = Visible;
        foreach (SkinnedMeshRenderer renderer in myPikeRenderers)
        {
            renderer.enabled = Visible;
        }
    }

    /// <summary>
    /// While paused (the kata), neither the behaviours nor the outro run.
    /// </summary>
    public void OnGamePause(bool Paused)
    {
        mIsPaused = Paused;
    }

    public bool IsJuicyBugInMouth()
    {
        return mJuicyBug != null;
    }

    /// <summary>
    /// Eats the bug: it leaves the level until released, and counts for the score.
    /// </summary>
    public bool TrapBug(BugElement Bug)
    {
        if (IsLevelOutroStarted || mEatenBugs.Contains(Bug))
        {
            return false;
        }
        mEatenBugs.Add(Bug);
        Swallow(Bug);
        return true;
    }

    /// <summary>
    /// The big juicy bug stays in the mouth (no tongue until it is spat); one at a time.
    /// </summary>
    public bool TrapJuicyBug(BigJuicyBugElement Bug)
    {
        if (IsLevelOutroStarted || mJuicyBug != null)
        {
            return false;
        }
        mJuicyBug = Bug;
        myBigBugInMouth.gameObject.SetActiveRecursively(true);
        Swallow(Bug);
        return true;
    }

    private void Swallow(BugElement Bug)
    {
        Bug.gameObject.SetActiveRecursively(false);
        MultipleTriggers achievement = AchievementManager.Instance.Get<MultipleTriggers>("bugfighterace");
        achievement.Trigger();
        achievement.ReportProgress();
        ReleaseBugButton.Instance.UpdateBugButton(IsJuicyBugInMouth(), BugCount + BigBugCount);
    }

    /// <summary>
    /// Spits the big juicy bug, else the last bug eaten: it flies back home from the mouth.
    /// </summary>
    public void ReleaseAnykindOfBug(bool IsForced)
    {
        BugElement bug = mJuicyBug;
        if (bug != null)
        {
            mJuicyBug = null;
            myBigBugInMouth.gameObject.SetActiveRecursively(false);
        }
        else if (mEatenBugs.Count > 0)
        {
            bug = mEatenBugs[mEatenBugs.Count - 1];
            mEatenBugs.Remove(bug);
        }
        else
        {
            return;
        }
        bug.transform.position = GetPlayerPosition();
        bug.gameObject.SetActiveRecursively(true);
        bug.ReturnHomeBug();
        GetController<PlayerAnimationController>(PlayerControllerList.Animation).AddSpitAnimation();
        ReleaseBugButton.Instance.UpdateBugButton(IsJuicyBugInMouth(), BugCount + BigBugCount);
    }

    /// <summary>
    /// A hazard restarts the level.
    /// </summary>
    public void EnterDangerTrigger()
    {
        if (!IsLevelOutroStarted)
        {
            GameController.Instance.ResetLevel();
        }
    }

    /// <summary>
    /// Star sparkles follow the player for a second.
    /// </summary>
    public void DisplayStarTrail()
    {
        GameObject trail = (GameObject)Instantiate(Resources.Load("GameElements/StarParticles"), transform.position, Quaternion.identity);
        trail.transform.parent = transform;
        Destroy(trail, 1f);
    }
}
