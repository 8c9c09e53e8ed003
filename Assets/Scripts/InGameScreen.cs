/*
 * Runs the in-game pause menu and the reset flash. Showing or hiding the pause screen sets flags
 * and zeroes the shared mCurrentTime clock. Update then advances the panel slide tween and the
 * mask alpha tween from that one clock until a completion delegate clears the flags. A reset plays
 * a fading flash on ResetPlane. Pause requests that arrive during the flash are held in
 * mShowPauseScreenAfterFlash and replayed when it ends. Gameplay is paused and resumed through
 * PauseManager, and the menu buttons hand control to LevelLoader or the loading screen.
 */
using UnityEngine;

public class InGameScreen:ScreenBase
{
	public GameObject myPausePanel;
    public SimpleButton mySkipLevelButton;

	/// <summary>
	/// Logical pause state: it is set when showing starts and cleared as soon as hiding starts, not
	/// when the tweens end.
	/// </summary>
	bool mPauseVisible=false;
	/// <summary>
	/// These flags select which tween pair Update advances. At most one of them is true, and both
	/// completion delegates clear both.
	/// </summary>
	bool mShowPause=false;
	bool mHidePause=false;
	/// <summary>
	/// Set when pause is requested while the reset flash is running; Update calls ShowPauseScreen
	/// on the first frame after the flash ends.
	/// </summary>
	bool mShowPauseScreenAfterFlash = false;

	[SerializeField, HideInInspector] private GameObject mPlatformsContainer=null;
	[SerializeField, HideInInspector] private GameObject mMenuContainer;
	[SerializeField, HideInInspector] private GameObject mMaskPlane=null;
	GameObject mResetPlane = null;
	bool mResetPlaneActive = false;
	/// <summary>
	/// The flash fades from alpha 1 to 0 over mResetPlaneDuration seconds, driven from Update.
	/// </summary>
	float mResetPlaneTimer = 0.0f;
	float mResetPlaneAlpha = 1f;
	float mResetPlaneDuration = 1f;
	/// <summary>
	/// Panel x is relative to the menu camera's left edge: hidden at left - 140 (offset plus
	/// padding), shown at left + 120. For a left edge at -400, that is -540 and -280.
	/// </summary>
	static float PANEL_OFFSET = 120f;
	static float SCREEN_PADDING = 20f;
	[SerializeField, HideInInspector] private GameObject mTweenMenu=null;
	
	[SerializeField, HideInInspector] private TweenPositionObject mShowingMenuTween=null;
	[SerializeField, HideInInspector] private TweenPositionObject mHidingMenuTween=null;
	
	[HideInInspector, SerializeField] private UnityTween mTweenMask=null;
	[SerializeField, HideInInspector] private TweenAlphaObject mShowingMaskTween;
	[HideInInspector, SerializeField] private TweenAlphaObject mHidingMaskTween;

	//Menu Graphic Objects
	[HideInInspector,SerializeField] private float mCurrentTime=0;
	[HideInInspector, SerializeField] private EndTriggerIndicator mMangeMoi;

	//This sets up and calculates UnityTweens
	public override void Start()
	{
		//EndTriggerPosition
		mMangeMoi = GameObject.Find("MANGEMOI").GetComponent<EndTriggerIndicator>();
		Camera menuCamera = GameObject.Find("InGameMenuCamera").GetComponent<Camera>();
		mResetPlane = GameObject.Find("ResetPlane");
		// The flash plane stays invisible until PlayFlash enables it.
		mResetPlane.renderer.enabled = false;

		//This plane tints everything that's behind it
		mMaskPlane = GameObject.Find("MaskPlane");
		mShowingMaskTween = new TweenAlphaObject();
		mShowingMaskTween.delay = 0.0f;
		mShowingMaskTween.ease = Ease.EaseOutCirc;
		mShowingMaskTween.totalTime = 0.3f;
		mShowingMaskTween.tweenValue = 0.3f;
		mShowingMaskTween.SetTweenCompleteDelegate(ShowingMaskCompleted);
		
		mHidingMaskTween = new TweenAlphaObject();
		mHidingMaskTween.delay=0.0f;
		mHidingMaskTween.ease=Ease.EaseInCirc;
		mHidingMaskTween.totalTime=0.3f;
		mHidingMaskTween.tweenValue=0.0f;
		
		// The mask starts fully transparent, so the first show tween ramps its alpha from 0 to
		// 0.3.
		Color actualColor = mMaskPlane.renderer.material.color;
		actualColor.a = 0.0f;
		mMaskPlane.renderer.material.color = actualColor;
		
		mTweenMenu = GameObject.Find("PausePanel");
		
		// Bottom-left corner of the menu camera's viewport in world space; only its x is used to
		// place the panel.
		Vector3 screenPosition = menuCamera.ViewportToWorldPoint(new Vector3(0.0f,0.0f,0.0f));
		mTweenMenu.transform.position = new Vector3(screenPosition.x - PANEL_OFFSET - SCREEN_PADDING ,0,200f);
		
		mShowingMenuTween = new TweenPositionObject();
		mShowingMenuTween.delay = 0.0f;
		mShowingMenuTween.ease = Ease.EaseOutCirc;
		mShowingMenuTween.totalTime = 0.3f;
		// startValue is filled in by ShowPauseScreen from the panel's current position, so a show
		// that interrupts a hide starts from wherever the panel is.
		mShowingMenuTween.tweenValue = new Vector3(screenPosition.x + PANEL_OFFSET , 0, 0);
		
		mShowingMenuTween.SetTweenCompleteDelegate(ShowingCompleted);
		
		mHidingMenuTween = new TweenPositionObject();
		mHidingMenuTween.delay=0.0f;
		mHidingMenuTween.ease = Ease.EaseInCirc;
		mHidingMenuTween.totalTime=0.3f;
		mHidingMenuTween.startValue = new Vector3(screenPosition.x + PANEL_OFFSET , 0, 0);
		mHidingMenuTween.tweenValue = new Vector3(screenPosition.x - PANEL_OFFSET - SCREEN_PADDING, 0, 0);
		mHidingMenuTween.SetTweenCompleteDelegate(HidingCompleted);
		
		base.Start();
		
		mMenuContainer = GameObject.Find("MenuContainer");

        // In cheat builds, a pass-gold button is added to the pause panel and given the menu
        // camera as its active camera.
        if (ProjectConfig.IsCheatEnable)
        {
            GameObject mPassGoldButton = (GameObject)GameObject.Instantiate(Resources.Load("GameElements/PassGoldButton"));
            mPassGoldButton.transform.parent = myPausePanel.transform;
            mPassGoldButton.transform.localPosition = new Vector3(110, -110, -10f);
            mPassGoldButton.GetComponent<SimpleButton>().ActiveCamera = menuCamera;
        }
	}
	
	/// <summary>
	/// Unity calls this with false when the app resumes. On a device resume outside the loading
	/// screen, the pause screen opens, or is deferred if the reset flash is running.
	/// </summary>
	public void OnApplicationPause(bool Paused)
	{
		if(this.enabled && !Application.isEditor && !Paused && ScreenManager.Instance.GetCurrentScreenName() != "LoadingScreen")
		{
			if(!mShowPause && !mPauseVisible)
			{
				if(!mResetPlaneActive)
				{
					ShowPauseScreen();
				}
				else
				{
					mShowPauseScreenAfterFlash = true;
				}
			}
		}
	}
	
	public override void OnActivate()
	{
		// Each activation hides the mask and the pause panel, so the level starts unpaused.
		mMaskPlane.active = false;

		mMangeMoi.UpdatePosition();
        ReleaseBugButton.Instance.UpdateButtonPosition();

        PendulumHelper.Instance.UpdateButtonPosition();
		myPausePanel.SetActiveRecursively(false);

		TimeIndicator.Instance.Reset();
        ParamsObject mParam = DataLoader.GetOrCreateParamObject();
        // In chapter 1, skipping is allowed only when GetBonusLevelUnlocked reports the next level
        // (for example, 4 when on level 3). All other chapters always allow it.
        if (mParam.CurrentChapter == 1)
        {
            if (Profile.Instance.GetBonusLevelUnlocked(mParam.CurrentLevel+1))
            {
                mySkipLevelButton.SetEnable(true);
            }
            else
            {
                mySkipLevelButton.SetEnable(false);
            }
        }
        else
        {
            mySkipLevelButton.SetEnable(true);
        }
	}
	
	public override void OnDeactivate()
	{
		// This only starts the hide tween; play resumes in HidingCompleted when the tween ends.
		HidePauseScreen();
	}
	
	void Update()
	{
		
		// Flash alpha is 1 minus a Sinerp-eased ratio of timer to duration. It reaches 0 when the
		// timer reaches the duration, and then the plane is disabled.
		if(mResetPlaneActive)
		{
			mResetPlaneTimer+=Time.deltaTime;
			mResetPlaneAlpha = 1.0f - Mathfx.Sinerp(0.0f, 1.0f, mResetPlaneTimer/mResetPlaneDuration);
			SetResetPlaneAlpha();
			if(mResetPlaneTimer/mResetPlaneDuration>=1.0f)
			{
				mResetPlaneActive = false;
				mResetPlane.renderer.enabled = false;
			}
		}
		else if (mShowPauseScreenAfterFlash)
		{
			// A deferred pause request fires here, on the first frame after the flash ends.
			ShowPauseScreen();
		}
		
		// Escape toggles pause only while KataController is in KataState.None, outside the loading
		// screen, and after level loading has completed.
		if(KataController.Instance.myCurrentState==KataState.None && ScreenManager.Instance.GetCurrentScreenName() != "LoadingScreen")
		{
			if(Input.GetKeyDown(KeyCode.Escape) && !mHidePause && mPauseVisible && LevelLoader.mLoadingCompleted)
			{
                SoundManager.Instance.StartTemporaryFadeAllAudio(0.5f, 1f);
				HidePauseScreen();
			}
			else if(Input.GetKeyDown(KeyCode.Escape) && !mShowPause && !mPauseVisible && LevelLoader.mLoadingCompleted)
			{
                
				if(!mResetPlaneActive)
				{
					ShowPauseScreen();
				}
				else
				{
					mShowPauseScreenAfterFlash = true;
				}
				
			}
		}
		
		// The clock advances every frame even when no tween runs; ShowPauseScreen and
		// HidePauseScreen zero it before each use.
		mCurrentTime+=Time.deltaTime;
		
		if(mShowPause)
		{
			// UpdatePosition runs before UpdateAlpha. When the tween is over, it clamps the shared
			// clock back to totalTime, so both are evaluated at their end time on that frame.
			if(mShowPause) UpdatePosition(mShowingMenuTween, mTweenMenu);
			UpdateAlpha(mShowingMaskTween, mMaskPlane);
		}
		else if(mHidePause)
		{
			if(mHidePause) UpdatePosition(mHidingMenuTween, mTweenMenu);
			UpdateAlpha(mHidingMaskTween, mMaskPlane);
		}
	}
	
	/// <summary>
	/// Eases obj from startValue toward tweenValue, using mCurrentTime as elapsed time. Once
	/// mCurrentTime exceeds delay plus totalTime (0.3 s here), the completion delegate runs and the
	/// clock is set back to totalTime. For example, 0.35 s becomes 0.3 s and is evaluated at the
	/// tween's end.
	/// </summary>
	void UpdatePosition(TweenPositionObject tween, GameObject obj)
	{
		Vector3 start = tween.startValue;		//start value
		Vector3 end = tween.tweenValue;		//end value
		Vector3 change = end - start;	//diff
		Vector3 position;
		
		float totalTime = tween.totalTime;
		
		if(totalTime==0)
		{
			if(tween.tweenCompleteDelegate != null) tween.tweenCompleteDelegate();
			transform.position = end;	
			return;	
		}	
		
		if(mCurrentTime>tween.delay+totalTime)
		{
			if(tween.tweenCompleteDelegate != null) tween.tweenCompleteDelegate();
			mCurrentTime = tween.totalTime;
		}
		
		position = Equations.ChangeVector(mCurrentTime,start,change,totalTime,tween.ease);
		
		obj.transform.position = position;
		
		
	}
	
	/// <summary>
	/// Same timing rule as UpdatePosition, but for alpha (the show tween goes from the current
	/// alpha to 0.3, the hide tween to 0). It writes to the GUITexture color when there is one,
	/// otherwise to the renderer material, keeping RGB and replacing only alpha.
	/// </summary>
	void UpdateAlpha(TweenAlphaObject tween, GameObject obj)
	{
		float start = tween.startValue;		//start value
		float end = tween.tweenValue;		//end value
		float change = end - start;	//diff
		float alpha;
		float r,g,b;
		
		float totalTime = tween.totalTime;
		
		if(mCurrentTime>tween.delay+totalTime)
		{
			if(tween.tweenCompleteDelegate != null) tween.tweenCompleteDelegate();
			mCurrentTime = tween.totalTime;
		}	
		
		alpha = Equations.ChangeFloat(mCurrentTime,start,change,totalTime,tween.ease);
		
		if(obj.guiTexture != null)
		{
			r= obj.guiTexture.color.r;
			g= obj.guiTexture.color.g;
			b= obj.guiTexture.color.b;
			
			obj.guiTexture.color = new Color(r,g,b, alpha);
			
			if(totalTime==0)
			{
				if(tween.tweenCompleteDelegate != null) tween.tweenCompleteDelegate();
					
				obj.guiTexture.color = new Color(r,g,b, end);
				return;	
			}	
			
		}
		else
		{
			r= obj.renderer.material.color.r;
			g= obj.renderer.material.color.g;
			b= obj.renderer.material.color.b;
			
			obj.renderer.material.color = new Color(r,g,b, alpha);
			
			if(totalTime==0)
			{
				if(tween.tweenCompleteDelegate != null) tween.tweenCompleteDelegate();
					
				obj.renderer.material.color = new Color(r,g,b, end);
				return;	
			}	
		}
	}
	
	void ClearLevel()
	{
		// The container is looked up on first use and cached.
		if(mPlatformsContainer==null)
			mPlatformsContainer = GameObject.Find("PlatformsContainer");
		
		foreach(Transform platform in mPlatformsContainer.transform)
		{
			// Unity defers Destroy to the end of the frame, so iterating the live child list here
			// visits every platform.
			Destroy(platform.gameObject);	
		}	
	}

	public void ResetClicked()
	{
		MetricsManagerScript.Trigger(Metrics.String.Page, "InGame -> Restart");
		// The flash restarts at full alpha in the same frame as the level reset, and the player's
		// reset count rises once per click.
		PlayFlash();
		GameController.Instance.Player.mResetCount++;
		GameController.Instance.ResetLevel();
        SoundManager.Instance.StartTemporaryFadeAllAudio(0.5f, 1f);
	}
	
	void PlayFlash()
	{
		// Restarts the flash even if one is already running. While mResetPlaneActive is true,
		// pause requests are deferred.
		mResetPlaneActive = true;
		mResetPlaneAlpha = 1.0f;
		mResetPlaneTimer = 0.0f;
		mResetPlane.renderer.enabled =true;
		SetResetPlaneAlpha();
	}
	
	void SetResetPlaneAlpha()
	{
		Color mActualColor = mResetPlane.renderer.material.color;
		mActualColor.a = mResetPlaneAlpha;
		mResetPlane.renderer.material.color = mActualColor;
	}

	public void ContinueClicked()
	{
		MetricsManagerScript.Trigger(Metrics.String.Page, "Pause -> Continue");
		HidePauseScreen();
        SoundManager.Instance.StartTemporaryFadeAllAudio(1f, 1f);
	}
	
	public void LevelSelectClicked()
	{
		MetricsManagerScript.Trigger(Metrics.String.Page, "Pause -> Level Select");
		SoundManager.Instance.StopAllMusic(0f);
		// The panel and mask are snapped to their hidden state and play resumed directly, with no
		// hide tween, before control passes to LevelLoader.BackToMenu.
		ResetPauseScreen();
		LevelLoader.BackToMenu("LevelsScreen");
	}
	
	public void HomeClicked()
	{
		MetricsManagerScript.Trigger(Metrics.String.Page, "Pause -> Home");
		SoundManager.Instance.StopAllMusic(0f);
		ResetPauseScreen();
		LevelLoader.BackToMenu("MainScreen");
	}
	
	public void SkipLevelClicked()
	{
		MetricsManagerScript.Trigger(Metrics.String.Page, "Pause -> Next Level");
		SoundManager.Instance.StopAllMusic(0f);

		ParamsObject Params = DataLoader.GetOrCreateParamObject();

		// Free-version limit: on the configured last free chapter and level with no purchase, go
		// to BuyNowScreen with ChaptersScreen as the back target and no chapter advance.
		if(Params.CurrentChapter == ProjectConfig.FreeVersionLastChapter && Params.CurrentLevel == ProjectConfig.FreeVersionLastLevel && Profile.HasPurchasedSomething ()==false)
		{
			Params.BackScreen = "ChaptersScreen";
			LevelLoader.BackToMenu("BuyNowScreen"); // Free version ended.
			Params.GotoNextChapterOnLoading = false;
			return;
		}

		// LevelCountByChapter is indexed by chapter minus 1; chapter 2 compares CurrentLevel with
		// LevelCountByChapter[1]. On a chapter's last level, chapter 7 goes to CreditScreen and
		// other chapters go to ChaptersScreen, both with GotoNextChapterOnLoading set.
		if (Params.CurrentLevel == ProjectConfig.LevelCountByChapter[Params.CurrentChapter-1])
		{
            if (Params.CurrentChapter == 7)
            {
                Params.GotoNextChapterOnLoading = true;
                LevelLoader.BackToMenu("CreditScreen");
            }
            else
            {
                LevelLoader.BackToMenu("ChaptersScreen");
                Params.GotoNextChapterOnLoading = true;
            }
			FeedbackManager.Instance.Reset();
			HidePauseScreen();
			return;
		}
		FeedbackManager.Instance.Reset();
		HidePauseScreen();
		// In every other case, the loading screen performs the skip as directed by NextAction.
		LoadingScreen.NextAction = LoadingScreen.EnumNextAction.SkipLevel;
		ScreenManager.Instance.SwitchToLoadingScreen(true);
	}

    public void PauseClicked()
    {
        // The metric is logged in both branches. During the flash, the pause is only queued.
        if (!mResetPlaneActive)
        {
            MetricsManagerScript.Trigger(Metrics.String.Page, "InGame -> Pause");
            ShowPauseScreen();
        }
        else
		{
            mShowPauseScreenAfterFlash = true;
            MetricsManagerScript.Trigger(Metrics.String.Page, "InGame -> Pause");
        }
    }

    public void PassGoldClicked()
    {
        if (ProjectConfig.IsCheatEnable)
        {
            // Records a score of 0 with a gold medal for LevelToLoad in the current game mode and
            // saves it. It then skips the level through the same path as the skip button, and
            // refreshes chapter achievements afterwards.
            ParamsObject Params = DataLoader.GetOrCreateParamObject();
            Profile.Instance.SetLevelScore(Params.LevelToLoad, 0, Profile.Instance.GetGameMode());
            Profile.Instance.SetLevelMedal(Params.LevelToLoad, ScoreManager.Medal.Gold, Profile.Instance.GetGameMode());
            Profile.Instance.SaveToDisk();
            SkipLevelClicked();
            GobberAchievements.UpdateChapterAchievements();
        }
    }
	
	void ShowingCompleted()
	{
		mShowPause=false;
		mHidePause=false;
	}
	
	void HidingCompleted()
	{
		// Gameplay resumes and the HUD buttons return only here. The mask and pause panel are
		// deactivated now, so they stay visible while sliding out.
		mShowPause=false;
		mHidePause=false;
		mMenuContainer.SetActiveRecursively(true);
		mMaskPlane.active = false;
		PauseManager.Instance.ResumeGame();
		myPausePanel.SetActiveRecursively(false);
        ReleaseBugButton.Instance.Hidden = false;
        PendulumHelper.Instance.Hidden = false;
	}
	
	public void ShowingMaskCompleted()
	{
		
	}
	
	public void ShowPauseScreen()
	{
		// Play pauses immediately. The panel's current position and the mask's current alpha
		// become the tween starts, so reversing mid-tween continues from where things are instead
		// of jumping.
		mShowPauseScreenAfterFlash = false;
        
        ReleaseBugButton.Instance.Hidden = true;
        PendulumHelper.Instance.Hidden = true;
		myPausePanel.SetActiveRecursively(true);
        SoundManager.Instance.StartTemporaryFadeAllAudio(0.5f, 0);
        PauseManager.Instance.PauseGame();
		mMaskPlane.active = true;
		mMenuContainer.SetActiveRecursively(false);
		mPauseVisible = true;
		mShowPause = true;
		mHidePause = false;
		mCurrentTime = 0.0f;
		mShowingMenuTween.startValue = mTweenMenu.transform.position;
		mShowingMaskTween.startValue = mMaskPlane.renderer.material.color.a;
	}
	
	public void HidePauseScreen()
	{
		// Called while already hidden, it tweens from the hidden position to itself and still ends
		// in HidingCompleted.
		mPauseVisible = false;
		mShowPause = false;
		mHidePause = true;
		mCurrentTime = 0.0f;
		mHidingMenuTween.startValue = mTweenMenu.transform.position;
		mHidingMaskTween.startValue = mMaskPlane.renderer.material.color.a;
	}
	
	void ResetPauseScreen()
	{
		PauseManager.Instance.ResumeGame();
		// Places the panel at the hide tween's end position and makes the mask transparent.
		mTweenMenu.transform.position = mHidingMenuTween.tweenValue;
		Color newColor = mMaskPlane.renderer.material.color;
		newColor.a = 0.0f;
		mMaskPlane.renderer.material.color = newColor;
	}	
}
