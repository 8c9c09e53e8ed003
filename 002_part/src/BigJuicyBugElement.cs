using UnityEngine;

/// <summary>
/// Large bug variant: registered under its own element type but stored as a BugElement script, and
/// using BigBug sprites.
/// </summary>
public class BigJuicyBugElement : BugElement
{
	public override void RegisterElement()
	{
		GameController.Instance.RegisterElementScript<BugElement>(ElementType.BigJuicyBugElement, this, gameObject.GetInstanceID());
	}
	
	protected override void SetupSprites()
	{
		mBugAnimDisplayed = BugAnim.Unknown;
		// Sprites are set up only in play mode and not under execute mode.
		if(Application.isPlaying && !IsUnderExecuteMode)
		{
			myBugSpotA.spriteContainer = OT.ContainerByName("Bug_Standard");
			myBugSpotA.frameIndex = myBugSpotA.spriteContainer.GetFrameIndex("splash-vert");
			myAnimatedSprite.spriteContainer = OT.ContainerByName("BigBug");
			myAnimatedSprite.animation = OT.AnimationByName("BigBug");
			// Depth -9.
			myAnimatedSprite.depth = -9;
			myAnimatedSprite.onAnimationFinish = OnAnimationFinish;
		}
	}
	
	protected override void BuildAnimationNames()
	{
		mAnimNames[(int)BugAnim.IDLE] = "BigBug_IdleGeneric";
		mAnimNames[(int)BugAnim.FLY] = "BigBug_FlyGeneric";
		mAnimNames[(int)BugAnim.IDLE_ALT1] = "BigBug_idlealt1";
		mAnimNames[(int)BugAnim.IDLE_ALT2] = "BigBug_idlealt2";
		mAnimNames[(int)BugAnim.IDLE_REACT_SPLAT] = "BigBug_IdleReactSplat";
		mAnimNames[(int)BugAnim.IDLE_SPLAT] = "BigBug_IdleSplat";
		mAnimNames[(int)BugAnim.FLY_EXIT] = "BigBug_FlyExit";
		mAnimNames[(int)BugAnim.FLY_REACT_SPLAT] = "BigBug_FlyReactSplat";
		mAnimNames[(int)BugAnim.FLY_SPLAT] = "BigBug_FlySplat";
	}
	
	public override void UpdateMatColor()
	{
		myAnimatedSprite.spriteContainer = OT.ContainerByName("BigBug");
		myAnimatedSprite.animation = OT.AnimationByName("BigBug");
	}
	
	public override void OnTriggerEnter(Collider other)
	{
		// The bug dodges the tongue when its color is inactive or it is returning home. Only the
		// XY direction is used.
		if((other.tag == "Player") && (!IsColorActive || myMovingElement.IsReturningHome()))
		{
			Vector3 tongueDir = mTransform.position - other.transform.position;
			tongueDir.z = 0.0f;
			AvoidTongue(tongueDir.normalized, myAvoidanceCollisionDuration);
		}
	}
	
	public override void OnTriggerStay(Collider other)
	{
		// The bug can be caught only when its color is active and it is not returning home. Once
		// the trap succeeds it becomes invulnerable, so it is trapped only once.
		if(!mIsInvulerable && IsColorActive && (!myMovingElement.IsReturningHome()) && other.gameObject.tag == "Player")
		{			
			if(mPlayerController.TrapJuicyBug(this))
			{
				mIsInvulerable = true;
			}
		}
	}
}
