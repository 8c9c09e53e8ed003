/*
 * Text-entry popup whose Yes and No buttons call static handlers, which a caller sets along with
 * DefaultText before showing it. Close puts the handlers and text back to their defaults, which
 * only close the popup, so each caller's settings last for one prompt.
 */
using UnityEngine;
using System;

public class PromptScreen : PopupBase
{
	public GUIStyle PromptStyle;
	
	/// <summary>
	/// Laid out on a 1024x768 reference and scaled to the real screen in OnGUI.
	/// </summary>
	public Rect PromptText = new Rect(320,384,384,32);
	
	private OptionsPopup mOptionsPopup;
	private string       mText;
	
	private bool         mWaitAction;
	
	public static Action<PromptScreen, String> PromptConfirmDelegate = OnDefaultPromptConfirm;
	public static Action<PromptScreen> PromptCancelDelegate = OnDefaultPromptCancel;
	public static string DefaultText = string.Empty;
	
	public override void Start()
	{
		base.Start();
		mOptionsPopup = GameObject.Find("OptionsPopup").GetComponent<OptionsPopup>();
		mScreenName = "PromptScreen";
	}
	

	
	public void YesClicked()
	{
		// Swaps the text field for a Waiting label until the popup is enabled again.
		mWaitAction = true;
		PromptConfirmDelegate(this, mText);
	}
	
	public void NoClicked()
	{
		mWaitAction = true;
		PromptCancelDelegate(this);
	}
	
	public override void ScaleDownCompleted()
	{
		// Puts the options popup's mask plane back before the base hides the modal screen.
		mOptionsPopup.ResetMaskPlanePosition();
		base.ScaleDownCompleted();
	}
	
	
	public void OnEnable()
	{
		// Every enable starts from the current DefaultText.
		mText = DefaultText;
		mWaitAction = false;
	}

	public void OnGUI()
	{
		if(mShowDialog || mHideDialog)
			return;
		
		float ratioW = Screen.width/1024.0f;
		float ratioH = Screen.height/768.0f;
		
		GUIStyle style = PromptStyle;

		// Height is not scaled: at 2048x1536 the field sits at (640, 768) with width 768 and
		// height 32.
		Rect textPos = new Rect(PromptText.x*ratioW, PromptText.y*ratioH, PromptText.width*ratioW, PromptText.height);
		
		if(mWaitAction)
		{
			GUI.Label(textPos, "Waiting...", style);
		}
		else
		{
			mText = GUI.TextField(textPos, mText, style);
		}
	}
	
	public void Close()
	{
		PromptConfirmDelegate = OnDefaultPromptConfirm;
		PromptCancelDelegate = OnDefaultPromptCancel;
		DefaultText = string.Empty;
		HideDialog();
	}

	private static void OnDefaultPromptConfirm(PromptScreen self, string val)
	{
		self.Close();
	}
	
	private static void OnDefaultPromptCancel(PromptScreen self)
	{
		self.Close();
	
	}

}
