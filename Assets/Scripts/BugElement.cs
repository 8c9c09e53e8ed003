/*
 * Drives a hookable bug on top of HookPointElement. It builds color-based sprite and animation
 * names, flips the sprite toward its travel direction, adds a vertical bob while moving, and fills
 * idle time with random alternate animations or short wanders. UpdateElement is the per-frame hub:
 * a sideways dodge from the tongue takes priority, then flying, then idle. PlayBugAnim records the
 * shown animation so repeated requests don't restart it, and OnAnimationFinish uses
 * mCurrentAnimationTransitionType to chain one-shot animations back into loops. Trigger callbacks
 * either start a dodge or ask the player controller to trap the bug.
 */
using UnityEngine;
using System.IO;
/*===========================================================================
Description : Script managing the bug element
==============================================================================*/
using System;

public class BugElement : HookPointElement
{
	///////////   CONSTANTS   ////////
	const float Alternate1Probability = 0.15f;
	const float Alternate2Probability = 0.15f;
	const float MovingAroundProbability = 0.0f;
	const float DoNothing = 0.7f;
	/// <summary>
	/// Phase advance per second for the sine bob. At 7.5, one half-period of PI takes about 0.42 s.
	/// </summary>
	public float myNoiseSpeed = 7.5f;
	public float myNoiseAmplitude = 0.5f;
	/// <summary>
	/// Distance in world units the bug slides sideways during one tongue dodge.
	/// </summary>
	public float myAvoidanceAmplitude = 2.5f;
	/// <summary>
	/// Dodge duration used when the player touches the bug, as opposed to a tongue reach time.
	/// </summary>
	public float myAvoidanceCollisionDuration = 0.25f;
	
	public float myScaleDownRatio = 0.5f;
	public float myScaleUpDuration = 0.5f;
	
	/// <summary>
	/// Tells UpdateBugDirection which way the unflipped art faces, so the flip flag can be derived
	/// from the travel direction.
	/// </summary>
	public bool myOriginalSpriteIsLeft = true;
	
	/// <summary>
	/// Units per second the sprite moves during the MovingAround hobby; each step is capped at the
	/// remaining distance.
	/// </summary>
	public float myIdleMoveSpeed = 50.0f;
	/// <summary>
	/// Bounds, in seconds, of the random wait between idle hobby rolls.
	/// </summary>
	public float myIdleMoveMinFrequency = 2.0f;
	public float myIdleMoveMaxFrequency = 5.0f;
	/// <summary>
	/// Radius around mInitPosition in which an idle wander target is picked.
	/// </summary>
	public float myIdleMoveRange = 0.25f;
	
	///////////   SPRITES   ////////
	public OTSprite myBugSpotA;
	/// <summary>
	/// Transform moved and rotated by the wander hobby; a FlyExit animation resets its local offset
	/// and rotation.
	/// </summary>
	public Transform mySpriteTransform;
	///////////   VARIABLES   ////////
	[HideInInspector][SerializeField]private BugDirection mMovingDirection = BugDirection.Unknown;
	/// <summary>
	/// Sine phase kept in [0, PI] by subtracting PI, so the bob offset stays between 0 and
	/// myNoiseAmplitude.
	/// </summary>
	[SerializeField][HideInInspector]private float mNoiseValue	= 0;
	[SerializeField][HideInInspector]protected PlayerController mPlayerController	= null;
	/// <summary>
	/// Set after a successful trap so OnTriggerStay does not trap again; UpdateElement clears it
	/// once the bug is no longer returning home.
	/// </summary>
	[HideInInspector][SerializeField]protected bool mIsInvulerable 	= false;
	[HideInInspector][SerializeField]protected bool mIsAvoidingTongue 	= false;
	[SerializeField][HideInInspector]protected float mAvoidingTimer		= 0;
	[SerializeField][HideInInspector]protected float mAvoidingDuration	= 0;
	/// <summary>
	/// Flattened unit vector perpendicular to the tongue, chosen in AvoidTongue.
	/// </summary>
	[SerializeField][HideInInspector]protected Vector3 mAvoidingDirection = Vector3.zero;
	/// <summary>
	/// Start point of the dodge, with z forced to 0; each frame's position is interpolated from
	/// here.
	/// </summary>
	[HideInInspector][SerializeField]protected Vector3 mAvoidingInitPos = Vector3.zero;
	
	/// <summary>
	/// Current vertical bob, added to the sprite position only while moving and also exposed
	/// through GetFrameAnimationOffset.
	/// </summary>
	[SerializeField][HideInInspector]private Vector3 mNoiseOffset		= Vector3.zero;
	
	[HideInInspector][SerializeField]private Vector3 mIdleMoveTarget = Vector3.zero;
	[HideInInspector][SerializeField]private Quaternion mIdleMoveRotationTarget = Quaternion.identity;
	[HideInInspector][SerializeField]private BugHobby mCurrentHobby = BugHobby.None;
	/// <summary>
	/// Seconds elapsed since the last hobby roll, compared against mHobbyNextTime.
	/// </summary>
	[HideInInspector][SerializeField]private float mIdleHobbyTimer = 0.0f;
	[HideInInspector][SerializeField]private float mHobbyNextTime = 0.0f;
	/// <summary>
	/// Start distance of a wander, used to turn the remaining distance into a rotation blend
	/// factor.
	/// </summary>
	[SerializeField][HideInInspector]private float mIdleMoveInitDistance = 0.0f;
	[SerializeField][HideInInspector]private Quaternion mIdleMoveInitRotation = Quaternion.identity;
	
	/// <summary>
	/// Unknown means no animation is considered shown, so the next PlayBugAnim call is never
	/// skipped.
	/// </summary>
	[HideInInspector][SerializeField]protected BugAnim mBugAnimDisplayed = BugAnim.Unknown;
	/// <summary>
	/// In PlayBugAnim the default case indexes this array by the BugAnim integer value, so the
	/// order written in BuildAnimationNames must match that enum.
	/// </summary>
	protected string[] mAnimNames = new string[9];
	
	private enum BugHobby
	{
		MovingAround,
		Alternate1,
		Alternate2,
		None
	};
	private enum BugDirection
	{
		Unknown,
		Left,
		Right
	};
	
	public bool IsInvulnerable
	{
		set
		{
			mIsInvulerable = value;
		}
		get
		{
			return mIsInvulerable;
		}
	}
	
	/// <summary>
	/// Levels saved with a version below 7 carry three extra lines that are skipped to keep later
	/// reads aligned. The color is applied before animation names are built because the names embed
	/// it.
	/// </summary>
	public override void DeserializeComponentData(TextReader reader)
	{
		base.DeserializeComponentData(reader);
		
		//MODIF 2013/07/31 Compatibility
		ParamsObject ParamObject = DataLoader.GetOrCreateParamObject();
		if(ParamObject.mCurrentLevelVersion < 7)
		{
			reader.ReadLine();
			reader.ReadLine();
			reader.ReadLine();
		}
		//See also HookPointElement.Deserialize
		
		SetColor(myColor);
		
		BuildAnimationNames();
	}

	
	/// <summary>
	/// The splash is unparented so it stays where the bug was placed instead of following it. The
	/// first hobby delay and the bob phase are randomized per bug.
	/// </summary>
	public override void Start ()
	{
		base.Start();
		
		if(myBugSpotA != null)
		{
			myBugSpotA.transform.parent = null;
		}
		
		myBugSpotA.SetLogicalPosition(true, mTransform.position);
		
		mHobbyNextTime = UnityEngine.Random.Range(myIdleMoveMinFrequency, myIdleMoveMaxFrequency);
		
		mNoiseValue = UnityEngine.Random.Range(0.0f, Mathf.PI); //To make sure the bugs don't flap wings at the same time;
	}
	
	/// <summary>
	/// The splash is no longer a child of the bug, so it has to be destroyed here explicitly.
	/// </summary>
	public override void DeleteElement()
	{
		base.DeleteElement();
		
		if(myBugSpotA != null)
		{
			OT.DestroyObject(myBugSpotA);
		}
	}
	
	/// <summary>
	/// Registering with the instance id lets other elements on the same GameObject be looked up by
	/// the same key, as ReturnHomeBug does for PhysicElement.
	/// </summary>
	public override void RegisterElement()
	{
		GameController.Instance.RegisterElementScript<BugElement>(ElementType.BugElement, this, gameObject.GetInstanceID());
	}
	
	/// <summary>
	/// Caches the player for OnTriggerStay. Bugs that travel hide their splash marker.
	/// </summary>
	public override void Initialize ()
	{
		base.Initialize();

		mPlayerController = GameController.Instance.Player;
		
		if(myColor != CameleonColor.Grey)
		{
			UpdateMatColor();
		}
		
		if(myMovingElement != null && myMovingElement.IsMovingObject())
		{
			myBugSpotA.gameObject.active = false;
		}
	}
	
	/// <summary>
	/// Clearing the cached animation makes the next PlayBugAnim call replay, even if it asks for
	/// the same animation.
	/// </summary>
	public override void ActivateExternallyRenderer(bool Activate)
	{
		mBugAnimDisplayed = BugAnim.Unknown;
		myAnimatedSprite.ActivateExternallyRenderer(Activate);
	}
	
	/// <summary>
	/// Clears dodge, hobby, facing and invulnerability state, then restarts the animation that
	/// matches whether the element moves.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		mCurrentHobby = BugHobby.None;
		mBugAnimDisplayed = BugAnim.Unknown;
		mMovingDirection = BugDirection.Unknown;
		mIsAvoidingTongue = false;
		mAvoidingTimer = 0;
		mIsInvulerable = false;
		
		myAnimatedSprite.mySpriteFlippedHorizontally = false;
		
		//Moving ?
		if(myMovingElement != null)
		{
			if(myMovingElement.IsMovingObject()) PlayBugAnim(BugAnim.Fly);
			else PlayBugAnim(BugAnim.Idle);
		}
	}
	
	public override bool IsUpdatable()
	{
		return true;
	}
	
	public override Vector3 GetFrameAnimationOffset()
	{
		return mNoiseOffset;
	}
	
	public bool IsReturningHome()
	{
		if(myMovingElement != null)
		{
			return myMovingElement.IsReturningHome();
		}
		return false;
	}
	#region Private methods
	
	/// <summary>
	/// Runs only while playing outside execute mode. The splash frame follows the color, with any
	/// other color using the default frame. OnAnimationFinish is hooked so one-shot animations can
	/// chain.
	/// </summary>
	protected override void SetupSprites()
	{
		mBugAnimDisplayed = BugAnim.Unknown;
		if(Application.isPlaying && !IsUnderExecuteMode)
		{
			myBugSpotA.spriteContainer = OT.ContainerByName("Bug_Standard");
			
			switch(myColor)
			{
			case CameleonColor.ReboundType :
				myBugSpotA.frameIndex = myBugSpotA.spriteContainer.GetFrameIndex("splash-bleu");
				break;
			case CameleonColor.PorousType :
				myBugSpotA.frameIndex = myBugSpotA.spriteContainer.GetFrameIndex("splash-rouge");
				break;
			case CameleonColor.StickyType :
				myBugSpotA.frameIndex = myBugSpotA.spriteContainer.GetFrameIndex("splash-jaune");
				break;
			default :
				myBugSpotA.frameIndex = myBugSpotA.spriteContainer.GetFrameIndex("splash-vert");
				break;
			}
			
			myAnimatedSprite.spriteContainer = OT.ContainerByName("Bug_Standard");
			myAnimatedSprite.animation = OT.AnimationByName("Bug_Standard");
			myAnimatedSprite.depth = -9;
			myAnimatedSprite.onAnimationFinish = OnAnimationFinish;
		}
	}
	
	/// <summary>
	/// Cross products with forward and back give the two opposite perpendiculars of the tongue
	/// direction in the XY plane. The code picks the one more aligned with the current waypoint.
	/// Example: tongue (1,0,0) gives dirA (0,-1,0) and dirB (0,1,0); with the waypoint straight up,
	/// testA = -1 and testB = 1, so the bug dodges up. If the bug sits on its waypoint, a coin flip
	/// decides.
	/// </summary>
	public void AvoidTongue(Vector3 TongueDirection, float TongueReachTime)
	{
		PlayBugAnim(BugAnim.FlyExit);
		
		mAvoidingTimer = 0;

		Vector3 currentWayPointTarget = myMovingElement.GetCurrentWaypointTarget();
		
		Vector3 toWaypoint = (currentWayPointTarget - mTransform.position).normalized;
		
		if(toWaypoint.sqrMagnitude > 0.0f)
		{
			Vector3 dirA = Vector3.Cross(TongueDirection, Vector3.forward);
			float testA = Vector3.Dot(dirA,toWaypoint);
			
			Vector3 dirB = Vector3.Cross(TongueDirection, Vector3.back);
			float testB = Vector3.Dot(dirB,toWaypoint);
			
			if(testB > testA)
			{
				mAvoidingDirection = dirB;
			}
			else
			{
				mAvoidingDirection = dirA;
			}
		}
		else
		{
			if(UnityEngine.Random.value <= 0.5f)
			{
				mAvoidingDirection = Vector3.Cross(TongueDirection,Vector3.forward);
			}
			else
			{
				mAvoidingDirection = Vector3.Cross(TongueDirection,Vector3.back);
			}
		}

		
		mAvoidingDirection.z = 0.0f;
		mAvoidingDirection.Normalize();
		
		mAvoidingDuration = TongueReachTime;
		
		mIsAvoidingTongue = true;
		
		// The moving element is paused so it doesn't fight the dodge; UpdateTongueAvoidance or
		// ReturnHomeBug reactivates it.
		if(myMovingElement != null)
		{
			myMovingElement.IsActive = false;
		}
		
		mAvoidingInitPos = mTransform.position;
		mAvoidingInitPos.z = 0;
	}
	
	/// <summary>
	/// Moves linearly from the start point. Example: amplitude 2.5 and duration 0.25; after 0.1 s
	/// the ratio is 0.4, so the bug is 1.0 unit out. A zero duration makes timer/duration infinite,
	/// which clamps to 1 and ends the dodge on the first call.
	/// </summary>
	public void UpdateTongueAvoidance()
	{
		mAvoidingTimer += Time.deltaTime;
		
		float avoidanceRatio = Mathf.Clamp01(mAvoidingTimer / mAvoidingDuration);

		Vector3 bugNewPos = mAvoidingInitPos + mAvoidingDirection * myAvoidanceAmplitude * avoidanceRatio;
		bugNewPos.z = 0;
		
		mTransform.position = bugNewPos;
		
		SetSpritesPosition(false);
		
		if(avoidanceRatio >= 1.0f)
		{
			PlayBugAnim(BugAnim.Fly);
			
			mIsAvoidingTongue = false;
			
			// When the dodge ends, stationary bugs are sent home and moving bugs resume their
			// path.
			if(myMovingElement != null)
			{
				if(!myMovingElement.IsMovingObject())
				{
					ReturnHomeBug();
				}
				else
				{
					myMovingElement.IsActive = true;
					
				}
			}
		}
	}
	
	
	public bool IsCurrentlyMoving()
	{
		return myMovingElement.IsCurrentlyMoving();
	}
	
	
	/// <summary>
	/// Fly animations, including the splat variants; PlayBugAnim's Idle case uses this category
	/// check.
	/// </summary>
	public bool IsPlayingFlyingAnimationCategory()
	{
		return mBugAnimDisplayed == BugAnim.Fly || mBugAnimDisplayed == BugAnim.FlyExit || 
			   mBugAnimDisplayed == BugAnim.FlyReactSplat || mBugAnimDisplayed == BugAnim.FlySplat;
	}
	
	public bool IsPlayingIdleAnimationCategory()
	{
		return mBugAnimDisplayed == BugAnim.Idle ||  mBugAnimDisplayed == BugAnim.IdleAlt1 ||
			   mBugAnimDisplayed == BugAnim.IdleAlt2 || mBugAnimDisplayed == BugAnim.IdleReactSplat || 
			   mBugAnimDisplayed == BugAnim.IdleSplat;
	}
	
	/// <summary>
	/// Requests for the animation already shown are ignored. Entering Idle from a non-idle
	/// animation picks a random flip, so switching between idle variants keeps the current facing.
	/// The alternate and react animations play once only when the transition type matches, letting
	/// OnAnimationFinish chain them; otherwise they loop.
	/// </summary>
	public virtual void PlayBugAnim(BugAnim NewBugAnim)
	{
		if(mBugAnimDisplayed != NewBugAnim)
		{
			switch(NewBugAnim)
			{
			case BugAnim.Idle :
				if(!IsPlayingIdleAnimationCategory())
				{
					if(UnityEngine.Random.value > 0.5f)
					{
						myAnimatedSprite.mySpriteFlippedHorizontally = false;
					}
					else
					{//retourne le sprite
						myAnimatedSprite.mySpriteFlippedHorizontally = true;
					}
				}
				SetSpritesPosition(false);
				myAnimatedSprite.PlayLoop(mAnimNames[0]);
				break;
			case BugAnim.IdleAlt1 :
				SetSpritesPosition(false);
				if(mCurrentAnimationTransitionType == AnimationTransitionType.Alternate1)
				{
					myAnimatedSprite.PlayOnce(mAnimNames[2]);
				}
				else
				{
					myAnimatedSprite.PlayLoop(mAnimNames[2]);
				}
				break;
			case BugAnim.IdleAlt2 :
				SetSpritesPosition(false);
				if(mCurrentAnimationTransitionType ==AnimationTransitionType.Alternate2)
				{
					myAnimatedSprite.PlayOnce(mAnimNames[3]);
				}
				else
				{
					myAnimatedSprite.PlayLoop(mAnimNames[3]);
				}
				break;
			case BugAnim.IdleReactSplat :
				SetSpritesPosition(false);
				if(mCurrentAnimationTransitionType == AnimationTransitionType.HookingStart)
				{
					myAnimatedSprite.PlayOnce(mAnimNames[4]);
				}
				else
				{
					myAnimatedSprite.PlayLoop(mAnimNames[4]);
				}
				break;
			case BugAnim.FlyReactSplat :
				SetSpritesPosition(false);
				if(mCurrentAnimationTransitionType == AnimationTransitionType.HookingStart)
				{
					myAnimatedSprite.PlayOnce(mAnimNames[7]);
				}
				else
				{
					myAnimatedSprite.PlayLoop(mAnimNames[7]);
				}
				break;
			// Undoes any wander offset and tilt left on the sprite transform before flying off.
			case BugAnim.FlyExit :
				mySpriteTransform.localRotation = Quaternion.identity;
				mySpriteTransform.localPosition = Vector3.zero;
				SetSpritesPosition(false);
				myAnimatedSprite.PlayLoop(mAnimNames[6]);
				break;
			default :
				SetSpritesPosition(false);
				myAnimatedSprite.PlayLoop(mAnimNames[(int)NewBugAnim]);
				break;
			}
			
			mBugAnimDisplayed = NewBugAnim;
		}
	}

	/// <summary>
	/// Names are built from myColor, so this must run again after any color change;
	/// DeserializeComponentData calls it after SetColor.
	/// </summary>
	protected virtual void BuildAnimationNames()
	{
		mAnimNames[0] = "bug_" + GetColorExtension() + "_Idlegeneric";
		mAnimNames[1] = "bug_" + GetColorExtension() + "_flygeneric";
		mAnimNames[2] = "bug_"  + GetColorExtension() + "_idlealt1";
		mAnimNames[3] = "bug_"  + GetColorExtension() + "_idlealt2";
		mAnimNames[4] = "bug_"  + GetColorExtension() + "_Idlereactsplat";
		mAnimNames[5] = "bug_"  + GetColorExtension() + "_Idlesplat";
		mAnimNames[6] = "bug_"  + GetColorExtension() + "_FlyExit";
		mAnimNames[7] = "bug_"  + GetColorExtension() + "_Flyreactsplat";
		mAnimNames[8] = "bug_"  + GetColorExtension() + "_Flysplat";
	}

	/// <summary>
	/// Default and any unlisted color map to "gray".
	/// </summary>
	private string GetColorExtension()
	{
			switch(myColor)
			{
			case CameleonColor.ReboundType :
				return "blue";
			case CameleonColor.PorousType :
				return "red";
			case CameleonColor.StickyType :
				return "yellow";
			case CameleonColor.Default :
			default :
				return "gray";
			}
	}


	/// <summary>
	/// Both color variants come from the same container and animation; the color is chosen by
	/// animation name, not here.
	/// </summary>
	public override void UpdateMatColor()
	{
		myAnimatedSprite.spriteContainer = OT.ContainerByName("Bug_Standard");
		myAnimatedSprite.animation = OT.AnimationByName("Bug_Standard");
	}
	
	/// <summary>
	/// On the first update the animation is still Unknown, so Fly or Idle is picked from the moving
	/// element. The gameplay logic below runs only in game or in the editor simulation, with
	/// priority dodge, then moving, then idle.
	/// </summary>
	public override void UpdateElement ()
	{
		base.UpdateElement();
		
		if(mBugAnimDisplayed == BugAnim.Unknown && myMovingElement != null)
		{
			if(myMovingElement.IsMovingObject()) PlayBugAnim(BugAnim.Fly);
			else PlayBugAnim(BugAnim.Idle);
		}
		
		
		if(ProjectConfig.IsLevelEditorSimulation || !ProjectConfig.IsLevelEditor)
		{
			//Tongue avoidance
			if(mIsAvoidingTongue)
			{
				UpdateTongueAvoidance();
				// A positive dot with left means the dodge heads left, so the sprite faces that
				// way.
				UpdateBugDirection(Vector3.Dot(mAvoidingDirection,Vector3.left) > 0.0f);
			}
			else if(myMovingElement.IsCurrentlyMoving())
			{
				UpdateBugDirection(myMovingElement.IsGoingLeft);
				
				UpdateFlyingNoise();
			}
			else
			{
				if(!IsPlayingIdleAnimationCategory()) PlayBugAnim(BugAnim.Idle);
				UpdateIdleHobby();
			}
			
			if(myMovingElement.IsCurrentlyMoving())
			{
				SetSpritesPosition(false);
			}
			
			
			// Invulnerability lasts until the home return is over; then the normal animation is
			// restored.
			if(mIsInvulerable && !myMovingElement.IsReturningHome())
			{
				if(myMovingElement.IsMovingObject()) PlayBugAnim(BugAnim.Fly);
				else PlayBugAnim(BugAnim.Idle);
				mIsInvulerable = false;
			}
		}
	}
	
	/// <summary>
	/// The bob offset is applied only while the element is currently moving. z is forced to -9,
	/// which is the depth used for the animated sprite.
	/// </summary>
	protected override void SetSpritesPosition(bool AtInit)
	{
		if(myMovingElement.IsMovingObject())
		{
			Vector3 newPos = Vector3.zero;
			
			//Noise Up/Down only if moving
			if(myMovingElement.IsCurrentlyMoving())
			{
				newPos = mTransform.position + mNoiseOffset;
			}
			else
			{
				newPos = mTransform.position;
			}
			
			newPos.z = -9;
			
			myAnimatedSprite.SetLogicalPosition(AtInit, newPos);
		}
		else
		{
			Vector3 newPos =  Vector3.zero;
			
			//Noise Up/Down only if moving
			if(myMovingElement.IsCurrentlyMoving())
			{
				newPos = mTransform.position + mNoiseOffset;
			}
			else
			{
				newPos = mTransform.position;
			}
			
			newPos.z = -9;
			
			myAnimatedSprite.SetLogicalPosition(AtInit, newPos);
		}
	}
	
	/// <summary>
	/// Net effect: flipped = (going left) != myOriginalSpriteIsLeft. The flag is touched only when
	/// the facing changes.
	/// </summary>
	private void UpdateBugDirection(bool IsGoingLeft)
	{
		if(myAnimatedSprite != null)
		{
			if(IsGoingLeft && mMovingDirection != BugDirection.Left)
			{
				mMovingDirection = BugDirection.Left;
				if(myOriginalSpriteIsLeft)
				{
					myAnimatedSprite.mySpriteFlippedHorizontally = false;
				}
				else
				{
					myAnimatedSprite.mySpriteFlippedHorizontally = true;
				}
			}
			else if(!IsGoingLeft && mMovingDirection != BugDirection.Right)
			{
				mMovingDirection = BugDirection.Right;
				if(myOriginalSpriteIsLeft)
				{
					myAnimatedSprite.mySpriteFlippedHorizontally = true;
				}
				else
				{
					myAnimatedSprite.mySpriteFlippedHorizontally = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Skipped while the sprite is out of view, which freezes both phase and offset. Because the
	/// phase wraps at PI, sin stays non-negative and the bob only rises above the base position.
	/// </summary>
	private void UpdateFlyingNoise()
	{
		if(!myAnimatedSprite.outOfView)
		{
			mNoiseValue += myNoiseSpeed * Time.deltaTime;
			if(mNoiseValue > Mathf.PI)
			{
				mNoiseValue -= Mathf.PI;
			}
			
			mNoiseOffset = new Vector3(0, myNoiseAmplitude * Mathf.Sin(mNoiseValue) ,0);
		}
	}
	
	/// <summary>
	/// If a one-shot alternate animation is running, finishing it here returns the bug to Idle and
	/// clears the transition type before the hobby is dropped.
	/// </summary>
	private void ResetHobby()
	{
		if(mCurrentAnimationTransitionType == AnimationTransitionType.Alternate1 || 
		   mCurrentAnimationTransitionType == AnimationTransitionType.Alternate2)
		{
			OnAnimationFinish(myAnimatedSprite);
		}
		
		mCurrentHobby  = BugHobby.None;
		mIdleHobbyTimer = 0.0f;
	}
	
	/// <summary>
	/// Does nothing while off screen. MovingAround steps toward the target and blends rotation by
	/// the fraction covered. Example: init distance 0.2, remaining 0.2 and a step of 50*0.016=0.8
	/// capped to 0.2 give ratio 1, so the bug arrives and finishes turning in one frame.
	/// </summary>
	private void UpdateIdleHobby()
	{
		if(!myAnimatedSprite.outOfView)
		{
			switch(mCurrentHobby)
			{
			case BugHobby.MovingAround :

				Vector3 currentSpritePosition = mySpriteTransform.position;
				
				float distanceLeft = Vector3.Distance(currentSpritePosition,mIdleMoveTarget);

				Vector3 dir = mIdleMoveTarget - currentSpritePosition;
				dir.z = 0;
				dir.Normalize();
				
				float distanceToMoveThisTurn = myIdleMoveSpeed * Time.deltaTime;
				
				distanceToMoveThisTurn	 = Mathf.Min(distanceToMoveThisTurn, distanceLeft);
				
				float ratio = 1 - Mathf.Clamp01((distanceLeft - distanceToMoveThisTurn) / mIdleMoveInitDistance);
				
				mySpriteTransform.rotation = Quaternion.Slerp(mIdleMoveInitRotation,mIdleMoveRotationTarget,ratio);
				
				
				Vector3 newPos = mySpriteTransform.position + dir * distanceToMoveThisTurn;
				newPos.z = -9;
				mySpriteTransform.position = newPos;
				
				if(distanceToMoveThisTurn >= distanceLeft)
				{
					mCurrentHobby = BugHobby.None;
				}
				
				break;
			case BugHobby.None :
				
				// The timer only advances while an idle-category animation is shown, so flying
				// time never counts toward the next hobby.
				if(IsPlayingIdleAnimationCategory())
				{
					mIdleHobbyTimer += Time.deltaTime;
					
					if(mIdleHobbyTimer >= mHobbyNextTime)
					{
						mIdleHobbyTimer = 0.0f;
						mHobbyNextTime = UnityEngine.Random.Range(myIdleMoveMinFrequency, myIdleMoveMaxFrequency);
						
						float random = UnityEngine.Random.value;
						
						if(this is BigJuicyBugElement)
						{
							if(random <= Alternate1Probability)
							{//On fait l'idle 1

								mCurrentHobby = BugHobby.Alternate1;
								mCurrentAnimationTransitionType = AnimationTransitionType.Alternate1;
								PlayBugAnim(BugAnim.IdleAlt1);
							}
							else if(random <= Alternate2Probability + Alternate1Probability)
							{//On fait l'idle 2
								
								mCurrentHobby = BugHobby.Alternate2;
								mCurrentAnimationTransitionType = AnimationTransitionType.Alternate2;
								PlayBugAnim(BugAnim.IdleAlt2);
							} 
							else if(random <= MovingAroundProbability + 0.30f)
							{//On se ballade un peu
								mCurrentHobby = BugHobby.MovingAround;
								// Target is a random point within myIdleMoveRange of the home
								// position. SetLookRotation with forward as view and the direction
								// as up tilts the sprite's up axis toward the target.
								mIdleMoveTarget = mInitPosition + (Vector3)UnityEngine.Random.insideUnitCircle * myIdleMoveRange;
								mIdleMoveTarget.z = -9;
								mIdleMoveInitDistance = Vector3.Distance(mIdleMoveTarget,mySpriteTransform.position);
								
								Vector3 dirTest = mIdleMoveTarget - mySpriteTransform.position;
								dirTest.z = 0;
								dirTest.Normalize();
								mIdleMoveRotationTarget.SetLookRotation(Vector3.forward,dirTest);
								mIdleMoveInitRotation = mySpriteTransform.rotation;
							}
							else
							{
								PlayBugAnim(BugAnim.Idle);
							}
						}
						else
						{
							if(random <= Alternate1Probability)
							{//On fait l'idle 1
								
								mCurrentHobby = BugHobby.Alternate1;
								mCurrentAnimationTransitionType = AnimationTransitionType.Alternate1;
								PlayBugAnim(BugAnim.IdleAlt1);
							}
							else if(random <= Alternate2Probability + Alternate1Probability)
							{//On fait l'idle 2
								
								mCurrentHobby = BugHobby.Alternate2;
								mCurrentAnimationTransitionType = AnimationTransitionType.Alternate2;
								PlayBugAnim(BugAnim.IdleAlt2);
							} 
							else if(random <= MovingAroundProbability + 0.30f)
							{//On se ballade un peu
								mCurrentHobby = BugHobby.MovingAround;
								mIdleMoveTarget = mInitPosition + (Vector3)UnityEngine.Random.insideUnitCircle * myIdleMoveRange;
								mIdleMoveTarget.z = -9;
								mIdleMoveInitDistance = Vector3.Distance(mIdleMoveTarget,mySpriteTransform.position);
								
								Vector3 dirTest = mIdleMoveTarget - mySpriteTransform.position;
								dirTest.z = 0;
								dirTest.Normalize();
								mIdleMoveRotationTarget.SetLookRotation(Vector3.forward,dirTest);
								mIdleMoveInitRotation = mySpriteTransform.rotation;
							}
							else
							{
								PlayBugAnim(BugAnim.Idle);
							}
						}
					}
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// The hobby is reset first so an alternate animation ends before the fly-out. Facing is
	/// cleared so the next direction update re-flips. The sprite is snapped to the element
	/// position, and the collider and moving element are turned back on.
	/// </summary>
	public void ReturnHomeBug()
	{
		ResetHobby();
		
		//Directions
		mMovingDirection = BugDirection.Unknown;
		
		//Update
		myMovingElement.ReturnHome();
		
		Vector3 backPos = mTransform.position;
		backPos.z = -9;
		myAnimatedSprite.SetLogicalPosition(true, backPos);
		
		PlayBugAnim(BugAnim.FlyExit);
		
		PhysicElement physElem = GameController.Instance.GetElementScript<PhysicElement>(ElementType.PhysicElement, gameObject.GetInstanceID());
		
		if(physElem != null)
		{
			physElem.IsColliderActive = true;
		}
		
		if(myMovingElement != null)
		{
			myMovingElement.IsActive = true;
		}
	}
	
	/// <summary>
	/// Stationary bugs can be slingshot; without a moving element the pendulum flag decides.
	/// </summary>
	public override bool IsSlingShotable()
	{
		if(myMovingElement != null)
		{
			return !myMovingElement.IsMovingObject();
		}
		
		return myHookIsPendulum;
	}
	
	#endregion
	
	#region Public methods
	public override void SpecificActivatingActions ()
	{
		// Rien
	}
	
	public override void SpecifiDesactivatingActions ()
	{
		// Rien
	}
	
	/// <summary>
	/// Marks the transition so the react animation plays once and OnAnimationFinish follows it with
	/// the matching splat loop.
	/// </summary>
	public override void HookingStart ()
	{
		mCurrentAnimationTransitionType = AnimationTransitionType.HookingStart;
		if(myMovingElement.IsCurrentlyMoving()) PlayBugAnim(BugAnim.FlyReactSplat);
		else PlayBugAnim(BugAnim.IdleReactSplat);
	}
	
	/// <summary>
	/// Plays loops straight on the sprite, bypassing PlayBugAnim, so mBugAnimDisplayed keeps its
	/// previous value.
	/// </summary>
	public override void HookingEnd ()
	{
		mCurrentAnimationTransitionType = AnimationTransitionType.None;
		
		if(myMovingElement.IsCurrentlyMoving()) myAnimatedSprite.PlayLoop(mAnimNames[1]);
		else myAnimatedSprite.PlayLoop(mAnimNames[0]);
	}
	
	/// <summary>
	/// Chains only for this bug's own sprite. After the react animation it moves to the splat loop;
	/// after an alternate it clears the hobby and goes back to Idle.
	/// </summary>
	public override void OnAnimationFinish (OTObject owner)
	{
		if(owner == myAnimatedSprite)
		{
			switch(mCurrentAnimationTransitionType)
			{
			case AnimationTransitionType.HookingStart :
				mCurrentAnimationTransitionType = AnimationTransitionType.None;
				
				if(myMovingElement.IsCurrentlyMoving()) PlayBugAnim(BugAnim.FlySplat);
				else PlayBugAnim(BugAnim.IdleSplat);
				break;
			case AnimationTransitionType.Alternate1 :
				mCurrentAnimationTransitionType = AnimationTransitionType.None;
				mCurrentHobby = BugHobby.None;
				PlayBugAnim(BugAnim.Idle);
				break;
			case AnimationTransitionType.Alternate2 :
				mCurrentHobby = BugHobby.None;
				mCurrentAnimationTransitionType = AnimationTransitionType.None;
				PlayBugAnim(BugAnim.Idle);
				break;
			}
		}
	}
	
	#endregion
	
	#region Callbacks
	
	/// <summary>
	/// Touching the player makes the bug dodge when its color is inactive or it is heading home.
	/// Pushing along player-to-bug makes the dodge perpendicular to that line.
	/// </summary>
	public virtual void OnTriggerEnter (Collider other)
	{
		if(other.tag == "Player")
		{
			if(!IsColorActive || myMovingElement.IsReturningHome())  {
				Vector3 bugDir = mTransform.position - other.transform.position;
				bugDir.z = 0;
				AvoidTongue(bugDir.normalized,myAvoidanceCollisionDuration);
			}
		}
	}
	
	/// <summary>
	/// Tries a trap on every stay frame until one succeeds; invulnerability then stops further
	/// attempts.
	/// </summary>
	public virtual void OnTriggerStay (Collider other)
	{
		if(!mIsInvulerable && IsColorActive && !myMovingElement.IsReturningHome() && other.gameObject.tag == "Player"  && mPlayerController != null)
		{
			if(mPlayerController.TrapBug(this))
			{
				mIsInvulerable = true;
			}
		}
	}

	/// <summary>
	/// Snaps the sprites to the element; stationary bugs also carry their splash marker along.
	/// </summary>
	public override void MoveSprites ()
	{
		SetSpritesPosition(true);
		
		if(myMovingElement != null && !myMovingElement.IsMovingObject())
		{
			myBugSpotA.SetLogicalPosition(true, mTransform.position);
		}
	}
	#endregion
	
}
