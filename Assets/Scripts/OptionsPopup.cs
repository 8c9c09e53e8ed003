/*
 * Options popup whose toggles live in Profile; each change is saved to disk at once. mResetClicked
 * and mCouponClicked record that a child modal (ConfirmScreen or PromptScreen) was opened on top.
 * When the popup activates again after that, base.OnActivate is skipped once and both flags
 * cleared. mCreditClicked delays the switch to CreditScreen until the scale-down animation
 * completes.
 */
using System;
using UnityEngine;

public class OptionsPopup : PopupBase {
	
	# region editor accessible properties
	// Unfortunately, Unity doesn't support interfaces in editor
	public SpriteButton musicButton;
	public SpriteButton soundButton;
	public SpriteButton handedButton;

	public GameObject buttonsContainer;
	public GameObject handText;
	public GameObject unlockAll;
	# endregion
	
	public GameObject CouponButton;
	
	bool mResetClicked = false;
	bool mCreditClicked = false;
	bool mCouponClicked = false;
	
	public override void Start () {
		base.Start ();
		InitButtonState ();
		UpdateHandedButton ();
		// Set after base.Start, so this name overrides anything the base assigned there.
		mScreenName = "OptionsPopup";
	}
	
	public override void OnActivate () {
		// The unlock-all button stays visible only when cheats are enabled in ProjectConfig.
		if (!ProjectConfig.IsCheatEnable) {
			unlockAll.SetActiveRecursively(false);
		}
		// Returning from the confirm or coupon modal re-activates the popup. Skipping
		// base.OnActivate then avoids replaying the popup's opening, and the flags are cleared so
		// the next normal open runs it.
		if (!mResetClicked && !mCouponClicked) {
			base.OnActivate ();
		} else {
			mResetClicked = false;
			mCouponClicked = false;
		}
		
		// Hidden on every activation, so the coupon button is never reachable from this popup as
		// shown.
		CouponButton.SetActiveRecursively(false);
	}
	
	void InitButtonState () {
		if (Profile.Instance.GetMusicEnabled ()) {
			musicButton.SetToggleNormal ();
		} else {
			musicButton.SetTogglePushed ();
		}
		
		if (Profile.Instance.GetSoundEnabled ()) {
			soundButton.SetToggleNormal ();
		} else {
			soundButton.SetTogglePushed ();
		}
	}

	#region Overrided
	/// <summary>
	/// The base completion runs first, then the credit screen is switched to. The flag is cleared
	/// so a later plain close does not switch.
	/// </summary>
	public override void ScaleDownCompleted () {
		if (mCreditClicked) {
			base.ScaleDownCompleted ();
			ScreenManager.Instance.SwitchScreen ("CreditScreen");
			mCreditClicked = false;
		} else {
			base.ScaleDownCompleted ();
		}
	}
	#endregion
	
	#region On button clicked callbacks
	public void CreditsClicked() {
		MetricsManagerScript.Trigger(Metrics.String.MM_INTERFACE_BUTTON_CALL, "Credit");
		mCreditClicked = true;
		HideDialog();
	}
	
	public void HandedClicked () {
		MetricsManagerScript.Trigger(Metrics.String.MM_INTERFACE_BUTTON_CALL, "Handed");
		Profile.Instance.ToggleHandedOption ();
		UpdateHandedButton ();
		
		Profile.Instance.SaveToDisk ();
	}

	public void SoundClicked () {
		MetricsManagerScript.Trigger(Metrics.String.MM_INTERFACE_BUTTON_CALL, "Sound");
		Profile.Instance.ToggleSound ();
		if (Profile.Instance.GetSoundEnabled ()) {
			SoundManager.Instance.mySoundOn = true;
			SoundManager.Instance.PlaySound2D ("click");
		} else {
			SoundManager.Instance.mySoundOn = false;
			SoundManager.Instance.StopAllSounds (0.5f);
		}
		
		Profile.Instance.SaveToDisk ();
	}

	public void MusicClicked () {
		MetricsManagerScript.Trigger(Metrics.String.MM_INTERFACE_BUTTON_CALL, "Music");
		Profile.Instance.ToggleMusic ();
		if (Profile.Instance.GetMusicEnabled ()) {
			SoundManager.Instance.myMusicOn = true;
			int musicID;
			// Any menu music already playing is stopped before a new loop starts. The returned ID
			// is kept in mMenuMusicID so the off branch can stop that exact track.
			if (SoundManager.Instance.IsMusicPlaying ("Menu",out musicID)) {
				SoundManager.Instance.StopAllMusic(0f);
			}
			mMenuMusicID = SoundManager.Instance.PlayMusic ("Menu",true,true,1f,1f);
		} else {
			SoundManager.Instance.StopMusicWithCallback(mMenuMusicID,1f,null,String.Empty);
			mMenuMusicID = 0;
			SoundManager.Instance.myMusicOn = false;
		}
		
		Profile.Instance.SaveToDisk ();
	}
	
	void UpdateHandedButton () {
		if (Profile.Instance.GetLeftHandedOption ()) {
			handText.GetComponent<TextMesh>().text = TagManager.instance.Get (Tags.Text.T_BUTTON_LEFTHANDED);
		} else {
			handText.GetComponent<TextMesh>().text = TagManager.instance.Get (Tags.Text.T_BUTTON_RIGHTHANDED);
		}
	}

	public void ResetGameClicked () {
		MetricsManagerScript.Trigger(Metrics.String.MM_INTERFACE_BUTTON_CALL, "Reset");

		// Moves the mask to z -60 while a child modal is open; ResetMaskPlanePosition returns it
		// to the origin.
		maskPlane.transform.localPosition = new Vector3 (0.0f, 0.0f, -60.0f);

		mResetClicked = true;
		ScreenManager.Instance.ShowModalScreen ("ConfirmScreen", true);
	}
	
	public void ResetMaskPlanePosition () {
		maskPlane.transform.localPosition = Vector3.zero;
	}
	
	public void UnlockAllClicked () {
		Profile.Instance.UnlockProfile ();
	}
	
	public void CouponClicked () {
		maskPlane.transform.localPosition = new Vector3 (0.0f, 0.0f, -60.0f);
		
		mCouponClicked = true;

		PromptScreen.DefaultText = "COUPON";
		PromptScreen.PromptConfirmDelegate = OnCouponConfirm;
		ScreenManager.Instance.ShowModalScreen ("PromptScreen", true);
	}
	
	void OnCouponConfirm (PromptScreen prompt, String coupon) {
		// The coupon is upper-cased before redeeming. On success it is applied and the prompt
		// closed. On error it is logged only in debug builds, and the prompt is closed either way.
		MetricsManagerScript.RedeemCoupon(coupon.ToUpper(), (string config, int val) => {
			Coupons.ApplyCoupon(config, val);
			prompt.Close();
		}, (string error) => {
			if (Debug.isDebugBuild) {
				Debug.LogWarning(error);
			}
			prompt.Close();
		});
	}
	#endregion
}
