/*
 * End-of-level score screen. OnActivate hides the kata controller, records the result in the
 * profile and resets the screen. For a non-gold medal it fades a mask plane to 0.8 alpha over 0.8
 * s, and when that fade ends ShowingCompleted calls DisplayScoreBox to reveal the panel, buttons
 * and stars, play a gong and start the cinematic outro; for gold it calls InitKata and starts no
 * fade here. Update drives the fades itself: mCurrentTime counts seconds since the last reset and
 * UpdateAlpha turns it into an eased alpha. The buttons restart the level, return to level select,
 * or move on to the next level, chapter, credits or buy screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ScoreScreen : ScreenBase 
{
	public KataController myKataController;
	public ScoreDisplay   myScoreDisplay;
	
	/// <summary>
	/// Pick which of the two mask fades Update advances; both completion handlers clear both flags.
	/// </summary>
	private bool mShowDialog = false;
	private bool mHideDialog = false;
	
	private GameObject mPlatformsContainer;
	
	public GameObject maskPlane;
	
	public GameObject scorePanel;
	public GameObject scoreLabel;
	public GameObject levelLabel;
	public GameObject totalScoreLabel;
	public GameObject levelSelectButton;
	public GameObject restartButton;
	public GameObject nextLevel;
	
	private UnityTween mTweenMask;
	private TweenAlphaObject mShowingMaskTween;
	private TweenAlphaObject mHidingMaskTween;
	/// <summary>
	/// Seconds since the current fade or score box began; reset by ShowScoreScreen, HideScoreScreen
	/// and DisplayScoreBox.
	/// </summary>
	private float mCurrentTime = 0.0f;
	
	//rewards
	public GameObject scoreCounter;
	public GameObject medalBronze;
	public GameObject medalSilver;
	public GameObject medalOr;
	public GameObject starRewardNormal;
	public GameObject starRewardNormal2;
	public GameObject starRewardPerfect;
	
	public override void Start()
	{
		mTweenMask = maskPlane.AddComponent<UnityTween>();
		mTweenMask.loopArray = false;
		
		
		// The showing fade gets its target and duration in OnActivate, and only on the non-gold
		// path.
		mShowingMaskTween          = new TweenAlphaObject();         
		mShowingMaskTween.delay    = 0.0f;
		mShowingMaskTween.ease     = Ease.EaseOutCirc;
		mShowingMaskTween.SetTweenCompleteDelegate(ShowingCompleted);
		
		mHidingMaskTween          = new TweenAlphaObject();         
		mHidingMaskTween.delay    = 0.0f;
		mHidingMaskTween.ease     = Ease.EaseInCirc;
		// Hiding fades the mask to zero over one second, after which HidingCompleted deactivates
		// the mask.
		mHidingMaskTween.totalTime= 1.0f;
		mHidingMaskTween.tweenValue = 0.0f;
		mHidingMaskTween.SetTweenCompleteDelegate(HidingCompleted);
		
		SetAlpha(maskPlane,0.0f);
		
		// Registers with ScreenManager only after the tweens exist.
		base.Start();
	}

	private void SetAlpha(GameObject obj, float value)
	{
		// Goes through renderer.material, which gives this renderer its own material copy; the RGB
		// is kept and only alpha changes.
		Color color = obj.GetComponent<Renderer>().material.color;
		color.a = value;
		obj.GetComponent<Renderer>().material.color = color;
	}

	public override void OnActivate()
	{
		// The kata controller object is switched off for every medal; the gold path then calls
		// InitKata on the singleton.
		myKataController.gameObject.SetActiveRecursively(false);
		
		if(ScoreManager.Instance.GetMedal() == ScoreManager.Medal.Gold)
		{
			KataController.Instance.InitKata();
		}
		else
		{
			mShowingMaskTween.tweenValue = 0.8f;
			mShowingMaskTween.totalTime = 0.8f;
			// The mask is made fully transparent before the fade begins.
			Color color = maskPlane.GetComponent<Renderer>().material.color;
			color.a = 0.0f;
			maskPlane.GetComponent<Renderer>().material.color = color;
		}
		
		ShowScoreScreen();
		
		// The level's result goes into the profile as the pass-gold cheat writes it (the best score
		// and medal are kept) and the next level opens, then the chapter achievements, the chapter's
		// leaderboard and the level's streak are checked.
		ParamsObject paramsObject = DataLoader.GetOrCreateParamObject();
		Profile.Instance.SetLevelScore(paramsObject.LevelToLoad, ScoreManager.Instance.CalculateTotalScore(), Profile.Instance.GetGameMode());
		Profile.Instance.SetLevelMedal(paramsObject.LevelToLoad, ScoreManager.Instance.GetMedal(), Profile.Instance.GetGameMode());
		LevelLoader.SetNextLevelInProfile();
		Profile.Instance.SaveToDisk();
		GobberAchievements.UpdateChapterAchievements();
		GobberAchievements.ReportScore(Profile.Instance.GetGameMode(), (ChapterID)paramsObject.CurrentChapter);
		AchievementManager.Instance.Get<SharpLicker>(GobberAchievements.SharpLicker).OnLevelCompleted();
	}
	
	void Update()
	{
		// Advances every frame, even while no fade runs.
		mCurrentTime+=Time.deltaTime;
		
		if(mShowDialog)
		{
			UpdateAlpha(mShowingMaskTween, maskPlane);		
		}
		else if(mHideDialog)
		{
			UpdateAlpha(mHidingMaskTween, maskPlane);
		}
		
		// Checked every frame, so AskForReviewOnChapterOne runs on each frame while the score
		// display reports ready.
		if(myScoreDisplay.IsReadyAskForReviewReady()) 
		{
			AskForReviewOnChapterOne();
		}
	}
	
	private void ClearLevel()
	{
		Debug.LogError("SHOULD NOT BE CALLED");
		if(mPlatformsContainer == null)
		{
			mPlatformsContainer = GameObject.Find("PlatformsContainer");
		}
		
		foreach(Transform child in mPlatformsContainer.transform)
		{
			Destroy(child.gameObject);
		}

		GameController.Instance.ResetLevel();
	}
	
	public void ReloadClicked()
	{
		MetricsManagerScript.Trigger(Metrics.String.MENU_BUTTON_SELECT, "Score -> Restart");
		GameController.Instance.ResetLevel();
	}
	
	public void LevelSelectClicked()
	{
		MetricsManagerScript.Trigger(Metrics.String.MENU_BUTTON_SELECT, "Score -> Level Select");

        // Checked before leaving, so finishing a chapter can still prompt for a review.
        AskForReviewOnNextLevel();
        
		HideScoreScreen();
		
		LevelLoader.BackToMenu("LevelsScreen");
	}
	
	public void NextLevelClicked()
	{
		// Clicks are ignored until the score display allows skipping.
		if(myScoreDisplay.IsReadyToSkipLevel())
		{
			MetricsManagerScript.Trigger(Metrics.String.MENU_BUTTON_SELECT, "Score -> Next Level");
			AskForReviewOnNextLevel();
			
			ParamsObject paramsObject = DataLoader.GetOrCreateParamObject();
			
			// The free version stops at its last level: without a purchase the player goes to the
			// buy screen, which returns to the chapters screen, and the next chapter is not opened
			// on loading.
			if(paramsObject.CurrentChapter == ProjectConfig.FreeVersionLastChapter
					&& paramsObject.CurrentLevel == ProjectConfig.FreeVersionLastLevel
					&& !Profile.HasPurchasedSomething())
			{
				paramsObject.BackScreen = "ChaptersScreen";
				LevelLoader.BackToMenu("BuyNowScreen");
				paramsObject.GotoNextChapterOnLoading = false;
			}
			else if(paramsObject.CurrentLevel == ProjectConfig.LevelCountByChapter[paramsObject.CurrentChapter-1])
			{
				if(paramsObject.CurrentChapter == 7)
				{
				    paramsObject.GotoNextChapterOnLoading = true;
					LevelLoader.BackToMenu("CreditScreen");
				}
				else
				{
					LevelLoader.BackToMenu("ChaptersScreen");
					paramsObject.GotoNextChapterOnLoading = true;
				}
				
				HideScoreScreen();
			}
			else
			{
				HideScoreScreen();
				
				// Within a chapter, the loading screen is told to skip on to the next level.
				LoadingScreen.NextAction = LoadingScreen.EnumNextAction.SkipLevel;
				ScreenManager.Instance.SwitchToLoadingScreen(true);
			}
			
			// Runs after each of the three paths.
			TimeIndicator.Instance.Reset();
		}
	}

    private static void AskForReviewOnNextLevel()
    {
        ParamsObject paramsObject = DataLoader.GetOrCreateParamObject();
		
		// Prompts only on a chapter's final level, and only for chapter 1 or chapter 3 and above
		// except 7: finishing chapter 4 prompts, finishing chapter 2 does not.
		if (paramsObject.CurrentLevel == ProjectConfig.LevelCountByChapter[paramsObject.CurrentChapter - 1]) 
		{
		    if(paramsObject.CurrentChapter >= 3 || paramsObject.CurrentChapter == 1)
		    {
		        if(paramsObject.CurrentChapter != 7)
		        {
		            EtceteraAndroid.askForReviewNow(
						TagManager.instance.Get(Tags.Text.T_REVIEW_TITLE),
						TagManager.instance.Get(Tags.Text.T_REVIEW_TEXT),
		                "com.fentera.gobber");
		        }
		    }
		}
    }
    
    private static void AskForReviewOnChapterOne()
    {
        ParamsObject paramsObject = DataLoader.GetOrCreateParamObject();
		
		// Chapter one's id is 3 (ChapterID.Chapter1); the level is compared against the
		// configured list.
		if(paramsObject.CurrentChapter == 3
		    && ((ICollection<int>)ProjectConfig.AskForReviewLevelChapterOne).Contains(paramsObject.CurrentLevel))
		{
		    EtceteraAndroid.askForReviewNow(
						TagManager.instance.Get(Tags.Text.T_REVIEW_TITLE),
						TagManager.instance.Get(Tags.Text.T_REVIEW_TEXT),
		                "com.fentera.gobber");
		}
    }
	
	public void ShowScoreScreen()
	{
		// Everything starts hidden; DisplayScoreBox reveals the panel once the mask fade ends.
		scorePanel.active = false;
		scoreLabel.active = false;
		levelLabel.active = false;
		totalScoreLabel.active = false;
		levelSelectButton.active = false;
		restartButton.active = false;
		nextLevel.active = false;
		
		//Rewards
		scoreCounter.SetActiveRecursively(false);
		medalBronze.active = false;
		medalSilver.active = false;
		medalOr.active = false;
		starRewardNormal.active = false;
		starRewardNormal2.active = false;
		starRewardPerfect.active = false;
		
		myScoreDisplay.Init();
		mHideDialog = false;
		mCurrentTime = 0.0f;		

		ParamsObject paramsObject = DataLoader.GetOrCreateParamObject();
		
		// The chapter title from TagManager, then " #" and the level number, e.g. level 4 ends in
		// " #4".
		levelLabel.GetComponent<TextMesh>().text = TagManager.instance.Get(TagHelper.GetChapterTitle(paramsObject.CurrentChapter)) + " #" + paramsObject.CurrentLevel;
		
		if(ScoreManager.Instance.GetMedal() != ScoreManager.Medal.Gold)
		{
			// Non-gold results show the mask and start the fade-in that leads to DisplayScoreBox.
			maskPlane.active = true;

			mShowDialog = true;
		}
	}
	
	private void HideScoreScreen()
	{
		mShowDialog = false;
		// The one-second fade-out starts on the next Update.
		mHideDialog = true;
		mCurrentTime = 0.0f;
	}
	
	public void DisplayScoreBox()
	{
		SoundManager.Instance.PlaySound2D("Japanese Gong_1", false, false, 0.0f, 1.0f);
		mCurrentTime = 0.0f;
		scorePanel.active = true;
		scoreLabel.active = true;
		levelLabel.active = true;
		totalScoreLabel.active = true;
		levelSelectButton.active = true;
		restartButton.active = true;
		nextLevel.active = true;
		
		//Rewards
		scoreCounter.SetActiveRecursively(true);
		// Only the two normal stars are shown here; the medals and the perfect star stay off.
		starRewardNormal.active = true;
		starRewardNormal2.active = true;
		
		
		ParamsObject paramsObject = DataLoader.GetOrCreateParamObject();
		
		// In chapter 1 the next-level button is enabled only if bonus level CurrentLevel+1 is
		// unlocked, so level 2 checks bonus level 3; other chapters always enable it.
		if(paramsObject.CurrentChapter == 1 && !Profile.Instance.GetBonusLevelUnlocked(paramsObject.CurrentLevel+1))
		{
			nextLevel.GetComponent<SimpleButton>().SetEnable(false);
		}
		else
		{
			nextLevel.GetComponent<SimpleButton>().SetEnable(true);
		}
		
		
		
		GameController.Instance.CinematicPlaneController.StartOutro(false);
	}
	
	private void ShowingCompleted()
	{
		mShowDialog = false;
		mHideDialog = false;
		// The mask fade-in is done, so the score box appears.
		DisplayScoreBox();
	}
	
	private void HidingCompleted()
	{
		mShowDialog = false;
		mHideDialog = false;
		maskPlane.active = false;
	}
	
	private void UpdateAlpha(TweenAlphaObject tween, GameObject obj)
	{
		
		// Eases from the tween's startValue to its tweenValue over totalTime at mCurrentTime. Once
		// mCurrentTime passes delay plus totalTime, e.g. 0.8 s for the showing fade, the
		// completion runs first. Only then is mCurrentTime clamped to totalTime, so this frame
		// evaluates the curve at its end time. ShowingCompleted clears mShowDialog, so Update
		// stops calling this afterwards.
		float startVal  = tween.startValue;
		float endVal    = tween.tweenValue;
		float chgVal    = endVal - startVal;
		float totalTime = tween.totalTime;
		
		//check if done  
		if(mCurrentTime > tween.delay + totalTime)
		{
			if(tween.tweenCompleteDelegate != null)
			{
				tween.tweenCompleteDelegate.Invoke();
			}
			
			mCurrentTime = tween.totalTime;
		}
		
		//move the thing      
		float a = Equations.ChangeFloat(mCurrentTime, startVal, chgVal, totalTime, tween.ease);
		// A GUITexture takes precedence; otherwise the Renderer's material colour changes, and in
		// both cases RGB is kept and only alpha is set.
		if(obj.GetComponent<GUITexture>() != null)
		{
			float r = obj.GetComponent<GUITexture>().color.r;
			float g = obj.GetComponent<GUITexture>().color.g;
			float b = obj.GetComponent<GUITexture>().color.b;
			
			obj.GetComponent<GUITexture>().color = new Color(r,g,b,a);
			
			// With zero duration the completion runs at once and the alpha is set straight to the
			// end value.
			if(totalTime == 0.0f)
			{
				if(tween.tweenCompleteDelegate != null)
				{
					tween.tweenCompleteDelegate.Invoke();
				}
				
				obj.GetComponent<GUITexture>().color = new Color(r,g,b,endVal);
			}
		}
		else
		{
			float r = obj.GetComponent<Renderer>().material.color.r;
			float g = obj.GetComponent<Renderer>().material.color.g;
			float b = obj.GetComponent<Renderer>().material.color.b;
			
			obj.GetComponent<Renderer>().material.color = new Color(r,g,b,a);
			
			if(totalTime == 0.0f)
			{
				if(tween.tweenCompleteDelegate != null)
				{
					tween.tweenCompleteDelegate.Invoke();
				}
				
				obj.GetComponent<Renderer>().material.color = new Color(r,g,b,endVal);
			}
		}
		
	}
}
