/*
 * Switches the restart button between a camera sprite and a replay sprite, and runs an optional
 * pulse ring behind it. SetCameraSprite picks the camera sprite and, in early chapter 2 levels,
 * sets the state to Init. SetReplaySprite picks the replay sprite and stops the pulse. Update
 * moves the pulse state machine on by one step each frame: Init resets the ring, ScaleDown shrinks
 * it, ScaleUp grows and fades it, and TimeOut waits before it loops or goes Inactive. Awake must
 * run before any of this, because it records the pulse transform and the base scale that every
 * step scales from.
 */
using UnityEngine;

public class RestartButton : MonoBehaviour
{
	public SpriteButton mySpriteButton;
	public SpriteSetter mySpriteSetter;
	public MeshRenderer myPulseRenderer;
	/// <summary>
	/// The camera sprite pulses only in chapter 2 up to and including this level.
	/// </summary>
	public int myPulseTutoLevelIsActiveUntilLevel = 2;	
	public string myCameraSpriteName = "btn_camera";
	public string myInGameSpriteName = "btn_replay_ingame";
	public int myPulseCycleCount = 4;
	public float myPulseDurationScaleDown = 0.5f;
	public float myPulseDurationScaleUp = 0.5f;
	public float myPulseDurationTimeOut = 0.25f;
	public float myPulseMaxScale = 1.25f;
	public CordyState myCurrentCordyState = CordyState.Inactive;
	
	int mCordyCycleDone;
	Vector3 mOriginalScaleValues = Vector3.zero;
	float mPulseTimer;
	Transform mPulseTransform;	

	/// <summary>
	/// Set in Awake, so the last RestartButton to wake replaces any earlier one.
	/// </summary>
	public static RestartButton Instance;

	public void Awake()
	{
		Instance = this;

		// myPulseRenderer must be assigned in the inspector. Its starting local scale is kept as
		// the base size for the whole animation.
		mPulseTransform = myPulseRenderer.transform;
		mOriginalScaleValues = mPulseTransform.localScale;

		myPulseRenderer.enabled = false;
	}

	public void SetCameraSprite()
	{
		ParamsObject param = DataLoader.GetOrCreateParamObject();

		// With the default limit of 2, chapter 2 levels 1 and 2 pulse, level 3 does not, and no
		// other chapter pulses.
		if( (param.CurrentChapter == 2) && (param.CurrentLevel <= myPulseTutoLevelIsActiveUntilLevel) )
		{
			// Only flags the start; the renderer is turned on and the scale reset on the next
			// Update.
			myCurrentCordyState = CordyState.Init;	
		}
		else
		{
			myCurrentCordyState = CordyState.Inactive;	
			myPulseRenderer.enabled = false;
		}
		// Clears the cycle counter again, even though Init clears it on the next update.
		mCordyCycleDone = 0;

		mySpriteSetter.mySpriteName = myCameraSpriteName;
		mySpriteSetter.enabled = true;
		mySpriteButton.NormalSprite = myCameraSpriteName;
		mySpriteButton.PushedSprite = myCameraSpriteName;
	}
	
	public void SetReplaySprite()
	{
		// Setting the counter to its limit, together with Inactive, keeps a pulse from continuing
		// after the switch to the replay sprite.
		mCordyCycleDone = myPulseCycleCount;
		mySpriteSetter.mySpriteName = myInGameSpriteName;
		mySpriteSetter.enabled = true;
		mySpriteButton.NormalSprite = myInGameSpriteName;
		mySpriteButton.PushedSprite = myInGameSpriteName;
		myPulseRenderer.enabled = false;
		myCurrentCordyState = CordyState.Inactive;	
	}
	
	public void Update()
	{
		UpdateCordyState();
	}
	
	void UpdateCordyState()
	{
		switch(myCurrentCordyState)
		{
		
		case CordyState.Inactive:
			// While inactive the renderer is switched off every frame, so enabling it from outside
			// does not last.
			if(myPulseRenderer.enabled == true)
			{
				myPulseRenderer.enabled = false;
			}
			break;
		
		case CordyState.Init:
			myPulseRenderer.enabled = true;
			myPulseRenderer.material.SetColor("_Color", Color.white);
			mPulseTransform.localScale = mOriginalScaleValues * myPulseMaxScale;
			myCurrentCordyState = CordyState.ScaleDown;
			mPulseTimer = 0.0f;
			mCordyCycleDone = 0;
			break;	
			
		case CordyState.ScaleDown:
			mPulseTimer += Time.deltaTime;
			
			if(mPulseTimer >= myPulseDurationScaleDown)
			{
				mPulseTransform.localScale = mOriginalScaleValues;
				myCurrentCordyState = CordyState.ScaleUp;
				mPulseTimer = 0.0f;		
			}
			else
			{
				// t runs from 0 to 1 over myPulseDurationScaleDown. With 0.5 s, at 0.25 s t is 0.5
				// and the ring sits at about 1.125 times its base scale.
				float t = Mathf.Clamp01(mPulseTimer / myPulseDurationScaleDown);
				
				mPulseTransform.localScale = Vector3.Slerp(myPulseMaxScale * mOriginalScaleValues, mOriginalScaleValues, t);
			}
			
			break;
			
			
		case CordyState.ScaleUp:
			mPulseTimer += Time.deltaTime;

			if(mPulseTimer >= myPulseDurationScaleUp)
			{				
				// The grow step ends at full size and fully transparent, so nothing shows during
				// the TimeOut wait.
				mPulseTransform.localScale = myPulseMaxScale * mOriginalScaleValues;
				Color elementColor2 = Color.white; 
				elementColor2.a = 0.0f;
				myPulseRenderer.material.SetColor("_Color", elementColor2);
				myCurrentCordyState = CordyState.TimeOut;
				mPulseTimer = 0.0f;
			}
			else
			{
				float t = Mathf.Clamp01(mPulseTimer / myPulseDurationScaleUp);
				
				mPulseTransform.localScale = Vector3.Slerp(mOriginalScaleValues, myPulseMaxScale * mOriginalScaleValues, t);

				Color elementColor2 = Color.white; 
				elementColor2.a = 1 - t;					
				myPulseRenderer.material.SetColor("_Color", elementColor2);
			}
			
			break;

		case CordyState.TimeOut:
			mPulseTimer += Time.deltaTime;
			
			if(mPulseTimer >= myPulseDurationTimeOut)
			{
				// With the defaults, five cycles of 1.25 s each run for about 6.25 s before the
				// ring switches off.
				mCordyCycleDone += 1;
				
				// As in ReleaseBugButton, <= gives one more cycle than myPulseCycleCount.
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
	}
	
}
