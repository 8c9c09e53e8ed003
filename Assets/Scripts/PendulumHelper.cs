/*
 * Controls a single on-screen helper button for the pendulum move. Whether its sprite renders
 * depends on three things: Activate and Desactivate, the Hidden flag, and a rule that keeps it
 * invisible in chapter 2 before level 4. ChangePendulumHelperButtonState swaps the sprite between
 * on and off and may start a pulse. The pulse is a small state machine stepped each Update that
 * shrinks, grows and fades an overlay a set number of times. A click forwards the current helper
 * state to the player's pendulum behavior, and UpdateSurface pads the touch area by handedness.
 */
using UnityEngine;

public class PendulumHelper : SpriteButton
{
    public OTSprite mySprite;

    /// <summary>
    /// Pulses finished since the last Init; TimeOut compares it against myPulseCycleCount.
    /// </summary>
    private int mCordyCycleDone = 0;

    /// <summary>
    /// Offset from the release-bug button; x is mirrored for right-handed play.
    /// </summary>
    public Vector2 myOffsetFromReleaseBugButton = new Vector2(100, 100);
    /// <summary>
    /// Padding added to the touch rectangle; which side gets the inside padding depends on
    /// handedness.
    /// </summary>
    public Vector2 mySurfaceInsideOffset = new Vector2(20.0f, 20.0f);
    public Vector2 mySurfaceOutsideOffset = new Vector2(20.0f, 20.0f);

    public float myPulseCycleCount = 4.0f;
    public float myPulseDurationScaleDown = 0.5f;
    public float myPulseDurationScaleUp = 0.5f;
    public float myPulseDurationTimeOut = 0.25f;
    public float myPulseMaxScale = 1.25f;

    private float mPulseTimer = 0.0f;
    public MeshRenderer myPulseRenderer;

    /// <summary>
    /// Current phase of the pulse overlay; Inactive means no pulse is running.
    /// </summary>
    public CordyState myCurrentCordyState = CordyState.Inactive;

    private PlayerController mPlayer = null;

    private bool mHidden = false;
    private bool mActivated = false;

	private bool mIsAvailable = false;
	public bool IsAvailable
	{
		get{ return mIsAvailable; }
	}

    /// <summary>
    /// Last state given to ChangePendulumHelperButtonState; while Inactive, clicks do nothing.
    /// </summary>
    private PendulumHelperState mPendulumState = PendulumHelperState.Inactive;

    private Vector2 mOriginalSize = Vector2.zero;
    private bool mIsLeftHanded = false;

    private Transform mPulseTransform;
    /// <summary>
    /// Overlay scale captured in Awake; every pulse scale is a multiple of it.
    /// </summary>
    private Vector3 mOriginalScaleValues = Vector3.zero;

    private static PendulumHelper mInstance = null;
    public static PendulumHelper Instance
    {
        get { return mInstance; }
    }

    /// <summary>
    /// Registers the instance, then hides the label, pulse overlay and sprite, so nothing shows
    /// until Displayed or Activate turns them on.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        mInstance = this;
		mIsAvailable = false;

        mPulseTransform = myPulseRenderer.transform;
        mOriginalScaleValues = mPulseTransform.localScale;

        mIsButtonDisplayed = false;

        if (mTextMesh != null)
        {
            mTextMesh.gameObject.GetComponent<MeshRenderer>().enabled = false;
        }

        myPulseRenderer.enabled = false;

        mSpriteSetter.mySpriteToSet.GetComponent<MeshRenderer>().enabled = false;
    }

    protected override void Start()
    {
        base.Start();

        mPendulumState = PendulumHelperState.Inactive;

        // Unpadded size taken from the base surface, so UpdateSurface always pads from this rather
        // than from an already padded rectangle.
        mOriginalSize = new Vector2(mSurface.width, mSurface.height);

        // Detaching keeps the button's world position but frees it from the parent's transform.
        transform.parent = null;
    }

    public override bool Displayed
    {
        set
        {
            // Only a change is applied. The flag is stored even when the chapter rule below leaves
            // the renderers as they are.
            if (value != mIsButtonDisplayed)
            {
                mIsButtonDisplayed = value;

                ParamsObject Params = DataLoader.GetOrCreateParamObject();

                // True for any chapter other than 2, and in chapter 2 from level 4 on.
                if (Params.CurrentChapter != 2 || (Params.CurrentChapter == 2 && Params.CurrentLevel >= 4))
                {
                    mSpriteSetter.mySpriteToSet.GetComponent<MeshRenderer>().enabled = value;

                    if (mTextMesh != null)
                    {
                        mTextMesh.gameObject.GetComponent<MeshRenderer>().enabled = value;
                    }
                }
            }
        }
        get
        {
            return mIsButtonDisplayed;
        }
    }

    /// <summary>
    /// Marks the button active and shows it unless hidden. The pulse overlay reappears only if a
    /// pulse is under way.
    /// </summary>
    public void Activate()
    {
        mActivated = true;

        if (!mHidden)
        {
            ParamsObject Params = DataLoader.GetOrCreateParamObject();

            if (Params.CurrentChapter != 2 || (Params.CurrentChapter == 2 && Params.CurrentLevel >= 4))
            {
                Displayed = true;

                if (myCurrentCordyState != CordyState.Inactive)
                {
                    myPulseRenderer.enabled = true;
                }
            }
        }
    }

    public void Desactivate()
    {
        mActivated = false;

        Displayed = false;

        myPulseRenderer.enabled = false;
        // Hides the sprite even when Displayed was already false and the setter did nothing.
        mSpriteSetter.mySpriteToSet.GetComponent<MeshRenderer>().enabled = false;
    }

    public bool Hidden
    {
        set
        {
            // Hiding always turns off the button and pulse. Unhiding restores them only for an
            // activated button, under the same chapter rule.
            mHidden = value;

            if (mHidden)
            {
                Displayed = false;

                myPulseRenderer.enabled = false;
            }
            else
            {
                if (mActivated)
                {
                    ParamsObject Params = DataLoader.GetOrCreateParamObject();

                    if (Params.CurrentChapter != 2 || (Params.CurrentChapter == 2 && Params.CurrentLevel >= 4))
                    {
                        Displayed = true;

                        if (myCurrentCordyState != CordyState.Inactive)
                        {
                            myPulseRenderer.enabled = true;
                        }
                    }
                }
            }
        }
        get
        {
            return mHidden;
        }
    }

    public void UpdateButtonPosition()
    {
        // Caches the handedness that UpdateSurface reads, so this should run before the touch area
        // is relied on.
        mIsLeftHanded = Profile.Instance.GetLeftHandedOption();

        if (mIsLeftHanded)
        {
            // With the default offset (100, 100), left-handed puts the button at +100, +100 from
            // the release-bug button and right-handed at -100, +100.
            transform.position = ReleaseBugButton.Instance.gameObject.transform.position + new Vector3(myOffsetFromReleaseBugButton.x, myOffsetFromReleaseBugButton.y, 0);
        }
        else
        {
            transform.position = ReleaseBugButton.Instance.gameObject.transform.position + new Vector3(-myOffsetFromReleaseBugButton.x, myOffsetFromReleaseBugButton.y, 0);
        }

        mSpriteSetter.enabled = true;
    }

    public override void PlayButtonSound()
    {
        // The sound is skipped while already playing in the pool, so repeated presses don't stack
        // it.
        if (!SoundManager.Instance.IsSoundAlreadyPlayingInPool("Pendulum_Swinging"))
        {
            SoundManager.Instance.PlaySound2D("Pendulum_Swinging");
        }
    }

    /// <summary>
    /// Each pulse runs ScaleDown, ScaleUp, then TimeOut; with defaults that is 0.5 + 0.5 + 0.25 =
    /// 1.25 s. The count reaches 1 after the first pulse and pulsing repeats while it is at most 4,
    /// so five pulses play before Inactive.
    /// </summary>
    private void UpdateCordyState()
    {
        switch (myCurrentCordyState)
        {
            case CordyState.Init:
                {
                    // The overlay is enabled only when visible; the animation steps still run
                    // while hidden.
                    if (!mHidden && mActivated)
                    {
                        myPulseRenderer.enabled = true;
                    }

                    mCordyCycleDone = 0;

                    myPulseRenderer.material.SetColor("_Color", Color.white);
                    // Each pulse starts fully opaque at the maximum scale.
                    mPulseTransform.localScale = mOriginalScaleValues * myPulseMaxScale;
                    myCurrentCordyState = CordyState.ScaleDown;
                    mPulseTimer = 0.0f;
                }
                break;
            case CordyState.ScaleDown:
                {
                    mPulseTimer += Time.deltaTime;
                    if (mPulseTimer >= myPulseDurationScaleDown)
                    {
                        mPulseTransform.localScale = mOriginalScaleValues;
                        myCurrentCordyState = CordyState.ScaleUp;
                        mPulseTimer = 0.0f;
                    }
                    else
                    {
                        // Fraction of the phase elapsed, 0 to 1, used to shrink from the maximum
                        // scale to the original.
                        float wTime = Mathf.Clamp01((mPulseTimer) / myPulseDurationScaleDown);
                        mPulseTransform.localScale = Vector3.Slerp(myPulseMaxScale * mOriginalScaleValues, mOriginalScaleValues, wTime);
                    }
                    break;
                }
            case CordyState.ScaleUp:
                {
                    mPulseTimer += Time.deltaTime;
                    if (mPulseTimer >= myPulseDurationScaleUp)
                    {
                        mPulseTransform.localScale = myPulseMaxScale * mOriginalScaleValues;
                        Color wColor = Color.white;
                        wColor.a = 0.0f;
                        // Ends transparent at the maximum scale, so the TimeOut pause shows
                        // nothing.
                        myPulseRenderer.material.SetColor("_Color", wColor);
                        myCurrentCordyState = CordyState.TimeOut;
                        mPulseTimer = 0.0f;
                    }
                    else
                    {
                        float wTime = Mathf.Clamp01(mPulseTimer / myPulseDurationScaleUp);
                        mPulseTransform.localScale = Vector3.Slerp(mOriginalScaleValues, myPulseMaxScale * mOriginalScaleValues, wTime);

                        Color wColor = Color.white;
                        // The overlay fades as it grows; halfway through, alpha is 0.5.
                        wColor.a = 1.0f - wTime;
                        myPulseRenderer.material.SetColor("_Color", wColor);
                    }
                    break;
                }
            case CordyState.TimeOut:
                {
                    mPulseTimer += Time.deltaTime;
                    if (mPulseTimer >= myPulseDurationTimeOut)
                    {
                        ++mCordyCycleDone;
                        // Once the allowed pulses are done, the overlay is turned off and the
                        // machine stops.
                        if (mCordyCycleDone <= myPulseCycleCount)
                        {
                            mPulseTimer = 0.0f;
                            myPulseRenderer.material.SetColor("_Color", Color.white);
                            mPulseTransform.localScale = mOriginalScaleValues * myPulseMaxScale;
                            myCurrentCordyState = CordyState.ScaleDown;
                        }
                        else
                        {
                            myPulseRenderer.enabled = false;
                            myCurrentCordyState = CordyState.Inactive;
                        }
                    }

                    break;
                }
        }
    }

    protected override void UpdateSurface()
    {
        // Size is the original plus both paddings, e.g. 80 + 20 + 20 = 120. Left-handed, the
        // inside padding lies on the lower-x side; right-handed, the outside padding does. The
        // outside padding is always on the lower-y side.
        float wWidth = mOriginalSize.x + mySurfaceInsideOffset.x + mySurfaceOutsideOffset.x;
        float wHeight = mOriginalSize.y + mySurfaceInsideOffset.y + mySurfaceOutsideOffset.y;

        if (mIsLeftHanded)
        {
            mSurface = new Rect(mTransform.position.x - mySurfaceInsideOffset.x - mOriginalSize.x / 2f, mTransform.position.y - mySurfaceOutsideOffset.y - mOriginalSize.y / 2f, wWidth, wHeight);
        }
        else
        {
            mSurface = new Rect(mTransform.position.x - mySurfaceOutsideOffset.x - mOriginalSize.x / 2f, mTransform.position.y - mySurfaceOutsideOffset.y - mOriginalSize.y / 2f, wWidth, wHeight);
        }
    }
	
	protected override void Update()
	{
		base.Update();
		
        UpdateCordyState();

        // Availability is refreshed only while the button is shown, unhidden and active, and
        // otherwise keeps its last value; the off sprite means unavailable.
        if (Displayed && !mHidden && mActivated)
        {
            if (mSpriteSetter.mySpriteName == "btn_pendulumHelper_off")
            {
                mIsAvailable = false;
            }
            else
            {
                mIsAvailable = true;
            }
        }
	}

    /// <summary>
    /// Starts a pulse only when displayed. If one is already running, its current phase continues
    /// but the timer and cycle count restart.
    /// </summary>
    public void StartPulse()
    {
        if (mIsButtonDisplayed)
        {
            if (myCurrentCordyState == CordyState.Inactive)
            {
                myCurrentCordyState = CordyState.Init;
            }

            mCordyCycleDone = 0;
            mPulseTimer = 0.0f;
        }
    }

    public void ChangePendulumHelperButtonState(PendulumHelperState NewState)
    {
        // Repeated states are ignored. Both active states use the same on sprite and start a pulse
        // only if displayed and idle; Inactive shows the off sprite and stops the pulse.
        if (NewState != mPendulumState)
        {
            switch (NewState)
            {
                case PendulumHelperState.Inactive:
                    {
                        NormalSprite = "btn_pendulumHelper_off";
                        PushedSprite = "btn_pendulumHelper_off";

                        mSpriteSetter.mySpriteName = "btn_pendulumHelper_off";
                        mSpriteSetter.enabled=true;

                        myPulseRenderer.enabled = false;
                        myCurrentCordyState = CordyState.Inactive;
                        break;
                    }
                case PendulumHelperState.OpportunityWindow:
                case PendulumHelperState.BestZone:
                    {
                        NormalSprite = "btn_pendulumHelper";
                        PushedSprite = "btn_pendulumHelper";

                        mSpriteSetter.mySpriteName = "btn_pendulumHelper";
                        mSpriteSetter.enabled = true;

                        if (mIsButtonDisplayed)
                        {
                            if (myCurrentCordyState == CordyState.Inactive)
                            {
                                myCurrentCordyState = CordyState.Init;
                            }
                        }
                        break;
                    }
            }

            mPendulumState = NewState;
        }
    }

    /// <summary>
    /// Applies the off state even when already inactive; the sprite setter is re-enabled only if
    /// the sprite actually changes.
    /// </summary>
    public void ResetPendulumHelper()
    {
        NormalSprite = "btn_pendulumHelper_off";
        PushedSprite = "btn_pendulumHelper_off";

        if (mSpriteSetter.mySpriteName != "btn_pendulumHelper_off")
        {
            mSpriteSetter.mySpriteName = "btn_pendulumHelper_off";
            mSpriteSetter.enabled = true;
        }

        myPulseRenderer.enabled = false;

        myCurrentCordyState = CordyState.Inactive;
        mPendulumState = PendulumHelperState.Inactive;
    }

    public void PendulumHelperClicked()
    {
        // The player is looked up on the first click and cached.
        if (mPlayer == null)
        {
            mPlayer = GameController.Instance.Player;
        }

        if (mPendulumState != PendulumHelperState.Inactive)
        {
            // The current helper state is passed to either the pendulum behavior or the transition
            // into it. In any other behavior the click does nothing.
            if (mPlayer.myCurrentBehavior == BehaviorList.Pendulum)
            {
                (mPlayer.GetCurrentBehavior() as BHVPendulum).GiveSomePushing(mPendulumState);
            }
            else if (mPlayer.myCurrentBehavior == BehaviorList.ToPendulum)
            {
                (mPlayer.GetCurrentBehavior() as TransitionToPendulum).GiveSomePushing(mPendulumState);
            }
        }
    }

}
