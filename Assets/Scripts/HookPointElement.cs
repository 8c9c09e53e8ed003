/*
 * Animates a hook point that is either a pendulum or a slingshot, chosen by myHookIsPendulum, with
 * its sprite following an attached MovingElement. HookingStart and HookingEnd play one-shot "in"
 * or "out" clips and record the pending transition. OnAnimationFinish is installed as the sprite's
 * finish callback in SetupSprites. It then loops the matching active or idle clip and clears the
 * pending state. UpdateElement also completes a pending transition when the sprite is out of view.
 * GetFrameAnimationOffset and GetVelocity expose the current frame's tongue offset and the mover's
 * velocity.
 */
using UnityEngine;

public class HookPointElement : ColorSensitive
{
    protected enum AnimationTransitionType
    {
        /// <summary>
        /// None means no one-shot clip is waiting to hand over to a loop.
        /// </summary>
        None,

        HookingStart,
        HookingEnd,

        Alternate1,
        Alternate2
    }

    public bool myHookIsPendulum = true;

    public MovingElement myMovingElement;
    public OTAnimatingSprite myAnimatedSprite;
    /// <summary>
    /// One offset per animation frame index; frames beyond the array yield a zero offset.
    /// </summary>
    public Vector2[] myFrameLocalOffsetForTongue;


    /// <summary>
    /// While true, SetupSprites leaves the sprite untouched.
    /// </summary>
    protected bool IsUnderExecuteMode = false;
    protected AnimationTransitionType mCurrentAnimationTransitionType = AnimationTransitionType.None;

    public override void RegisterElement()
    {
        GameController.Instance.RegisterElementScript(ElementType.HookPointElement, this, this.gameObject.GetInstanceID());
    }

    public override void Initialize()
    {
        base.Initialize();

        // The hook's position is passed to the camera once, at initialization.
        GameController.Instance.GameCamera.SetHookAndStarMaxValue(transform.position);
    }

    public override bool IsUpdatable()
    {
        // The hook is updated only when its mover has more than one waypoint, so myMovingElement
        // must be assigned.
        return myMovingElement.IsMovingObject();
    }

    public override void Reset()
    {
        base.Reset();

        // BugElement instances skip this idle restart.
        if (!(this is BugElement))
        {
            if (myHookIsPendulum)
            {
                myAnimatedSprite.PlayLoop("HookPendulum_idle");
            }
            else
            {
                myAnimatedSprite.PlayLoop("HookSlingshot_idle");
            }
        }
    }

    public virtual Vector3 GetFrameAnimationOffset()
    {
        // The bounds check returns zero for frames that have no stored offset. The stored Vector2
        // converts to a Vector3 with z 0.
        if (myAnimatedSprite != null && myAnimatedSprite.frameIndex < myFrameLocalOffsetForTongue.Length)
        {
            return myFrameLocalOffsetForTongue[myAnimatedSprite.frameIndex];
        }
        return Vector3.zero;
    }

    public void OnDrawGizmos()
    {
        PhysicElement physicElement = gameObject.GetComponent<PhysicElement>();

        // The gizmo is red when the physics collider is turned off by distance and green
        // otherwise. Its radius comes from the SphereCollider.
        if (physicElement.IsColliderDesactivatedByDistance)
        {
            Gizmos.color = Color.red;
        }
        else
        {
            Gizmos.color = Color.green;
        }

        Gizmos.DrawWireSphere(transform.position, (collider as SphereCollider).radius);
    }
    
    protected override void SetupSprites()
    {
        // Sprite setup happens only in play mode.
        if (Application.isPlaying && !IsUnderExecuteMode)
        {
            myAnimatedSprite.spriteContainer = OT.ContainerByName("Hook");
            myAnimatedSprite.animation = OT.AnimationByName("Hook");

            if (myHookIsPendulum)
            {
                myAnimatedSprite.PlayLoop("HookPendulum_idle");
            }
            else
            {
                myAnimatedSprite.PlayLoop("HookSlingshot_idle");
            }

            // Without this callback the in and out clips would never hand over to their looping
            // clips.
            myAnimatedSprite.onAnimationFinish = OnAnimationFinish;
            mCurrentAnimationTransitionType = AnimationTransitionType.None;

            myAnimatedSprite.depth = 8;
        }
    }

    public override void UpdateElement()
    {
        base.UpdateElement();
        if (myMovingElement.IsCurrentlyMoving())
        {
            SetSpritesPosition(false);
        }

        // When the sprite is out of view and a transition is pending, the handler is called
        // directly, jumping straight to the looping clip.
        if (myAnimatedSprite.outOfView && mCurrentAnimationTransitionType != AnimationTransitionType.None)
        {
            OnAnimationFinish(myAnimatedSprite);
        }
    }

    protected override void SetSpritesPosition(bool AtInit)
    {
        myAnimatedSprite.SetLogicalPosition(AtInit, mTransform.position);
    }
    
    #region Spritesheet callback

    public virtual bool IsSlingShotable()
    {
        return !myHookIsPendulum;
    }

    

    public virtual void OnAnimationFinish(OTObject owner)
    {
        // Callbacks from other sprites are ignored, and with None pending the switch does nothing.
        if (owner == myAnimatedSprite)
        {
            switch (mCurrentAnimationTransitionType)
            {
                case AnimationTransitionType.HookingStart:
                    mCurrentAnimationTransitionType = AnimationTransitionType.None;

                    if (myHookIsPendulum)
                    {
                        myAnimatedSprite.PlayLoop("HookPendulum_active");
                    }
                    else
                    {
                        myAnimatedSprite.PlayLoop("HookSlingshot_active");
                    }

                    break;

                case AnimationTransitionType.HookingEnd:
                    mCurrentAnimationTransitionType = AnimationTransitionType.None;

                    if (myHookIsPendulum)
                    {
                        myAnimatedSprite.PlayLoop("HookPendulum_idle");
                    }
                    else
                    {
                        myAnimatedSprite.PlayLoop("HookSlingshot_idle");
                    }

                    break;
            }
        }

    }
    #endregion

    public Vector3 GetVelocity()
    {
        // Speed times the unit direction toward the current waypoint target.
        return myMovingElement.CurrentSpeed * myMovingElement.GetCurrentDirection();
    }

    public virtual void HookingStart()
    {
        mCurrentAnimationTransitionType = AnimationTransitionType.HookingStart;
        if (myHookIsPendulum)
        {
            myAnimatedSprite.PlayOnce("HookPendulum_in");
        }
        else
        {
            myAnimatedSprite.PlayOnce("HookSlingshot_in");
        }
    }

    public virtual void HookingEnd()
    {
        mCurrentAnimationTransitionType = AnimationTransitionType.HookingEnd;
        if (myHookIsPendulum)
        {
            myAnimatedSprite.PlayOnce("HookPendulum_out");
        }
        else
        {
            // Only the slingshot plays a sound when unhooking.
            SoundManager.Instance.PlaySound2D("Slingshot_Unhooking", false, false, 0.0f, 1.0f);
            myAnimatedSprite.PlayOnce("HookSlingshot_out");
        }
    }
}
