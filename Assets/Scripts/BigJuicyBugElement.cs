/*
 * A larger bug variant: it registers under its own element type, swaps in its own sprite container
 * and animation names, and overrides the trigger handling. On touching the player it dodges the
 * tongue while its color is inactive or it is returning home. While the player keeps overlapping
 * it, it tries to be trapped once.
 */
using UnityEngine;

public class BigJuicyBugElement : BugElement
{
	public override void RegisterElement()
	{
		// Registered as a BugElement script but tagged BigJuicyBugElement, and keyed by this
		// GameObject's instance ID.
		GameController.Instance.RegisterElementScript<BugElement>(ElementType.BigJuicyBugElement, this, gameObject.GetInstanceID());
	}
	
	protected override void SetupSprites()
	{
		// Resetting the displayed animation to Unknown means the next animation request is not
		// treated as already showing.
		mBugAnimDisplayed = BugAnim.Unknown;
		// Sprite assets are only assigned while the application is playing and IsUnderExecuteMode
		// is false.
		if(Application.isPlaying && !IsUnderExecuteMode)
		{
			myBugSpotA.spriteContainer = OT.ContainerByName("Bug_Standard");
			myBugSpotA.frameIndex = myBugSpotA.spriteContainer.GetFrameIndex("splash-vert");
			myAnimatedSprite.spriteContainer = OT.ContainerByName("BigBug");
			myAnimatedSprite.animation = OT.AnimationByName("BigBug");
			myAnimatedSprite.depth = -9;
			myAnimatedSprite.onAnimationFinish = OnAnimationFinish;
		}
	}
	
	protected override void BuildAnimationNames()
	{
		mAnimNames[(int)BugAnim.Idle] = "BigBug_IdleGeneric";
		mAnimNames[(int)BugAnim.Fly] = "BigBug_FlyGeneric";
		mAnimNames[(int)BugAnim.IdleAlt1] = "BigBug_idlealt1";
		mAnimNames[(int)BugAnim.IdleAlt2] = "BigBug_idlealt2";
		mAnimNames[(int)BugAnim.IdleReactSplat] = "BigBug_IdleReactSplat";
		mAnimNames[(int)BugAnim.IdleSplat] = "BigBug_IdleSplat";
		mAnimNames[(int)BugAnim.FlyExit] = "BigBug_FlyExit";
		mAnimNames[(int)BugAnim.FlyReactSplat] = "BigBug_FlyReactSplat";
		mAnimNames[(int)BugAnim.FlySplat] = "BigBug_FlySplat";
	}
	
	public override void UpdateMatColor()
	{
		myAnimatedSprite.spriteContainer = OT.ContainerByName("BigBug");
		myAnimatedSprite.animation = OT.AnimationByName("BigBug");
	}
	
	public override void OnTriggerEnter(Collider other)
	{
		if((other.tag == "Player") && (!IsColorActive || myMovingElement.IsReturningHome()))
		{
			// The dodge direction points from the player to the bug, with z zeroed so the
			// avoidance stays in the 2D plane before normalizing.
			Vector3 tongueDir = mTransform.position - other.transform.position;
			tongueDir.z = 0.0f;
			AvoidTongue(tongueDir.normalized, myAvoidanceCollisionDuration);
		}
	}
	
	public override void OnTriggerStay(Collider other)
	{
		// Once a trap succeeds, mIsInvulerable blocks further trap attempts on later OnTriggerStay
		// calls.
		if(!mIsInvulerable && IsColorActive && (!myMovingElement.IsReturningHome()) && other.gameObject.tag == "Player")
		{			
			if(mPlayerController.TrapJuicyBug(this))
			{
				mIsInvulerable = true;
			}
		}
	}
}
