/*
 * Drives an on-screen button that shows how many bugs are held and asks the player object to
 * release them when clicked. Its visible state rests on mActivated and mHidden, set through
 * Activate, Desactivate and Hidden, and on mIsButtonDisplayed, set through Displayed. Activate and
 * the Hidden setter turn the display on only when the button is activated and not hidden. A pulse
 * ring is animated each frame by a state machine that UpdateBugButton starts when the bug count
 * changes. Displayed, Activate and Hidden do nothing in chapter 2 below level 8.
 */
using UnityEngine;

/// <summary>
/// Pulse phases, advanced by UpdateCordyState in the order Init, ScaleDown, ScaleUp, TimeOut,
/// looping back to ScaleDown until the cycle count is used up.
/// </summary>
public enum CordyState
{
	Inactive,
	Init,
	ScaleDown,
	ScaleUp,
	TimeOut
}

public class ReleaseBugButton : SpriteButton
{
	public OTSprite mySprite;
	public MeshRenderer myPulseRenderer;	
	/// <summary>
	/// Compared with the number of finished pulses using &lt;=, so 4 gives five pulses before the
	/// ring stops.
	/// </summary>
	public float myPulseCycleCount = 4;
	public float myPulseDurationScaleDown = 0.5f;
	public float myPulseDurationScaleUp = 0.5f;
	public float myPulseDurationTimeOut = 0.25f;
	public float myPulseMaxScale = 1.25f;
	public CordyState myCurrentCordyState = CordyState.Inactive;

	/// <summary>
	/// Margins added around the sprite's size to form the touch rectangle; which margin lies on the
	/// left side depends on handedness in UpdateSurface.
	/// </summary>
	public Vector2 mySurfaceInsideOffset = new Vector2(20, 20);
	public Vector2 mySurfaceOutsideOffset = new Vector2(20, 20);
	
	Vector2 mOriginalSize = Vector2.zero;
	int mCordyCycleDone;
	Vector3 mOriginalScaleValues = Vector3.zero;
	PlayerController mPlayer;
	
	bool mHidden;
	bool mActivated;
	float mPulseTimer;
	Transform mPulseTransform;

	int mBugCount;

	/// <summary>
	/// Holds whichever instance ran Awake last; read through Instance.
	/// </summary>
	private static ReleaseBugButton mInstance = null;
	bool mIsLeftHanded;

	bool mIsAvailable;
	
	public bool IsAvailable
	{
		get
		{
			return mIsAvailable;
		}	
	}

	public static ReleaseBugButton Instance
	{
		get { return mInstance; }
	}

	protected override void Awake()
	{
		base.Awake();
		mInstance = this;
		mPulseTransform = myPulseRenderer.transform;
		// Base scale of the pulse ring; every pulse scale is this value times 1 or times
		// myPulseMaxScale.
		mOriginalScaleValues = mPulseTransform.localScale;
		mIsButtonDisplayed = false; 
		if(mTextMesh != null)
		{
			mTextMesh.gameObject.GetComponent<MeshRenderer>().enabled = false;
		}

		myPulseRenderer.enabled = false;
		
		mSpriteSetter.mySpriteToSet.GetComponent<MeshRenderer>().enabled = false;
	}

	protected override void Start()
	{
		base.Start();
		// The size is captured once after base.Start, and UpdateSurface keeps building the touch
		// area from it.
		mOriginalSize = new Vector2(mSurface.width, mSurface.height);
		// Detaches the button to the scene root; assigning transform.parent keeps the world
		// position.
		transform.parent = null;
	}

	public override void OnEnable()
	{	
		// Does not call the base OnEnable; it only clears the availability and display flags and
		// leaves the renderers as they are.
		mIsAvailable = false;	
		mIsButtonDisplayed = false;
	}
	
	public override bool Displayed
	{
		get
		{
			return mIsButtonDisplayed;
		}
		set
		{
			ParamsObject param = DataLoader.GetOrCreateParamObject();
			// Passes for any chapter other than 2, and for chapter 2 from level 8 on; chapter 2
			// level 5, for example, leaves the flag and renderers unchanged.
			if ((param.CurrentChapter != 2) || ((param.CurrentChapter == 2)  && (param.CurrentLevel >= 8)))
			{
				// Renderers are touched only when the value changes. Hiding also turns the pulse
				// ring off, but showing does not turn it back on.
				if(value != mIsButtonDisplayed)
				{
					mIsButtonDisplayed = value;
					mSpriteSetter.mySpriteToSet.GetComponent<MeshRenderer>().enabled = value;
					if(mTextMesh != null)
					{
						mTextMesh.gameObject.GetComponent<MeshRenderer>().enabled = value;
					}
					if(value == false)
					{
						myPulseRenderer.enabled = false;
					}
				}
			}
		}
	}
	
	public void Activate()
	{
		ParamsObject param = DataLoader.GetOrCreateParamObject();
		if ((param.CurrentChapter != 2) || ((param.CurrentChapter == 2)  && (param.CurrentLevel >= 8)))
		{
			mActivated = true;

			if(!mHidden)
			{
				Displayed = true;

				// Shows the ring only if a pulse is already running.
				if(myCurrentCordyState != CordyState.Inactive)
				{	 		
					myPulseRenderer.enabled = true;
				}
			}
		}		
	}

	/// <summary>
	/// Unlike Activate and Hidden, this is not gated by chapter and level.
	/// </summary>
	public void Desactivate()
	{
		mActivated = false;
		Displayed = false;
		myPulseRenderer.enabled = false;
		
		mSpriteSetter.mySpriteToSet.GetComponent<MeshRenderer>().enabled = false;
	}  

	public bool Hidden
	{
		get
		{
			return mHidden;
		}
		set
		{
			ParamsObject param = DataLoader.GetOrCreateParamObject();
			if ((param.CurrentChapter != 2) || ((param.CurrentChapter == 2)  && (param.CurrentLevel >= 8)))
			{
				mHidden = value;

				// Unhiding restores the button only if it is activated; otherwise it stays off.
				if(mHidden)
				{
					Displayed = false;
					myPulseRenderer.enabled = false;
					
					mSpriteSetter.mySpriteToSet.GetComponent<MeshRenderer>().enabled = false;
				}
				else if(mActivated)
				{
					Displayed = true;
					
					mSpriteSetter.mySpriteToSet.GetComponent<MeshRenderer>().enabled = true;
					if(myCurrentCordyState != CordyState.Inactive)
					{
						myPulseRenderer.enabled = true;
					}
				}
			}
		}
	}	

	public void UpdateButtonPosition()
	{	
		// The option is re-read on each call and cached for UpdateSurface.
		mIsLeftHanded = Profile.Instance.GetLeftHandedOption();
		if(mIsLeftHanded)
		{
			Dock dock = gameObject.GetComponent<Dock>();
			dock.DockingPosition = Dock.DockPosition.bottom_right;
			dock.UpdatePosition();	
		}
		else
		{
			Dock dock = gameObject.GetComponent<Dock>();
			dock.DockingPosition = Dock.DockPosition.bottom_left;
			dock.UpdatePosition();	
		}
		mSpriteSetter.enabled = true;
		SetText(TextAnchor.MiddleRight);
	}
	
	public override void PlayButtonSound()
	{
	}

	void UpdateCordyState()
	{
		switch(myCurrentCordyState)
		{
			case CordyState.Init:			
			{
				if( (!mHidden) && (mActivated) )
				{
					myPulseRenderer.enabled = true;
				}
				
				// Init lasts a single frame: it resets the ring to full opacity at maximum scale
				// and hands over to ScaleDown.
				myPulseRenderer.material.SetColor("_Color", Color.white);
				
				mPulseTransform.localScale = mOriginalScaleValues * myPulseMaxScale;
				myCurrentCordyState = CordyState.ScaleDown;
				mPulseTimer = 0.0f;
				mCordyCycleDone = 0;
				break;
			}
			case CordyState.ScaleDown:
			{
				mPulseTimer += Time.deltaTime;
				
				if(mPulseTimer >= myPulseDurationScaleDown)
				{
					mPulseTransform.localScale = mOriginalScaleValues;
					myCurrentCordyState = CordyState.ScaleUp;
					mPulseTimer = 0.0f;		
				}
				else
				{
					// With a 0.5 s duration, 0.25 s in gives t = 0.5, halfway from the enlarged
					// scale back to the base one by spherical interpolation.
					float t = Mathf.Clamp01(mPulseTimer / myPulseDurationScaleDown);
					
					mPulseTransform.localScale = Vector3.Slerp(myPulseMaxScale * mOriginalScaleValues, mOriginalScaleValues, t);
				}
					
				break;
			}
			case CordyState.ScaleUp:
			{
				mPulseTimer += Time.deltaTime;

				if(mPulseTimer >= myPulseDurationScaleUp)
				{				
					mPulseTransform.localScale = myPulseMaxScale * mOriginalScaleValues;
					Color elementColor = Color.white; 
					elementColor.a = 0.0f;
				
					myPulseRenderer.material.SetColor("_Color", elementColor);

					myCurrentCordyState = CordyState.TimeOut;
					mPulseTimer = 0.0f;
				}
				else
				{
					float t = Mathf.Clamp01(mPulseTimer / myPulseDurationScaleUp);
					
					mPulseTransform.localScale = Vector3.Slerp(mOriginalScaleValues, myPulseMaxScale * mOriginalScaleValues, t);

					Color elementColor = Color.white; 
					// The ring fades as it grows: at t = 0.5 alpha is 0.5, reaching 0 at the end,
					// so TimeOut waits with the ring invisible.
					elementColor.a = 1 - t;					
					myPulseRenderer.material.SetColor("_Color", elementColor);
				}
					
				break;
			}
			case CordyState.TimeOut:
			{
				mPulseTimer += Time.deltaTime;
				
				if(mPulseTimer >= myPulseDurationTimeOut)
				{
					mCordyCycleDone += 1;
					
					// Counts finished pulses. Once the count exceeds myPulseCycleCount the ring is
					// switched off, and the machine stays idle until UpdateBugButton restarts it.
					if(mCordyCycleDone <= myPulseCycleCount)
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
			case CordyState.Inactive:
			{				
				break;
			}
		}
	}

	protected override void UpdateSurface()
	{
		// A 100 x 50 sprite with both margins at 20 gives a 140 x 90 rectangle. When left-handed,
		// the left edge sits the inside margin left of the sprite, otherwise the outside margin;
		// the bottom always uses the outside margin.
		float width = mOriginalSize.x + mySurfaceInsideOffset.x + mySurfaceOutsideOffset.x;
		float height = mOriginalSize.y + mySurfaceInsideOffset.y + mySurfaceOutsideOffset.y;
		
		if(mIsLeftHanded)
		{
			mSurface = new Rect( mTransform.position.x - mySurfaceInsideOffset.x - mOriginalSize.x / 2, mTransform.position.y - mySurfaceOutsideOffset.y - mOriginalSize.y / 2, width, height);
		}
		else
		{
			mSurface = new Rect( mTransform.position.x - mySurfaceOutsideOffset.x - mOriginalSize.x / 2, mTransform.position.y - mySurfaceOutsideOffset.y - mOriginalSize.y / 2, width, height);
		}
	}

	protected override void Update()
	{
		base.Update();
		UpdateCordyState();
		// Availability is recomputed only while displayed, unhidden and activated; otherwise the
		// last value stays until OnEnable clears it. The off sprite marks nothing to release.
		if(mIsButtonDisplayed )
		{
			if(!mHidden && mActivated)
			{
				if(mSpriteSetter.mySpriteName == "btn_releasebug_off")
				{
					mIsAvailable = false;
				}
				else
				{
					mIsAvailable = true;
				}
			}
		}
	}

	public void UpdateBugButton(bool isBigBugTrapped, int NewBugCount)
	{
		if(NewBugCount > 0)
		{
			// A pulse starts only when the count changed, the button is shown and no pulse is
			// running, so repeated calls with the same count do not restart it.
			if( (mBugCount != NewBugCount) && (mIsButtonDisplayed) && (myCurrentCordyState == CordyState.Inactive) )
			{
				myCurrentCordyState = CordyState.Init;
			}

			if(isBigBugTrapped)
			{
				// The sprite setter is re-enabled only when the sprite name actually changes.
				if(mSpriteSetter.mySpriteName != "btn_releasebigbug")
				{
					NormalSprite = "btn_releasebigbug";
					PushedSprite = "btn_releasebigbug";
					mSpriteSetter.mySpriteName = "btn_releasebigbug";
					mSpriteSetter.enabled = true;
				}		
			}
			else
			{
				if(mSpriteSetter.mySpriteName != "btn_releasebug")
				{
					NormalSprite = "btn_releasebug";
					PushedSprite = "btn_releasebug";
					mSpriteSetter.mySpriteName = "btn_releasebug";
					mSpriteSetter.enabled = true;
				}		
			}		
			
			UpdateText(NewBugCount.ToString());
		}
		else
		{
			// A count of zero or less switches to the off sprite, clears the text and stops any
			// pulse.
			ResetBugToButton();	
		}

		mBugCount = NewBugCount;
	}

	public void ResetBugToButton()
	{
		NormalSprite = "btn_releasebug_off";
		PushedSprite = "btn_releasebug_off";
		if(mSpriteSetter.mySpriteName != "btn_releasebug_off")
		{
			mSpriteSetter.mySpriteName = "btn_releasebug_off";
			mSpriteSetter.enabled = true;
		}

		UpdateText(string.Empty);
		mBugCount = 0;
		myPulseRenderer.enabled = false;
		myCurrentCordyState = CordyState.Inactive;	
		
	}
	
	public void ReleaseBugClicked()
	{
		if(!mIsButtonDisplayed || mHidden)
		{
			return;
		}

		// The player is looked up once and cached; if it is still null, the click does nothing.
		if(mPlayer == null)
		{
			mPlayer = GameController.Instance.Player;
		}
		
		if(mPlayer != null)
		{
			mPlayer.ReleaseAnykindOfBug(true);
		}
	}
}
