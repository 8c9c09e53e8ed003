/*
 * Runs the shared logic of player state behaviours. Each behaviour is a component that disables
 * itself in Start and is driven through EnterState, UpdateBehavior and ExitState. UpdateBehavior
 * records a one-finger swipe into static fields that every behaviour shares, classifies it as a
 * tap or a trace, and passes it to the virtual DoTapAction or DoTraceAction. Pausing, loss of
 * player control or handling an input clears that shared gesture. ClearZone and SweepZone cast
 * rays to find platforms, and WillLand with LandOnSurface decide whether an impact leads to the
 * Grounded, Slide or Rebound state.
 */
using UnityEngine;

/// <summary>
/// Used by State behaviors to manipulate behavior like any other Unity Component
/// </summary>
public abstract class BHVBase : MonoBehaviour
{	
	#region PRIVATE MEMBERS

	/// <summary>
	/// Assigned in Start from GameController.Instance.Player. The CurrentSpeed setter reads it, so
	/// speed must not be set before Start has run.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected PlayerController mOwner;

	/// <summary>
	/// Set by ExitState and cleared by EnterState; while it is set, UpdateBehavior ignores a
	/// finished gesture.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	protected bool mIsExiting;

    /// <summary>
    /// Written only through CurrentSpeed, so it stays between 0 and the owner's myMaxSpeed.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private float mCurrentSpeed;

	[HideInInspector]
	[SerializeField]
	protected Transform mTransform;

	/// <summary>
	/// Defaults to world right; subclasses report it through GetSpeedAndDirection.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected Vector3 mCurrentDirection = Vector3.right;
	#endregion

	#region PUBLIC MEMBERS
	/// <summary>
	/// The setter clamps the value: with myMaxSpeed 10, assigning 12 stores 10 and assigning -3
	/// stores 0.
	/// </summary>
	protected float CurrentSpeed
    {
        get 
        {
            return mCurrentSpeed; 
        }
		set
		{
            mCurrentSpeed = Mathf.Clamp(value,0f,mOwner.myMaxSpeed);
		}
    }

	/// <summary>
	/// Gets the speed and direction.
	/// </summary>
	/// <param name="Direction">Direction.</param>
	/// <param name="Speed">Speed.</param>
	public abstract void GetSpeedAndDirection(out Vector3 Direction,out float Speed);
	#endregion

	#region INPUT CONTROL MEMBERS (SHOULD BE IN A CONTROLLER)


	/// <summary>
	/// These statics hold a single gesture for all instances, so whichever behaviour is active
	/// reads the swipe. This flag is true between a touch's Began and Ended phases.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private static bool mLineRecording = false;

	[HideInInspector]
	[SerializeField]
	private static Vector3 mLineEndPos = Vector3.zero;

	[SerializeField]
	[HideInInspector]
	private static Vector3 mLineStartPos = Vector3.zero;

	[HideInInspector]
	[SerializeField]
	private static bool mIsTraceReady = false;

	/// <summary>
	/// Holds end minus start in screen coordinates. ModifyTraceIfNeeded later normalizes it and may
	/// project it before it goes to LaunchTongue.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private static Vector3 mTraceSaved = Vector3.zero;

	/// <summary>
	/// Set by ResetLineRecordingInfos and cleared in UpdateBehavior right after
	/// UpdateInputRecording, so a touch that begins during the first recording pass after a reset
	/// is not recorded.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private static bool mIsResetThisFrame = false;

	[HideInInspector]
	[SerializeField]
	private static Vector2 mTouchPosition = Vector2.zero;
	#endregion


	/// <summary>
	/// Sets the transition data.
	/// </summary>
	/// <param name="Data">Data.</param>
	public virtual void SetTransitionData(TransitionData Data)
	{

	}
    /// <summary>
    /// Caches the transform and owner, then disables the component, so Unity's per-frame messages
    /// on it stop.
    /// </summary>
    public virtual void Start()
	{
		mTransform = transform;
		mOwner = GameController.Instance.Player;
		this.enabled=false;
	}
    public virtual void EnterState()
	{
		mIsExiting = false;
	}
	/// <summary>
	/// Exits the state.
	/// </summary>
	/// <param name="ToState">To state.</param>
    public virtual void ExitState(BehaviorList ToState)
	{
		mIsExiting = true;
	}

	/// <summary>
	/// Updates the behavior.
	/// </summary>
	public virtual void UpdateBehavior()
	{
		// A pause, or inactive player control, discards any gesture in progress, so a swipe cannot
		// fire after play resumes. If the trace guard below fails, nothing resets and the ready
		// trace is checked again on the next update.
		if(!PauseManager.Instance.IsGamePaused())
		{
			if(mOwner.IsPlayerControlActivated)
			{
				UpdateInputRecording();
				mIsResetThisFrame = false;
				if(mIsTraceReady && !mIsExiting)
				{
					switch(InterpretInput())
					{
						case InputRecorded.Trace:
						{
							if(!mOwner.IsLevelOutroStarted && !mOwner.IsJuicyBugInMouth())
							{
                                // The trace is normalized and clamped before the tongue is
                                // launched with it; the gesture is then cleared so it fires once.
                                ModifyTraceIfNeeded();
								DoTraceAction();

								ScoreManager.Instance.StartTimer();
								ResetLineRecordingInfos();
							}
						}break;
						case InputRecorded.Tap:
						{
							if(!mOwner.IsLevelOutroStarted)
							{
								DoTapAction();
								ResetLineRecordingInfos();
							}
							else if(mOwner.IsLevelOutroStarted)
							{
								// During the level outro a tap only sets SkipEndAnimation.
								mOwner.SkipEndAnimation = true;
								ResetLineRecordingInfos();
							}
						}break;
					}
				}	
			}
			else
			{
				ResetLineRecordingInfos();
			}
		}
		else
		{
			ResetLineRecordingInfos();
		}
	}
    /// <summary>
    /// Normalizes the trace. While grounded (and not mid-drop) or sliding, a trace with dot ≤ 0
    /// against the surface normal is projected onto the surface tangent Cross(normal, forward).
    /// Example: normal (0,1,0) gives tangent (1,0,0); trace (0.6,-0.8) has dot -0.8, projects to
    /// (0.6,0,0) and normalizes to (1,0,0). A trace exactly opposite the normal projects to zero,
    /// and normalizing a zero vector leaves it zero.
    /// </summary>
    protected void ModifyTraceIfNeeded()
    {
        // The tongue can't be shot in the wrong direction when on wall and ceiling
        mTraceSaved.Normalize();
        if(this is BHVGrounded)
        {
            BHVGrounded BHV = this as BHVGrounded;
            if(!BHV.IsDoingTransitionToInAir)
            {
                TransitionToGroundData Data = BHV.GetGroundData();
                if(Vector3.Dot(mTraceSaved, Data.AnchorData.TargetNormal) <= 0)
                {
                    Vector3 Dir = Vector3.Cross(Data.AnchorData.TargetNormal, Vector3.forward);
                    mTraceSaved = Vector3.Project(mTraceSaved, Dir);
                    mTraceSaved.Normalize();
                }
            }
        }
        else if(this is BHVSlide)
        {
            Vector3 Normal = (this as BHVSlide).GetGroundNormal();
            if(Vector3.Dot(mTraceSaved, Normal) <= 0)
            {
                Vector3 Dir = Vector3.Cross(Normal, Vector3.forward);
                mTraceSaved = Vector3.Project(mTraceSaved, Dir);
                mTraceSaved.Normalize();
            }
        }
    }
	/// <summary>
	/// Clears the zone.
	/// </summary>
	/// <param name="CenterPos">Center position.</param>
	/// <param name="Direction">Direction.</param>
	/// <param name="Length">Length.</param>
	/// <param name="Hit">Hit.</param>
    protected bool ClearZone(Vector3 CenterPos,Vector3 Direction,float Length, out RaycastHit Hit)
	{
		return ClearZone(CenterPos,Direction,Length,Length, out Hit);
	}

	/// <summary>
	/// Clears the zone.
	/// </summary>
	/// <returns><c>true</c>, if zone was cleared, <c>false</c> otherwise.</returns>
	/// <param name="CenterPos">Center position.</param>
	/// <param name="Direction">Direction.</param>
	/// <param name="DirLength">Dir length.</param>
	/// <param name="SideLength">Side length.</param>
	/// <param name="Hit">Hit.</param>
    protected bool ClearZone(Vector3 CenterPos,Vector3 Direction,float DirLength,float SideLength, out RaycastHit Hit)
    {       
        Ray Front = new Ray(CenterPos, Direction);
        Ray Right = new Ray(CenterPos, Vector3.Cross(Direction, Vector3.forward));
        Ray Left = new Ray(CenterPos, Vector3.Cross(Direction, -Vector3.forward));
    	if(ProjectConfig.IsDebugActive)
        {
            Debug.DrawLine(CenterPos, CenterPos + Front.direction * DirLength, Color.blue);
            Debug.DrawLine(CenterPos, CenterPos + Right.direction * SideLength, Color.green);
            Debug.DrawLine(CenterPos, CenterPos + Left.direction * SideLength, Color.green);
    	}
        if (BlueberryUtils.RaycastAllForPlatform(Front, out Hit, DirLength))
        {
           if(Vector3.Dot(Hit.normal , Direction) < 0)
               return true;
        }
        if (BlueberryUtils.RaycastAllForPlatform(Right, out Hit, SideLength))
        {
            if(Vector3.Dot(Hit.normal , Direction) < 0)
               return true;
        }
        if (BlueberryUtils.RaycastAllForPlatform(Left, out Hit, SideLength))
        {
            if(Vector3.Dot(Hit.normal , Direction) < 0)
               return true;
        }
        return false;
    }

	/// <summary>
	/// Sweeps the zone.
	/// </summary>
	/// <param name="InitPos">Init position.</param>
	/// <param name="EndPos">End position.</param>
	/// <param name="Hit">Hit.</param>
    protected bool SweepZone(Vector3 InitPos, Vector3 EndPos, out RaycastHit Hit)
    {
		// Discards which ray hit.
		RayID RayId;
        return SweepZone(InitPos, EndPos, out Hit, out RayId);
    }

	/// <summary>
	/// Sweeps the zone.
	/// </summary>
	/// <returns><c>true</c>, if zone was swept, <c>false</c> otherwise.</returns>
	/// <param name="InitPos">Init position.</param>
	/// <param name="EndPos">End position.</param>
	/// <param name="Hit">Hit.</param>
	/// <param name="RayId">Ray identifier.</param>
    protected bool SweepZone(Vector3 InitPos, Vector3 EndPos, out RaycastHit Hit,out RayID RayId)
    {
        RayId = RayID.Middle;
        Vector3 Direction = (EndPos - InitPos).normalized;
        Ray Top;
        Ray Bottom;
        Ray Middle;
        float Length = Vector3.Distance(EndPos,InitPos);
        if(Vector3.Dot(Direction,Vector3.right) < 0)
        {
            Top = new Ray(InitPos + Vector3.Cross(Direction, Vector3.forward) * mOwner.myGroundOffset, Direction);
            Bottom = new Ray(InitPos + Vector3.Cross(Direction, -Vector3.forward) * mOwner.myGroundOffset, Direction);
        }
        else
        {
            Top = new Ray(InitPos + Vector3.Cross(Direction, -Vector3.forward) * mOwner.myGroundOffset, Direction);
            Bottom = new Ray(InitPos + Vector3.Cross(Direction, Vector3.forward) * mOwner.myGroundOffset, Direction);
        }
        Middle = new Ray(InitPos, Direction);
        if(ProjectConfig.IsDebugActive)
        {
            Debug.DrawLine(Top.origin, Top.origin + Top.direction * Length, Color.blue);
            Debug.DrawLine(Bottom.origin, Bottom.origin + Bottom.direction * Length, Color.cyan);
            Debug.DrawLine(Middle.origin, Middle.origin + Middle.direction * Length, Color.white);
        }
        if (Physics.Raycast(Middle, out Hit, Length) && Hit.transform.tag == "Groundable")
        {
			RayId = RayID.Middle;
            return true;
        }
        if (Physics.Raycast(Top, out Hit, Length) && Hit.transform.tag == "Groundable")
        {
			RayId = RayID.Top;
            return true;
        }
        if (Physics.Raycast(Bottom, out Hit, Length) && Hit.transform.tag == "Groundable")
        {
			RayId = RayID.Bottom;
            return true;
        }
        return false;
    }

	/// <summary>
	/// Acts only after the intro. It counts the throw and launches the tongue along the saved
	/// trace. If the current behaviour is not InAir, Grounded or Slide, the player switches to
	/// InAir and keeps that behaviour's speed and direction.
	/// </summary>
	protected virtual void DoTraceAction()
	{
		if(mOwner.IsLevelIntroFinished)
		{
            mOwner.mTongueThrow++;
            mOwner.GetController<TongueController>(PlayerControllerList.Tongue).LaunchTongue(mTraceSaved);
            if (mOwner.myCurrentBehavior != BehaviorList.InAir && mOwner.myCurrentBehavior != BehaviorList.Grounded
                && mOwner.myCurrentBehavior != BehaviorList.Slide)
            {
                float Speed;
                Vector3 Direction;
                mOwner.GetCurrentBehavior().GetSpeedAndDirection(out Direction, out Speed);
                TransitionToInAirData TransitionData = new TransitionToInAirData(Direction, Speed);
                mOwner.SwitchBehavior(BehaviorList.InAir, TransitionData);
            }
		}
	}
	
	protected virtual void DoTapAction()
	{

	}

    /// <summary>
    /// Decides whether an impact sticks; Speed is a copy, so scaling it here does not affect the
    /// caller. Sticky surfaces always land. Floor and porous surfaces land only on a near-flat
    /// floor (normal·up &gt; 0.95) when the scaled speed is below the rebound minimum, which has
    /// its own threshold when a juicy bug is in the mouth. Example: ratio 0.5, speed 8 and minimum
    /// 5 give 4 &lt; 5, so the player lands. Any other surface type returns false.
    /// </summary>
    protected bool WillLand(AnchorData Anchor,Vector3 EntryVec,float Speed)
    {
        if(Anchor.GetSurfaceType() == PlatformSurfaceType.StickySurface)
        {
            return true;
        }
        else if(Anchor.GetSurfaceType() == PlatformSurfaceType.FloorSurface || Anchor.GetSurfaceType() == PlatformSurfaceType.PorousSurface)
        {
            
            if(Vector3.Dot(Anchor.TargetNormal , Vector3.up) > 0.95f)
                Speed *= mOwner.myHardSurfaceFloorReboundRatio;
            else
                Speed *= mOwner.myHardSurfaceReboundRatio;
            
            if(Vector3.Dot(Anchor.TargetNormal , Vector3.up) > 0.95f )
            {
                if((!mOwner.IsJuicyBugInMouth() && Speed < mOwner.myMinimalSpeedForRebound) 
                   || (mOwner.IsJuicyBugInMouth() && Speed < mOwner.myMinimalSpeedForReboundWithBigBugInMouth))
                    return true;
            }
            return false;
        }
        else if(Anchor.GetSurfaceType() == PlatformSurfaceType.IcySurface)
        {
            // On ice, a fast impact on a flat floor falls through to the checks below. A straight
            // drop has entry (0,-1) against -normal (0,-1), a dot of 1 > 0.9, so it rebounds; a
            // shallow entry lands, which LandOnSurface turns into a slide.
            if(Vector3.Dot(Anchor.TargetNormal, Vector3.up) > 0.95f)
            {
                Speed *= mOwner.myHardSurfaceFloorReboundRatio;
                if((!mOwner.IsJuicyBugInMouth() && Speed < mOwner.myMinimalSpeedForRebound) 
                   || (mOwner.IsJuicyBugInMouth() && Speed < mOwner.myMinimalSpeedForReboundWithBigBugInMouth))
                    return true;
            }
            if(Vector3.Dot(Anchor.TargetNormal, Vector3.up) <= 0)
                return false;
            if(Anchor.GetPlatformElement() is TriangleElement)
            {
                return true;
            }
            else
            {
                if(Vector3.Dot(-Anchor.TargetNormal , EntryVec) > 0.9f)
                    return false;
            }
            return true;
        }
        return false;

    }

	/// <summary>
	/// Lands the on surface.
	/// </summary>
	/// <param name="Anchor">Anchor.</param>
	/// <param name="EntryVec">Entry vec.</param>
    protected void LandOnSurface(AnchorData Anchor,Vector3 EntryVec,float Speed)
    {
        // Snaps the player onto the anchor, offset along the normal, before deciding between
        // landing and rebounding.
        mOwner.SetPlayerPosition(Anchor.GetAnchorPosition() + Anchor.TargetNormal * mOwner.myGroundOffset);
        if(WillLand(Anchor, EntryVec, Speed))
        {
            Quaternion Rot = Quaternion.identity;
            Rot.SetLookRotation(Vector3.forward, Anchor.TargetNormal);
            transform.rotation = Rot;

            AchievementManager.Instance.Get<MultipleTriggers>("bugfighterace").Restart();
            AchievementManager.Instance.Get<MultipleTriggers>("dancingwiththestars").Restart();
            SoundManager.Instance.PlaySound2D("Ground_Hit");
            // The transition data is built before the icy speed scaling below, so Grounded or
            // Slide receives the unscaled impact speed.
            TransitionToGroundData TransitionData = new TransitionToGroundData(EntryVec, Speed);
            TransitionData.AnchorData = Anchor.Clone();
            // Ice that is flat with a slow scaled speed grounds the player; any other icy landing
            // slides.
            if(Anchor.GetSurfaceType() == PlatformSurfaceType.IcySurface)
            {
                Speed *= mOwner.myHardSurfaceFloorReboundRatio;
                if(Vector3.Dot(Anchor.TargetNormal, Vector3.up) > 0.95f &&
                     ((!mOwner.IsJuicyBugInMouth() && Speed < mOwner.myMinimalSpeedForRebound) 
                     || (mOwner.IsJuicyBugInMouth() && Speed < mOwner.myMinimalSpeedForReboundWithBigBugInMouth)))
                {
                    mOwner.SwitchBehavior(BehaviorList.Grounded, TransitionData);
                }
                else
                {
                    mOwner.SwitchBehavior(BehaviorList.Slide, TransitionData);
                }
            }
            else
                mOwner.SwitchBehavior(BehaviorList.Grounded, TransitionData);
        }
        else
        {
            // Hard surfaces damp the rebound speed before it goes into the Rebound data. Floors
            // use the floor ratio, and walls and ceilings use the general ratio.
            if(Anchor.GetSurfaceType() == PlatformSurfaceType.PorousSurface || Anchor.GetSurfaceType()  == PlatformSurfaceType.FloorSurface || Anchor.GetSurfaceType() == PlatformSurfaceType.IcySurface)
            {
                if(Vector3.Dot(Anchor.TargetNormal, Vector3.up) > 0.95f)
                    Speed *= mOwner.myHardSurfaceFloorReboundRatio;
                else
                    Speed *= mOwner.myHardSurfaceReboundRatio;
            }

            TransitionToGroundData TransitionData = new TransitionToGroundData(EntryVec, Speed);
            TransitionData.AnchorData = Anchor.Clone();
            if(Anchor.GetPlatformElement().myDecoration == PlatformDecoration.Wall || Anchor.GetPlatformElement().myDecoration == PlatformDecoration.Ceiling)
				SoundManager.Instance.PlaySound2D("Wall_Bounce");
            else if(Anchor.GetSurfaceType() == PlatformSurfaceType.SpongySurface)
                SoundManager.Instance.PlaySound2D("Bounce");
            else
                SoundManager.Instance.PlaySound2D("Ground_Hit");

            mOwner.SwitchBehavior(BehaviorList.Rebound, TransitionData);
        }
    }
	#region INPUT CONTROL MEMBERS (SHOULD BE IN A CONTROLLER)


	/// <summary>
	/// Only frames with exactly one touch are read; frames with several fingers change nothing, so
	/// recording carries on through them. A Began phase records the start unless a reset just
	/// happened. An Ended phase while recording produces the trace and marks it ready.
	/// </summary>
	private void UpdateInputRecording()
	{
		if(Input.touches.Length == 1)
		{	
			if(Input.touches[0].phase == TouchPhase.Began && !mIsResetThisFrame)
			{
				mLineStartPos = Input.touches[0].position;
				mLineRecording = true;
			}
			else if(Input.touches[0].phase == TouchPhase.Ended && mLineRecording)
			{
				mLineEndPos = Input.touches[0].position;
				mLineRecording = false;
				mTraceSaved = mLineEndPos - mLineStartPos;
				mIsTraceReady = true;
			}
		}
	}

	/// <summary>
	/// A trace of 50 or less in screen units is a tap. For example, a swipe from (100,100) to
	/// (130,140) has length 50 and is a tap.
	/// </summary>
	private InputRecorded InterpretInput()
    {
		if(mIsTraceReady)
		{
			if(mTraceSaved.magnitude <= 50f)
			{
				return InputRecorded.Tap;
			}
			else
			{
				return InputRecorded.Trace;
			}
		}
		return InputRecorded.None;
    }


	/// <summary>
	/// Clears the shared gesture and raises mIsResetThisFrame. mTraceSaved keeps its value but is
	/// not read again until a new trace is ready.
	/// </summary>
	public static void ResetLineRecordingInfos()
	{
		mIsResetThisFrame = true;
		mLineEndPos = Vector3.zero;
		mLineStartPos = Vector3.zero;
		mLineRecording = false;
		mIsTraceReady = false;
	}
	#endregion

}
