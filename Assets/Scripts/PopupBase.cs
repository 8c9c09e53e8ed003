/*
 * Base for modal popups that open by scaling a container from zero to full size while a mask plane
 * fades to 0.8 alpha, and close by reversing both over 0.25 s. Start builds the tweens, so it has
 * to run before OnActivate, ShowDialog or HideDialog use them. mShowDialog and mHideDialog stay
 * true while a tween runs. The scale tween's completion clears them, and when closing it also asks
 * ScreenManager to hide the modal screen. Subclasses set mScreenName, which the Escape check and
 * ShowDialog pass to ScreenManager.
 */
using UnityEngine;
using System;

public class PopupBase : ScreenBase 
{
	public GameObject maskPlane;
	public GameObject popupContainer;

	protected bool mVisible = false;

	/// <summary>
	/// True while the open or close animation runs; PromptScreen skips drawing during it.
	/// </summary>
	protected bool mShowDialog = false;
	protected bool mHideDialog = false;
	
	/// <summary>
	/// Passed to ScreenManager.HideModalScreen once the close animation ends.
	/// </summary>
	public bool deactivateOnClose = true;
	
	
	private UnityTween        mPopupTween;
	private UnityTween        mPlaneTween;
	
	private TweenScaleObject  mScaleUp;
	private TweenScaleObject  mScaleDown;
	private TweenAlphaObject  mFadeIn;
	private TweenAlphaObject  mFadeOut;
	
	protected String mScreenName = String.Empty;
	
	public override void Start()
	{
		base.Start();
		if(popupContainer != null)
		{
			InitPopupTween();
		}
		
		if(maskPlane != null)
		{
			InitMaskTween();
		}
		
	}
	
	private void InitPopupTween()
	{
		// Starts collapsed so nothing shows until the scale-up runs.
		popupContainer.transform.localScale = Vector3.zero;
		
		mPopupTween = popupContainer.AddComponent<UnityTween>();
		mPopupTween.loopArray = false;
		
		mScaleUp            = new TweenScaleObject();         
		mScaleUp.delay      = 0f;
		mScaleUp.ease       = Ease.EaseInSine;
		mScaleUp.totalTime  = 0.25f;      
		mScaleUp.tweenValue.x = 1.0f;
		mScaleUp.tweenValue.y = 1.0f;
		mScaleUp.tweenValue.z = 1.0f;
		// Only the scale tweens carry completion callbacks; the mask fades end silently, so the
		// container's animation decides when opening or closing finishes.
		mScaleUp.SetTweenCompleteDelegate(ScaleUpCompleted);
		
		mScaleDown            = new TweenScaleObject();         
		mScaleDown.delay      = 0.0f;
		mScaleDown.ease       = Ease.EaseOutSine;
		mScaleDown.totalTime  = 0.25f;      
		mScaleDown.tweenValue.x = 0.0f;
		mScaleDown.tweenValue.y = 0.0f;
		mScaleDown.tweenValue.z = 0.0f;
		mScaleDown.SetTweenCompleteDelegate(ScaleDownCompleted);
	}
	
	private void InitMaskTween()
	{
		// Writes the shared material, so every renderer using that material also starts
		// transparent black.
		maskPlane.transform.GetComponent<Renderer>().sharedMaterial.color = new Color(0.0f,0.0f,0.0f,0.0f);
		
		mPlaneTween = maskPlane.AddComponent<UnityTween>();
		mPlaneTween.loopArray = false;
		
		mFadeIn          = new TweenAlphaObject();         
		mFadeIn.delay    = 0.0f;
		mFadeIn.ease     = Ease.EaseInSine;
		mFadeIn.totalTime= 0.25f;
		mFadeIn.tweenValue = 0.8f;
		
		mFadeOut          = new TweenAlphaObject();         
		mFadeOut.delay    = 0.0f;
		mFadeOut.ease     = Ease.EaseOutSine;
		mFadeOut.totalTime= 0.25f;
		mFadeOut.tweenValue = 0.0f;
	}
	
	
	public override void OnActivate()
	{
		base.OnActivate();
		
		mVisible = true;
		mShowDialog = true;
		mHideDialog = false;
		
		if(popupContainer != null)
		{
			mPopupTween.scales = new TweenScaleObject[1]{mScaleUp};
			mPopupTween.Start();
		}
		
		if(maskPlane != null)
		{
			mPlaneTween.alphas = new TweenAlphaObject[1]{mFadeIn};
			mPlaneTween.Start();
		}
		
		// Without a container no scale-up runs to complete the show, so it completes here.
		if(popupContainer == null)
		{
			ScaleUpCompleted();
		}
	}
	
	void Update()
	{
		// Escape closes the popup only when ScreenManager reports this screen's name as focused
		// and loading as finished.
		if(Input.GetKeyDown(KeyCode.Escape)
			&& ScreenManager.Instance.HaveFocus(mScreenName)
			&& ScreenManager.Instance.isLoadingCompleted == true)
		{
			HideDialog();
		}
	}
	
	/// <summary>
	/// Empty hooks that subclasses override to fill the popup for a layout or for a text.
	/// </summary>
	public virtual void SetupPopupLayout(ScreenLayout layout)
	{
		
	}
	
	public virtual void SetupPopupLayout(String text)
	{
		
	}
	
	private void ScaleUpCompleted()
	{
		mShowDialog = false;
		mHideDialog = false;
	}
	
	public virtual void ScaleDownCompleted()
	{
		mShowDialog = false;
		mHideDialog = false;
		
		// Runs when the shrink ends, or straight from HideDialog when there is no container.
		ScreenManager.Instance.HideModalScreen(deactivateOnClose);
	}
	
	public virtual void CloseClicked()
	{
		HideDialog();
	}
	
	public void HideDialog()
	{
		mVisible = false;
		mShowDialog = false;
		mHideDialog = true;
		
		if(popupContainer != null)
		{
			mPopupTween.scales = new TweenScaleObject[1]{mScaleDown};
			mPopupTween.Start();
		}
		
		if(maskPlane != null)
		{
			mPlaneTween.alphas = new TweenAlphaObject[1]{mFadeOut};
			mPlaneTween.Start();
		}
		
		// Without a container no scale-down runs to complete the close, so it completes here.
		if(popupContainer == null)
		{
			ScaleDownCompleted();
		}
	}
	
	public void ShowDialog()
	{
		mVisible = true;
		mShowDialog = true;
		mHideDialog = false;
		
		if(popupContainer != null)
		{
			mPopupTween.scales = new TweenScaleObject[1]{mScaleUp};
			mPopupTween.Start();
		}
		
		if(maskPlane != null)
		{
			mPlaneTween.alphas = new TweenAlphaObject[1]{mFadeIn};
			mPlaneTween.Start();
		}
		
		
		// Unlike OnActivate, this also asks ScreenManager to show the screen as modal under
		// mScreenName.
		ScreenManager.Instance.ShowModalScreen(mScreenName, true);
	}
}
