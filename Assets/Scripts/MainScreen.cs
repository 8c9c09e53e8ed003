/*
 * Runs the title menu. Start finds scene objects by name, refreshes the expert-mode and mode-text
 * visuals, and requests two remote tables that overwrite the static price and the free-version
 * limits in ProjectConfig. Each OnActivate works out the overlay, lock, rebate tag and market
 * button again from Profile.HasPurchasedSomething and the current game mode. Store events are only
 * subscribed by RegisterStore, when a purchase prompt is about to be shown, and OnDeactivate
 * removes them. Purchase outcomes then switch ExpertLock and WoodenOverlay and refresh the mode
 * text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MainScreen : ScreenBase {
	
	/// <summary>
	/// Default text shown until the FullGamePrice table answers. After that, other screens reading
	/// it see whichever value has arrived.
	/// </summary>
	public static string FullgamePrice = "0,99$";
	
	/// <summary>
	/// True while the four store handlers are attached. It lets RegisterStore and UnregisterStore
	/// be called repeatedly without adding or removing a handler twice.
	/// </summary>
	bool mStoreRegistered = false;
	
	# region GUI elements
	SpriteButton mPlayButton = null;
	SpriteButton mOptionsButton = null;
	SpriteButton mExpertModeButton = null;
	
	public GameObject ExpertLock = null;
	public GameObject WoodenOverlay = null;
	public GameObject RebateTag = null;
	public GameObject MarketButton = null;
	public UnityTween btnPlayTween = null;
	
	public GameObject AchievementButton;
	public GameObject LeaderboardButton;
	
	GameObject mCameleon = null;
	GameObject mCameleon02 = null;
	TextMesh mModeText = null;
	
	/// <summary>
	/// Read by OnActivate to decide whether RebateTag is shown.
	/// </summary>
	bool mRebateActive = false;
	# endregion

	# region MonoBehaviour functions
	public override void Start () {
		base.Start ();
		
		// Get GUI elements
		mExpertModeButton = GameObject.Find ("CheckboxExpert").GetComponent<SpriteButton> ();
		mPlayButton = GameObject.Find ("PlayButton").GetComponent <SpriteButton> ();
		mOptionsButton = GameObject.Find ("OptionsButton").GetComponent <SpriteButton> ();
		mCameleon = GameObject.Find ("Cameleon");
		mCameleon02 = GameObject.Find ("Cameleon02");
		mModeText = GameObject.Find ("GameModeText").gameObject.GetComponent<TextMesh> ();
		
		UpdateExpertModeButton ();
		UpdateModeTexte();
		
		// Starts hidden; OnActivate sets its visibility again on every activation.
		RebateTag.SetActiveRecursively (false);
		GetFullgamePrice ();
		GetFreeVersionLimitation ();
	}
	
	/// <summary>
	/// The callback runs when the remote table arrives. Every row with a Price key overwrites the
	/// static, so with several rows the last one wins. On error the default stays and the error is
	/// only logged.
	/// </summary>
	void GetFullgamePrice () {
		MetricsManagerScript.GetCustomTable("FullGamePrice", new string[]{"Price"}, new string[]{},
			(List<object> data) => {
				foreach (object row in data) {
					Dictionary<string, object> rowDict = row as Dictionary<string, object>;
					if(rowDict.ContainsKey("Price")){
						MainScreen.FullgamePrice = rowDict["Price"].ToString();
					}
				}
			},
			(string error) => { Debug.LogWarning (error); }
		);
	}
	
	/// <summary>
	/// Only the first row is read because of the break. A missing key leaves that ProjectConfig
	/// value unchanged, and int.Parse throws on non-numeric text.
	/// </summary>
	void GetFreeVersionLimitation() {
		MetricsManagerScript.GetCustomTable("FreeVersionLimitation", new string[]{"FreeVersionLastChapter", "FreeVersionLastLevel"}, new string[]{},
			(List<object> data) => {
				foreach (object row in data) {
					Dictionary<string, object> rowDict = row as Dictionary<string, object>;
					if(rowDict.ContainsKey("FreeVersionLastChapter")){
						ProjectConfig.FreeVersionLastChapter = int.Parse(rowDict["FreeVersionLastChapter"].ToString());
					}
					if(rowDict.ContainsKey("FreeVersionLastLevel")){
						ProjectConfig.FreeVersionLastLevel = int.Parse(rowDict["FreeVersionLastLevel"].ToString());
					}
					break;
				}
			},
			(string error) => { Debug.LogWarning (error); }
		);
	}

	void ResetButtonState () {
		mPlayButton.ResetSprite ();
		mOptionsButton.ResetSprite ();
	}
	
	public override void OnActivate () {		
		if (mRebateActive) {
			RebateTag.SetActiveRecursively (true);
		} else {
			RebateTag.SetActiveRecursively (false);
		}
		
		// With a purchase, the lock is hidden and the overlay shown. Without one, the lock is
		// switched on by UpdateExpertModeButton further down.
		if (Profile.HasPurchasedSomething ()) {
			ExpertLock.SetActiveRecursively (false);
			WoodenOverlay.SetActiveRecursively (true);
			UpdateModeTexte();
		} else {
			WoodenOverlay.SetActiveRecursively (false);
		}
		
		PlayMusicIfNeeded();
		
		GameObject.Find ("Menu Camera").GetComponent < AudioListener > ().enabled = true;
		
		Localization.GetCurrentLanguage ();
		UpdateExpertModeButton ();
		UpdateModeTexte();
	
		btnPlayTween.Start ();
		
		AchievementManager.Instance.AuthenticatePlayerIfPossible();
		
		UpdateMarketButton ();
		// May open a modal info screen, so it runs after the rest of the screen state is set.
		NotifyNewPricePolicy();
		
		// Both buttons are hidden on every activation, whatever the authentication result.
		AchievementButton.SetActiveRecursively(false);
		LeaderboardButton.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Shows the price-policy notice at most once. The flag is saved even when the notice was
	/// skipped. Example: GetLastUnlockedLevel(2) returns 1, so nothing is shown, the flag is set
	/// anyway, and later visits return early.
	/// </summary>
	void NotifyNewPricePolicy () {
		if (Profile.NewPricePolicyDisplayed ()) {
			return;	
		}
		
		if (Profile.Instance.GetLastUnlockedLevel (2) > 1 && !Profile.HasPurchasedSomething ()) {
			// Registers before the modal opens, so a purchase started from the info screen reaches
			// the handlers below.
			RegisterStore ();
			ScreenManager.Instance.ShowModalScreen ("InfoScreen", true, ScreenLayout.InfoNewPricePolicy);
		}
	
		Profile.SetPricePolicyDisplayed ();
	}
	
	void UpdateMarketButton () {
		if (Profile.HasPurchasedSomething ()) {
			MarketButton.SetActiveRecursively(false);
		} else {
			MarketButton.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// Unregistering here keeps purchase results from changing this screen while another screen is
	/// active.
	/// </summary>
	public override void OnDeactivate () {
		ResetButtonState ();
		UnregisterStore ();
	}
	# endregion
	
	# region button's events
	void OnFacebookClicked () {

		MetricsManagerScript.Trigger(Metrics.String.MM_INTERFACE_BUTTON_CALL, "Facebook Login");

		EtceteraAndroid.showWebView ("Facebook", ProjectConfig.URL_FACEBOOK_FENTERA);
	}

	void OnEmailClicked () {
		if (!Profile.Instance.GetNewsletterSubscription ()) {
			ScreenManager.Instance.ShowModalScreen ("InfoScreen", true, ScreenLayout.InfoSubscribeEmail);
		} else {
			ScreenManager.Instance.ShowModalScreen ("InfoScreen", true, ScreenLayout.InfoAlreadySubscribed);
		}
	}
	
	void OnMarketClicked () {
		ScreenManager.Instance.SwitchScreen ("BuyNowScreen");
	}
	
	/// <summary>
	/// On the first play, chapter 2 is unlocked at level 1 and saved before the switch, so
	/// ChaptersScreen reads the unlocked state.
	/// </summary>
	void OnPlayClicked () {
		MetricsManagerScript.Trigger(Metrics.String.MM_INTERFACE_BUTTON_CALL, "Play");
	
		if (Profile.Instance.IsChapterLocked (2)) {
			Profile.Instance.UnlockChapter (2);
			Profile.Instance.SetLastUnlockedLevel (2, 1);
			Profile.Instance.SaveToDisk ();
		}

		ScreenManager.Instance.SwitchScreen ("ChaptersScreen");
	}

	void OnOptionsClicked () {		
		MetricsManagerScript.Trigger(Metrics.String.MM_INTERFACE_BUTTON_CALL, "Option");
		ScreenManager.Instance.ShowModalScreen ("OptionsPopup", true);
	}
	
	/// <summary>
	/// With a purchase, expert mode is toggled, saved and redrawn. Without one, the store is
	/// registered and an unlock prompt shown. SetTogglePushed then puts the checkbox back in the
	/// look UpdateExpertModeButton uses for non-expert mode.
	/// </summary>
	public void ExpertClicked () {
		MetricsManagerScript.Trigger(Metrics.String.MM_INTERFACE_BUTTON_CALL, "Expert Mode");
		
		if (Profile.HasPurchasedSomething ()) {
			Profile.Instance.ToggleExpertMode ();
			Profile.Instance.SaveToDisk ();
			UpdateExpertModeButton ();
			UpdateModeTexte();
		} else {
			RegisterStore ();
			
			ScreenManager.Instance.ShowModalScreen ("InfoScreen", true, ScreenLayout.InfoUnlockExpertMode);
			mExpertModeButton.SetTogglePushed();
		}
	}
	
	#region Implementation google play achievements and leaderboards
	
	public void AchievementClicked() {
		AchievementManager.Instance.ShowAchievements();
	}

	public void LeaderboardClicked() {
		AchievementManager.Instance.ShowDefaultLeaderboard();
	}
	#endregion
	
	#endregion
	#region In-App logics
	
	void RegisterStore () {
		if (mStoreRegistered) {
			return;	
		}
		
		StoreManager.Instance.PurchaseSucceeded += PurchaseSucceeded;
		StoreManager.Instance.PurchaseFailed += PurchaseFailed;
		StoreManager.Instance.PurchaseCanceled += PurchaseCanceled;
		StoreManager.Instance.ItemUnavailable += ItemUnavailable;
		
		mStoreRegistered = true;
	}
	
	void UnregisterStore () {
		if (!mStoreRegistered) {
			return;	
		}
		
		StoreManager.Instance.PurchaseSucceeded -= PurchaseSucceeded;
		StoreManager.Instance.PurchaseFailed -= PurchaseFailed;
		StoreManager.Instance.PurchaseCanceled -= PurchaseCanceled;
		StoreManager.Instance.ItemUnavailable -= ItemUnavailable;
		
		mStoreRegistered = false;
	}
	
	/// <summary>
	/// Any product ID unlocks the expert visuals; the ID itself is not checked.
	/// </summary>
	void PurchaseSucceeded (string productID) {
		// Hide expert lock
		ExpertLock.SetActiveRecursively (false);
		WoodenOverlay.SetActiveRecursively (true);
		UpdateModeTexte();
		
		UpdateMarketButton ();
	}
	
	void PurchaseFailed (string productID, bool mustShow) {
		// Show error message if needed
		if (mustShow) {
			ScreenManager.Instance.ShowModalScreen ("InfoScreen", true, TagManager.instance.Get (Tags.Text.T_PURCHASE_FAILED_MESSAGE));
		}
		
		//re-lock expert mode button : lock visible and active
		ExpertLock.SetActiveRecursively(true);
		WoodenOverlay.SetActiveRecursively (false);
		UpdateModeTexte();
	}
	
	void PurchaseCanceled (string productID, bool mustShow) {
		// Show error message if needed
		if (mustShow) {
			// The product label key is built from the ID. Example: "a.b.c" becomes the key
			// "T_a_b_c".
			ScreenManager.Instance.ShowModalScreen ("InfoScreen", true, 
				TagManager.instance.Get (Tags.Text.T_PURCHASE_CANCEL_MESSAGE) + "\n(" + TagManager.instance.Get ("T_" + productID.Replace ('.', '_')) + ")");
		}
		
		//re-lock expert mode button : lock visible and active
		ExpertLock.SetActiveRecursively(true);
		WoodenOverlay.SetActiveRecursively (false);
		UpdateModeTexte();
	}
	
	void ItemUnavailable (string productID, bool mustShow) {
		// Show error message if needed
		if (mustShow) {
			ScreenManager.Instance.ShowModalScreen ("InfoScreen", true, TagManager.instance.Get (Tags.Text.T_PURCHASE_FAILED_MESSAGE));
		}
	}
	#endregion
	
	/// <summary>
	/// Expert mode gives the normal toggle and the second chameleon; every other mode gives the
	/// pushed toggle and the first. This method only ever shows the lock. It is hidden in
	/// OnActivate and PurchaseSucceeded.
	/// </summary>
	public void UpdateExpertModeButton () {
		if (Profile.Instance.GetGameMode () == GameMode.Expert) {
			mExpertModeButton.SetToggleNormal ();
			mCameleon.SetActiveRecursively (false);
			mCameleon02.SetActiveRecursively (true);
		} else {
			mExpertModeButton.SetTogglePushed ();
			mCameleon.SetActiveRecursively (true);
			mCameleon02.SetActiveRecursively (false);
		}
		
		if (!Profile.HasPurchasedSomething ()) {
			ExpertLock.SetActiveRecursively (true);
		}
		
		UpdateMarketButton ();
	}
	
	/// <summary>
	/// Without a purchase the text is empty. Easy shows the freeze label, and every other mode
	/// shows the freefall label.
	/// </summary>
	public void UpdateModeTexte(){
		if(!Profile.HasPurchasedSomething()){
			mModeText.text = TagManager.instance.Get(Tags.Text.T_EMPTY_TEXT);
		} else{
			if(Profile.Instance.GetGameMode () == GameMode.Easy){
				mModeText.text = TagManager.instance.Get(Tags.Text.T_FREEZE_MODE);
			} else{
				mModeText.text = TagManager.instance.Get(Tags.Text.T_FREEFALL_MODE);
			}
		}				
	}
}
