/*
 * Runs a horizontal carousel of buttons that snaps to docks. Touch drags and arrow keys move
 * ButtonsBanner, and on release a velocity carries it to a target dock, where it snaps exactly.
 * Buttons are the banner's children sorted by name, so index i is dock i, and a parallel list of
 * locked flags decides which can be pressed. Every move ends in ClampChaptersPosition, which
 * bounds the banner and refreshes each button's scale and enabled state around mTargetDock. Input
 * is read only while the named screen has focus, and in chapter mode the dock it lands on becomes
 * the current chapter.
 */
using UnityEngine;
using System.Collections.Generic;
using NGame;

public class PanelSwipe : MonoBehaviour
{
	/// <summary>
	/// Minimum per-frame drag, in 1024-wide reference units, that counts as movement.
	/// </summary>
	const float SWIPE_THRESHOLD = 5.0f;
	const float SWIPE_VELOCITY = 30;
	/// <summary>
	/// On release, the last drag delta must exceed this magnitude to count as a fling toward the
	/// adjacent dock.
	/// </summary>
	const float MIN_DISTANCE = 5;
	const float MIN_DISPLACEMENT_BEFORE_PAN = 5;
	
	public enum LockType
	{
		Chapter,
		BlooBuzzStore,
	}
	
	public int ActiveButtonCount = 1;
	public bool UpdateButtonScale = true;
	public bool CenterOnScreen = true;
	public string ScreenName = string.Empty;
	public GameObject ChapterOffseter;
	public GameObject ButtonsBanner;
	
	public int ZoneCount = 7;
	public float MaxVelocity = 50.0f;
	/// <summary>
	/// Per-frame growth of the snap speed once within 60 units of the target: -30 becomes -39, then
	/// about -50.7.
	/// </summary>
	float mSnapAccelerationFactor = 0.3f;
	Vector2 startPos; 
	
	Vector3 prevPos;
	Vector2 mCurrentDelta;
	/// <summary>
	/// Signed auto-scroll speed in units per frame. Negative moves toward higher docks, and zero
	/// means the banner is at rest.
	/// </summary>
	float mRemainingVelocity;
	/// <summary>
	/// Dock the banner is heading to or resting on; input paths clamp it to 0..ZoneCount-1.
	/// </summary>
	int mTargetDock;
	bool mHasMoved;
	
	bool mFirstFrame = true;
	

	/// <summary>
	/// mMinPosX is never assigned and stays zero, so the banner's x is held between -mMaxPosX and
	/// 0.
	/// </summary>
	float mMinPosX;
	float mMaxPosX;
	
	public int DockZoneSize = 550;
	int REFERENCE_SCREEN_SIZE = 1366;
	
	float mBannerStartXpos;

	bool mSwipeLocked;
	List<SpriteButton> mButtons = new List<SpriteButton>();
	
	/// <summary>
	/// Parallel to mButtons by index; true keeps that button disabled even inside the active range.
	/// </summary>
	List<bool> mLockedButtons = new List<bool>();
	
	float mCurrentChapterScale = 1f;
	float mCurrentChapterScaleDelta = 0.3f;
	
	public PanelSwipe.LockType UseChapterLock = PanelSwipe.LockType.Chapter;
	
	void Start ()
	{
		SetButtonPosition();
	}
	
	void SetButtonPosition()
	{
		
		
		Vector3 lowerLeft = Camera.main.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, 0));
		Vector3 upperRight = Camera.main.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, 0));
		float screenWidth = upperRight.x - lowerLeft.x;
		
		if(CenterOnScreen)
		{
			// Worked: with a world width of 1024, (1366 - 1024) / 4 = 85.5, so x = (int)4.5 = 4.
			// The y is kept and z becomes 0.
			ChapterOffseter.transform.position = new Vector3((int)(90 - ((REFERENCE_SCREEN_SIZE-screenWidth)/4)),ChapterOffseter.transform.position.y);
		}
		
		foreach (Transform child in ButtonsBanner.transform) 
        {
			// Each child must carry a SpriteButton. Later loops index this list up to ZoneCount,
			// so there must be at least that many children.
			mButtons.Add(child.gameObject.GetComponent<SpriteButton>());
        }
		// Sorting by name makes list order match dock order, whatever the hierarchy order is.
		mButtons.Sort(CompareButtonByName);

		UpdateLockedButton();		

		// With the default 7 zones of 550, mMaxPosX is 3300.
		mMaxPosX = mMinPosX + ((ZoneCount - 1) * DockZoneSize);
		
		// Dock targets are offsets from this starting position.
		mBannerStartXpos = ButtonsBanner.transform.localPosition.x;

	}
	
	int CompareButtonByName(SpriteButton a , SpriteButton b)
	{
		return a.name.CompareTo(b.name);
	}
	
	/// <summary>
	/// Rebuilds one locked flag per banner button, in the buttons' name order; in store mode a
	/// purchased item counts as locked.
	/// </summary>
	public void UpdateLockedButton()
	{
		// Cleared so repeated calls keep exactly one flag per button, aligned with mButtons.
		mLockedButtons.Clear();
		int i = 0;
		foreach (SpriteButton button in mButtons) 
        {
			if(UseChapterLock == LockType.Chapter)
			{
				mLockedButtons.Add(false);
			}
			else
			{
				// A parameter found as a key in the store table is mapped to its bundle id before
				// the purchase check; otherwise it is checked as given.
				string mCB = button.CallbackParameter;
				if(ProjectConfig.BlooBuzzStore_Gobber.ContainsKey(mCB))
				{
					mLockedButtons.Add(Profile.Instance.IsItemPurchased(ProjectConfig.BlooBuzzStore_Gobber[mCB]));
				}
				else
				{
					mLockedButtons.Add(Profile.Instance.IsItemPurchased(mCB));
				}
			}
			i++;
        }
	}
	
	public void SwipeLocked(bool enabled)
	{
		mSwipeLocked = enabled;
	}
	
	void Update()
	{
		// All input and auto-scroll run only while ScreenName has focus. The one-time button
		// refresh at the end runs regardless.
		if(ScreenManager.Instance.HaveFocus(ScreenName))
		{
		
			ParamsObject Params = DataLoader.GetOrCreateParamObject();
			
			// Redirect the player to the Facebook post screen, if we need to.
			if(Params.GotoNextChapterOnLoading)		
			{
				// Chapter N reads entry N-1. A nonzero entry, or chapter 7, asks for the post
				// unless one was already sent for that chapter.
				if(ProjectConfig.BonusLevelUnlockAfterChapterPost[Params.CurrentChapter-1] != 0 || Params.CurrentChapter == 7)
				{
					if(!Profile.Instance.IsFacebookPostSent(Params.CurrentChapter))
					{
						PostFacebookMessage();
					}
				}
				
				// The flag is consumed, then the banner is sent one dock forward at half the
				// maximum speed.
				Params.GotoNextChapterOnLoading = false;
				
				mRemainingVelocity = - MaxVelocity / 2;
				mTargetDock ++;	
				
		        mTargetDock = Mathf.Clamp(mTargetDock, 0, ZoneCount - 1);
			}
			
			if(Input.GetKeyUp(KeyCode.RightArrow) && ! mSwipeLocked)
			{
				// Next Dock...
				mRemainingVelocity = - MaxVelocity / 2;
				if(mTargetDock < ZoneCount - 1)
				{
					mTargetDock ++;
				}
			}
			else if(Input.GetKeyUp(KeyCode.LeftArrow) && ! mSwipeLocked)
			{
				// Previous Dock...
				mRemainingVelocity = MaxVelocity / 2;
				if(mTargetDock > 0)
				{
					mTargetDock --;
				}
			}
			
			if(Input.touchCount == 1 && ! mSwipeLocked)
			{
				Touch touch = Input.touches[0];
		        switch (touch.phase)
		        {
			            case TouchPhase.Began:
			                startPos = touch.position;
				            prevPos = startPos;
				            mCurrentDelta = new Vector2(0,0);
							mHasMoved = false;
			                break;
			            case TouchPhase.Moved:

							
				            // Rescales the drag to a 1024-pixel reference width, so 10 px on a
				            // 2048-wide screen gives 5.
				            float deltaX = (touch.position.x - prevPos.x) * 1024 / Screen.width;
				            
				            // Smaller motion leaves prevPos unchanged, so small moves add up until
				            // the threshold is crossed.
				            if(prevPos.x != touch.position.x && Mathf.Abs(deltaX) > SWIPE_THRESHOLD)
				            {
								mHasMoved = true;
	                            SetButtonsState(false);
								
								mCurrentDelta.x = deltaX;
				                mCurrentDelta.y = 0;
								mRemainingVelocity = 0.0f;
								
				                // Move our object
				                ButtonsBanner.transform.Translate(mCurrentDelta);
				                prevPos = touch.position;
				                
				                ClampChaptersPosition();
				            }
			                break;
			            case TouchPhase.Ended:
		                    SetButtonsState(true);

				            if (mHasMoved)
				            {
								
				            	// A positive final delta (finger moving right) targets the
				            	// previous dock and a negative one the next. For example, a delta
				            	// of -12 gives velocity -30 and FindNextDock.
				            	mRemainingVelocity = Mathf.Clamp(mCurrentDelta.x, - MaxVelocity, MaxVelocity);
				            	
								if(mRemainingVelocity > MIN_DISTANCE)
				            	{
									mRemainingVelocity = SWIPE_VELOCITY;
				            		mTargetDock = FindPreviousDock();
				            	}
				            	else if(mRemainingVelocity < - MIN_DISTANCE)
				            	{
									mRemainingVelocity = - SWIPE_VELOCITY;
				            		mTargetDock = FindNextDock();
				            	}
				            	else if(startPos.x != touch.position.x)
				            	{
				            		// A small final delta picks the nearest dock; a release with
				            		// no net horizontal travel keeps the old target.
				            		mTargetDock = FindClosestDock();
				            	}
				            	
								mTargetDock = Mathf.Clamp(mTargetDock, 0, ZoneCount - 1);
				            }
			                break;
		
		        }
			}
			else // frame without movement
			{
				if(mRemainingVelocity != 0)
				{
					// Target in positive terms; when docked, the banner itself sits at -TargetX.
					float TargetX = mBannerStartXpos + mTargetDock * DockZoneSize;
					ButtonsBanner.transform.Translate(new Vector2(mRemainingVelocity, 0));

					float distance = 0;
					if(mRemainingVelocity > 0)
					{
						// Distance left to travel, computed from magnitudes. It turns negative
						// once the banner overshoots, which still triggers the snap below.
						distance = Mathf.Abs (ButtonsBanner.transform.localPosition.x) - Mathf.Abs (TargetX);
					}
					else
					{
						distance = Mathf.Abs (TargetX) - Mathf.Abs(ButtonsBanner.transform.localPosition.x);

					}
					
					if(distance < 60) // start snapping
					{
						if(mRemainingVelocity > 0)
						{
							// Inside 60 units the speed grows 30% per frame, whichever the
							// direction.
							mRemainingVelocity += mRemainingVelocity * mSnapAccelerationFactor;
						}
						else
						{
							mRemainingVelocity += mRemainingVelocity * mSnapAccelerationFactor;
						}
					}
					else
					{
						if(mRemainingVelocity > 0)
						{
							// Farther out, the speed's magnitude is held between 0.5 and
							// SWIPE_VELOCITY, so a weak fling still arrives.
							mRemainingVelocity = Mathf.Clamp(mRemainingVelocity, 0.5f, SWIPE_VELOCITY);
						}
						else
						{
							mRemainingVelocity = Mathf.Clamp(mRemainingVelocity, -SWIPE_VELOCITY, -0.5f);
						}
					}
					
					if( distance < 5)
					{
						if(UseChapterLock == LockType.Chapter)
						{
							// Docks are zero-based and chapters one-based, so resting on dock 2
							// selects chapter 3.
							Params.CurrentChapter = Mathf.Clamp(mTargetDock+1,0, ZoneCount);
							Profile.Instance.SetLastSelectedChapter(Params.CurrentChapter);
						}
						
						mRemainingVelocity = 0.0f;
						// Snaps exactly onto the dock, cancelling any overshoot.
						ButtonsBanner.transform.localPosition = new Vector3(-TargetX, ButtonsBanner.transform.localPosition.y, ButtonsBanner.transform.localPosition.z);
					}
					
					ClampChaptersPosition();
				}
			}
		}
		
		if(mFirstFrame)
		{
			// Runs after the first Update even without focus, so scales and states are set before
			// any input.
			UpdateButtonSizeAndState();
		}
		mFirstFrame = false;
	}
	
	/// <summary>
	/// Does nothing when posting is off in the config. Otherwise it records the finished chapter
	/// and opens the info screen as a post prompt, or as a login prompt when there is no valid
	/// session.
	/// </summary>
	void PostFacebookMessage()
	{
		if(!ProjectConfig.IsPostOnFacebook)
			return;
		
		ParamsObject Params = DataLoader.GetOrCreateParamObject();
		Params.CurrentFacebookAction = FacebookWrapper.FacebookAction.EndOfChapter;
		Params.LastChapterCompleted = Params.CurrentChapter;
		
		if(FacebookWrapper.IsSessionValid())
		{	
			ScreenManager.Instance.ShowModalScreen("InfoScreen", true, ScreenBase.ScreenLayout.InfoFacebookPost);
		}
		else
		{
			ScreenManager.Instance.ShowModalScreen("InfoScreen", true, ScreenBase.ScreenLayout.InfoLoginForPost);
		}
	}
	
	void SetButtonsState(bool enabled)
	{
		// Covers the first ZoneCount buttons, including locked ones.
		for(int i = 0 ; i < ZoneCount ; i++)
		{
			mButtons[i].SetButtonState(enabled);
		}
	}
	
	/// <summary>
	/// Dock i is taken to lie at i * DockZoneSize in magnitude. The first loop checks docks ahead
	/// of the banner and the second docks behind it; the smaller gap wins and also sets the fling
	/// direction. Worked: at |x| = 700 with 550-wide zones, dock 2 is 400 ahead and dock 1 is 150
	/// behind, so dock 1 is chosen with velocity +30. If no dock qualifies, the last dock is
	/// returned.
	/// </summary>
	int FindClosestDock()
	{
		int closestDock = ZoneCount - 1;
		float closestDistance = float.MaxValue;
		
		// Left Part
		for(int i = 0; i < ZoneCount; i++)
		{
			float distance = (i * DockZoneSize) - Mathf.Abs(ButtonsBanner.transform.localPosition.x);
			if(Mathf.Abs(ButtonsBanner.transform.localPosition.x) < i * DockZoneSize &&  distance < closestDistance)
			{
				mRemainingVelocity = - SWIPE_VELOCITY;
				closestDock = i;
				closestDistance = distance;
			}
		}
		
		// Right Part
		for(int i = ZoneCount-1; i >= 0; i--)
		{
			if(Mathf.Abs(ButtonsBanner.transform.localPosition.x) > i * DockZoneSize)
			{
				// Strict comparison keeps the forward dock on a tie.
				if(closestDistance > Mathf.Abs(ButtonsBanner.transform.localPosition.x) - i * DockZoneSize)
				{
					mRemainingVelocity = SWIPE_VELOCITY;
					closestDock = i;
					closestDistance = Mathf.Abs(ButtonsBanner.transform.localPosition.x) - i * DockZoneSize;
				}
			}
		}
		
		return closestDock;
	}
	
	/// <summary>
	/// First dock whose offset exceeds the banner's distance; |x| = 700 gives dock 2, and past the
	/// last offset the last dock is returned.
	/// </summary>
	int FindNextDock()
	{
		for(int i = 0; i < ZoneCount; i++)
		{
			if(Mathf.Abs(ButtonsBanner.transform.localPosition.x) < i * DockZoneSize)
			{
				return i;
			}
		}
		return ZoneCount-1;
	}
	
	/// <summary>
	/// Last dock whose offset is below the banner's distance; |x| = 700 gives dock 1, and 0 when
	/// none is.
	/// </summary>
	int FindPreviousDock()
	{
		for(int i = ZoneCount-1; i >= 0 ; i--)
		{
			if(Mathf.Abs(ButtonsBanner.transform.localPosition.x) > i * DockZoneSize)
			{
				return i;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Places the banner on the chapter's dock at once, with no animation. Chapter 1 maps to dock
	/// 0, and out-of-range chapters are clamped.
	/// </summary>
	public void StartOnChapter(int Chapter)
	{
		ParamsObject Params = DataLoader.GetOrCreateParamObject();
		
		int targetDock = Mathf.Clamp(Chapter-1,0,ZoneCount-1);
		mTargetDock = targetDock;
		float xPos = mBannerStartXpos + targetDock * DockZoneSize;
		
		ButtonsBanner.transform.localPosition = new Vector3(-xPos, ButtonsBanner.transform.localPosition.y, ButtonsBanner.transform.localPosition.z);
		mRemainingVelocity = 0.0f;
		ClampChaptersPosition();
		UpdateButtonSizeAndState();
	}
	
	/// <summary>
	/// Stops auto-scroll when the banner reaches either end, then refreshes button scale and state.
	/// </summary>
	void ClampChaptersPosition()
	{
        if (ButtonsBanner.transform.localPosition.x < -mMaxPosX)
        {
            mRemainingVelocity = 0.0f;
            ButtonsBanner.transform.localPosition = new Vector3(-mMaxPosX, ButtonsBanner.transform.localPosition.y, ButtonsBanner.transform.localPosition.z);
        }
        else if (ButtonsBanner.transform.localPosition.x > mMinPosX)
        {
            mRemainingVelocity = 0.0f;
            ButtonsBanner.transform.localPosition = new Vector3(mMinPosX, ButtonsBanner.transform.localPosition.y, ButtonsBanner.transform.localPosition.z);
        }
		
		UpdateButtonSizeAndState();
	}
	
	
	void UpdateButtonSizeAndState()
	{
		for(int i = 0 ; i < ZoneCount ; i++)
		{	
			if(UpdateButtonScale)
			{
				// Each button's scale comes from its distance to the banner's position, passed to
				// Equations.ChangeFloat with mCurrentChapterScale, -mCurrentChapterScaleDelta and
				// DockZoneSize. The magnitude of the result is used on x and y.
				float scale = Mathf.Abs(Equations.ChangeFloat(Mathf.Abs(i * DockZoneSize - Mathf.Abs(ButtonsBanner.transform.localPosition.x)), mCurrentChapterScale, -mCurrentChapterScaleDelta, DockZoneSize, Ease.Linear));
				mButtons[i].transform.localScale = new Vector3(scale, scale, 1);
			}
			

			// Only the ActiveButtonCount buttons starting at mTargetDock can be enabled, and only
			// if not locked; all others are disabled.
			if(i >= mTargetDock && i < mTargetDock + ActiveButtonCount )
			{
				
				if(!mLockedButtons[i])
				{
					mButtons[i].SetButtonState(true);
				}
				else
				{
					mButtons[i].SetButtonState(false);
				}
			}
			else
			{
				mButtons[i].SetButtonState(false);
			}
			
		}
	}	
	
	
}
