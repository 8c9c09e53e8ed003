/*
 * Each frame before the level outro starts, the state counts elapsed time and calls the subclass's
 * CutTheRope when a release is pending, the owner's minimal delay has passed and the state is not
 * exiting.
 */
using UnityEngine;

public abstract class TransitionBase : BHVBase
{
	[SerializeField]
	[HideInInspector]
	protected float mMinimalReleaseTimer;

	[SerializeField]
	[HideInInspector]
	protected bool mReleaseTriggered;

	protected bool IsMinimalDurationForReleaseReached()
	{
		return mMinimalReleaseTimer >= mOwner.myMinimalReleaseDuringTransitionDelay;
	}

	public override void EnterState()
	{
		base.EnterState();
		// Resetting on entry keeps an earlier pending release or time from carrying over.
		mReleaseTriggered = false;
		mMinimalReleaseTimer = 0f;
	}

	public override void UpdateBehavior()
	{
		base.UpdateBehavior();
		if (!mOwner.IsLevelOutroStarted)
		{
			mMinimalReleaseTimer += Time.deltaTime;
			if (IsMinimalDurationForReleaseReached() && !mIsExiting && mReleaseTriggered)
			{
				CutTheRope();
			}
		}
	}

	protected abstract void CutTheRope();
}
