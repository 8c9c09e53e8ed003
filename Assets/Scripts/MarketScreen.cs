/*
 * Runs the shop screen. Start requests the remote InApp table, and DataReceiver copies Price and
 * Rebate into the controller with the matching BundleID. OnActivate subscribes nine store events
 * and OnDeactivate removes the same nine, so the two lists must stay paired. Every store outcome
 * ends in UpdateButtonState, which refreshes swipe locks, disables buttons for owned products and
 * updates each controller. MarketItemClicked first applies IsPackageAvailaible's ordering rules
 * for the three level packs, then calls PurchaseProduct in test or normal mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class MarketScreen : ScreenBase {

	/// <summary>
	/// Last value reported by the BillingSupported event.
	/// </summary>
	bool isBillingSupported = false;
	/// <summary>
	/// True between the StartNonCancellableAction and EndNonCancellableAction events.
	/// </summary>
	bool inNonCancellableAction = false;
	
	public GameObject RestorePurchaseButton;
	
	public SpriteButton tabButton;
	public TextMesh tabText1;
	public TextMesh tabText2;
	
	/// <summary>
	/// Indexed by DisableTabExcept. Tab0_Clicked uses indices 0 and 1, so at least two tabs are
	/// needed.
	/// </summary>
	public GameObject[] Tabs;
	public SpriteButton[] Buttons;
	public InAppGuiController[] InAppControllers;
	public PanelSwipe[] Panels;


	
	public override void Start () {
		base.Start ();
		MetricsManagerScript.GetCustomTable("InApp", new string[]{"BundleID", "Price", "Rebate"}, new string[]{},
			DataReceiver,
			(string error) => { Debug.LogWarning (error); }
		);
	}
	
	/// <summary>
	/// Every row is compared against every controller, and rows matching none are ignored. The
	/// dictionary indexer throws if a row lacks BundleID, Price or Rebate. InvariantCulture makes
	/// "0.99" parse as 0.99 even on a device whose locale uses a comma as the decimal separator.
	/// </summary>
	public void DataReceiver(List<object> data) {
		foreach (object row in data) {
			Dictionary<string, object> rowDict = row as Dictionary<string, object>;
			foreach(InAppGuiController inappGO in InAppControllers) {
				if(inappGO.BundleID == rowDict["BundleID"].ToString()) {
					inappGO.Price = float.Parse(rowDict["Price"].ToString(), CultureInfo.InvariantCulture);
					inappGO.Rebate = float.Parse(rowDict["Rebate"].ToString(), CultureInfo.InvariantCulture);
				}
			}
		}
	}
	
	public override void OnActivate () {
		RestorePurchaseButton.SetActiveRecursively(false);
		
		MetricsManagerScript.Trigger (Metrics.Event.MM_DISPLAY_MARKET);
		
		if (!Profile.HasPurchasedSomething ()) {
			// Only players without a purchase see the ad; OnDeactivate hides it.
			AdManagerScript.ShowAd ();
		}
		
		OTView.ForceVisible = true;
		
		// Adding these on every activation relies on OnDeactivate running in between. Otherwise
		// each handler would be attached twice and fire twice.
		StoreManager.Instance.PurchaseSucceeded += PurchaseSucceeded;
		StoreManager.Instance.PurchaseFailed += PurchaseFailed;
		StoreManager.Instance.PurchaseCanceled += PurchaseCanceled;
		StoreManager.Instance.ItemUnavailable += ItemUnavailable;
		StoreManager.Instance.RestoreSucceeded += RestoreSucceeded;
		StoreManager.Instance.RestoreFailed += RestoreFailed;
		StoreManager.Instance.BillingSupported += BillingSupported;
		StoreManager.Instance.StartNonCancellableAction += StartNonCancellableAction;
		StoreManager.Instance.EndNonCancellableAction += EndNonCancellableAction;
		
		PlayMusicIfNeeded();
		
		// DisableTabExcept already calls UpdateButtonState, so button state is computed twice
		// during activation.
		DisableTabExcept(0);
		
		DataLoader.GetOrCreateParamObject();

		
		UpdateButtonState();
		
		// Swiping is locked after the button state is set, so the UpdateLockedButton calls above
		// run on unlocked panels.
		foreach (PanelSwipe swipe in Panels) {
			swipe.SwipeLocked (true);
		}
	}
	
	void UpdateButtonState () {		
		// Lock scrolling if needed BEFORE setting button state
		foreach (PanelSwipe swipe in Panels) {
			swipe.UpdateLockedButton ();
		}
		
		// CallbackParameter is mapped through FenteRaStore_Gobber when it has an entry, otherwise
		// it is used as the product ID directly. Buttons are only ever disabled here, never
		// re-enabled.
		foreach (SpriteButton button in Buttons) {
			string buttonName = button.CallbackParameter;
			bool haveGobberBookCode = ProjectConfig.FenteRaStore_Gobber.ContainsKey (buttonName);
			// If the button's parameter is a key in FenteRaStore_Gobber, the mapped value is the
			// product ID checked. Otherwise the parameter itself is checked.
			if (Profile.Instance.IsItemPurchased ((haveGobberBookCode) ? (ProjectConfig.FenteRaStore_Gobber[buttonName]) : buttonName)) {
			 	button.SetButtonState (false);
			}
		}
		
		foreach (InAppGuiController inapp in InAppControllers) {
			inapp.UpdateState ();
		}
	}

	/// <summary>
	/// Turns every tab off, then turns on the one at the given index. An index outside Tabs throws.
	/// </summary>
	void DisableTabExcept (int exception) {
		foreach (GameObject tab in Tabs) {
			tab.SetActiveRecursively (false);
		}
		
		Tabs[exception].SetActiveRecursively (true);
		
		UpdateButtonState ();
	}
	
	public override void OnDeactivate () {		
		AdManagerScript.HideAd ();
		
		StoreManager.Instance.PurchaseSucceeded -= PurchaseSucceeded;
		StoreManager.Instance.PurchaseFailed -= PurchaseFailed;
		StoreManager.Instance.PurchaseCanceled -= PurchaseCanceled;
		StoreManager.Instance.ItemUnavailable -= ItemUnavailable;
		StoreManager.Instance.RestoreSucceeded -= RestoreSucceeded;
		StoreManager.Instance.RestoreFailed -= RestoreFailed;
		StoreManager.Instance.BillingSupported -= BillingSupported;
		StoreManager.Instance.StartNonCancellableAction -= StartNonCancellableAction;
		StoreManager.Instance.EndNonCancellableAction -= EndNonCancellableAction;
	}

	// In app billing events handlers
	void PurchaseSucceeded (string productId) {
		UpdateButtonState ();
	}
	
	void PurchaseFailed (string productId, bool mustShow) {
		if (mustShow) {
			ScreenManager.Instance.ShowModalScreen ("InfoScreen", true, TagManager.instance.Get (Tags.Text.T_PURCHASE_FAILED_MESSAGE));
		}
		
		UpdateButtonState ();
	}
	
	void PurchaseCanceled (string productId, bool mustShow) {
		if (mustShow) {
			ScreenManager.Instance.ShowModalScreen ("InfoScreen", true, 
				TagManager.instance.Get (Tags.Text.T_PURCHASE_CANCEL_MESSAGE) + "\n(" + TagManager.instance.Get ("T_" + productId.Replace ('.', '_')) + ")");
		}
		
		UpdateButtonState ();
	}
	
	void ItemUnavailable (string productId, bool mustShow) {
		if (mustShow) {
			ScreenManager.Instance.ShowModalScreen ("InfoScreen", true, TagManager.instance.Get (Tags.Text.T_PURCHASE_FAILED_MESSAGE));
		}
		
		UpdateButtonState ();
	}
	
	void RestoreSucceeded () {
		Debug.Log ("Restore succeeded.");
		UpdateButtonState ();
	}
	
	void RestoreFailed (string error, bool mustShow) {
		Debug.Log ("Restore failed: " + error);
		UpdateButtonState ();
	}
	
	void BillingSupported (bool isSupported) {
		isBillingSupported = isSupported;
		
		if (!isBillingSupported) {
			// A toast is only shown when billing is not supported; a supported result stays
			// silent.
			EtceteraAndroid.showToast (TagManager.instance.Get (Tags.Text.T_NO_INAPP_BILLING), true);
		}
	}
	
	void StartNonCancellableAction() {
		Debug.Log ("Start NonCancellable action");
		inNonCancellableAction = true;
	}
	
	void EndNonCancellableAction() {
		Debug.Log ("End NonCancellable action");
		inNonCancellableAction = false;
	}

	void Update () {
		// The back key only leaves the shop while this screen has focus and loading has finished.
		// This stops it acting behind a modal or during a transition.
		if (Input.GetKeyDown (KeyCode.Escape) && ScreenManager.Instance.HaveFocus ("BuyNowScreen") && ScreenManager.Instance.isLoadingCompleted) {
			
			BackClicked ();
		}
	}

	#region Callbacks
	/// <summary>
	/// The toggle state picks the tab. Normal shows tab 0, with the first label white and the
	/// second grey; otherwise tab 1 is shown with the colours swapped.
	/// </summary>
	public void Tab0_Clicked () {
		if (tabButton.IsToggerNormal ()) {
			DisableTabExcept (0);
			tabText1.transform.renderer.material.color = new Color (1, 1, 1, 1);
			tabText2.transform.renderer.material.color = new Color (0.5f, 0.5f, 0.5f, 1);
		} else {
			DisableTabExcept (1);
			tabText1.transform.renderer.material.color = new Color (0.5f, 0.5f, 0.5f, 1);
			tabText2.transform.renderer.material.color = new Color (1, 1, 1, 1);
		}
	}
	
	public void BackClicked () {
		ScreenManager.Instance.SwitchScreen ("MainScreen");
	}
	

	public void RestoreClicked () {
	
	     // With no network the restore screen is not opened; only a warning is logged.
	     if(Application.internetReachability == NetworkReachability.NotReachable) {
	     		Debug.LogWarning("Sam fini ca");
	     } else {
	         ScreenManager.Instance.ShowModalScreen ("RestorePurchaseScreen", true);
	     }

	}

	/// <summary>
	/// The package is looked up in FenteRaStore_Gobber, and a key missing from it throws before any
	/// check. When IsPackageAvailaible refuses, it has already shown its message, so this method
	/// returns without buying.
	/// </summary>
	public void MarketItemClicked (string package) {
		if (!IsPackageAvailaible (ProjectConfig.FenteRaStore_Gobber [package])) {
			return;
		}

		MetricsManagerScript.Trigger (Metrics.String.MM_MARKET_BUTTON_CALL, package);
		
		// Chenge here to test in app
		if (ProjectConfig.IsInAppTestMode) {
			StoreManager.Instance.PurchaseProduct (ProjectConfig.FenteRaStore_Gobber [package], PurchaseType.ForceSuccessed);
		} else {
			StoreManager.Instance.PurchaseProduct (ProjectConfig.FenteRaStore_Gobber [package], PurchaseType.Normal);
		}
	}
	#endregion
	
	/// <summary>
	/// Packs 1 and 2 count as unlocked when owned or when pack 3 is owned. Pack 3 counts when it is
	/// owned, or when both 1 and 2 are owned. Unknown IDs return false. Example: owning packs 1 and
	/// 2 makes pack 3 return true.
	/// </summary>
	public static bool IsPackageUnlocked (string package) {
		if (package == "fenterastore.gobber.levelpack1") {
			if (Profile.Instance.IsItemPurchased ("fenterastore.gobber.levelpack1") || Profile.Instance.IsItemPurchased ("fenterastore.gobber.levelpack3")) {
				return true;
			}
		} else if (package == "fenterastore.gobber.levelpack2") {
			if (Profile.Instance.IsItemPurchased ("fenterastore.gobber.levelpack2") || Profile.Instance.IsItemPurchased ("fenterastore.gobber.levelpack3")) {
				return true;
			}
		}
		if (package == "fenterastore.gobber.levelpack3") {
			if ((Profile.Instance.IsItemPurchased ("fenterastore.gobber.levelpack1") 
				&& Profile.Instance.IsItemPurchased ("fenterastore.gobber.levelpack2")) 
				|| Profile.Instance.IsItemPurchased ("fenterastore.gobber.levelpack3")) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Besides returning the answer, this shows a modal explaining each refusal. Pack 1 is refused
	/// if pack 3 is owned. Pack 2 is refused if pack 3 is owned or pack 1 is not. Pack 3 is refused
	/// if pack 1 or pack 2 is owned. Other IDs are allowed. Example: with only pack 1 owned, asking
	/// for pack 3 shows the buy-pack-2 message and returns false.
	/// </summary>
	public static bool IsPackageAvailaible (string package) {
		if (package == "fenterastore.gobber.levelpack1")
        {
            if (Profile.Instance.IsItemPurchased("fenterastore.gobber.levelpack3"))
            {
                ScreenManager.Instance.ShowModalScreen("InfoScreen", true, TagManager.instance.Get(Tags.Text.T_PURCHASE_ALREADY_UNLOCK));
                return false;
            }
        }
		else if (package == "fenterastore.gobber.levelpack2")
		{
			if (Profile.Instance.IsItemPurchased("fenterastore.gobber.levelpack3"))
            {
                ScreenManager.Instance.ShowModalScreen("InfoScreen", true, TagManager.instance.Get(Tags.Text.T_PURCHASE_ALREADY_UNLOCK));
                return false;
            }
            if (!Profile.Instance.IsItemPurchased("fenterastore.gobber.levelpack1"))
            {
                ScreenManager.Instance.ShowModalScreen("InfoScreen", true, TagManager.instance.Get(Tags.Text.T_PURCHASE_MUST_BUY_PACK_1));
                return false;
            }
		}
		else if (package == "fenterastore.gobber.levelpack3")
		{
			if (Profile.Instance.IsItemPurchased("fenterastore.gobber.levelpack1") ||
                Profile.Instance.IsItemPurchased("fenterastore.gobber.levelpack2"))
            {
                ScreenManager.Instance.ShowModalScreen("InfoScreen", true, TagManager.instance.Get(Tags.Text.T_PURCHASE_SHOULD_BUY_PACK_2));
                return false;
            }
            if (Profile.Instance.IsItemPurchased("fenterastore.gobber.levelpack1") &&
                Profile.Instance.IsItemPurchased("fenterastore.gobber.levelpack2"))
            {
                ScreenManager.Instance.ShowModalScreen("InfoScreen", true, TagManager.instance.Get(Tags.Text.T_PURCHASE_ALREADY_UNLOCK));
                return false;
            }
		}
		return true;
	}
}
