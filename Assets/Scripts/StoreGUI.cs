/*
 * Runs a test store screen. Start attaches handlers to StoreManager events and then enters the
 * store, OnGUI sends purchase and restore requests, and LeaveStore exits the store and detaches
 * every handler before the main menu loads. Two flags set by events gate the buttons: billing must
 * be reported as supported, and no non-cancellable action may be in progress.
 */
using UnityEngine;

public class StoreGUI : MonoBehaviour
{
    /// <summary>
    /// Stays false until a BillingSupported event arrives, so every billing button is ignored until
    /// then.
    /// </summary>
    private bool isBillingSupported;
    /// <summary>
    /// Set and cleared by the start and end non-cancellable action events. While it is true, the
    /// billing buttons and Leave Store are ignored and "Loading..." is shown.
    /// </summary>
    private bool inNonCancellableAction;

    void Start ()
    {
        StoreManager.Instance.PurchaseSucceeded += PurchaseSucceeded;
        StoreManager.Instance.PurchaseFailed += PurchaseFailed;
        StoreManager.Instance.PurchaseCanceled += PurchaseCanceled;
        StoreManager.Instance.ItemUnavailable += ItemUnavailable;
        StoreManager.Instance.RestoreSucceeded += RestoreSucceeded;
        StoreManager.Instance.RestoreFailed += RestoreFailed;
        StoreManager.Instance.BillingSupported += BillingSupported;
        StoreManager.Instance.StartNonCancellableAction += StartNonCancellableAction;
        StoreManager.Instance.EndNonCancellableAction += EndNonCancellableAction;

        // The handlers are attached first, so any event raised from EnterStore reaches them.
        StoreManager.Instance.EnterStore();
    }

    void LeaveStore()
    {
        // Removes exactly the nine handlers that Start added, so this object gets no further store
        // events once the scene changes.
        StoreManager.Instance.LeaveStore();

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

    void OnGUI ()
    {
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height - 100));
        GUILayout.BeginVertical();

        GUILayout.Label("Billing Supported: "+isBillingSupported);
        GUILayout.Label(inNonCancellableAction ? "Loading..." : string.Empty);

        bool doEnableBilling = !inNonCancellableAction && isBillingSupported;

        // GUILayout.Button is evaluated before the flag, so the button is always drawn and
        // clickable. When doEnableBilling is false, the click is simply discarded. For example, if
        // isBillingSupported is false, pressing this button does nothing.
        if (GUILayout.Button("Purchase Success", GUILayout.MaxHeight(Screen.height)) && doEnableBilling)
        {
            StoreManager.Instance.PurchaseProduct("SomeItem", PurchaseType.ForceSuccessed);
        }

        if (GUILayout.Button("Purchase Refund", GUILayout.MaxHeight(Screen.height)) && doEnableBilling)
        {
            StoreManager.Instance.PurchaseProduct("SomeItem", PurchaseType.Refund);
        }

        if (GUILayout.Button("Purchase Failed/Canceled", GUILayout.MaxHeight(Screen.height)) && doEnableBilling)
        {
            StoreManager.Instance.PurchaseProduct("SomeItem", PurchaseType.ForceCanceled);
        }

        if (GUILayout.Button("Purchase ItemUnavailable", GUILayout.MaxHeight(Screen.height)) && doEnableBilling)
        {
            StoreManager.Instance.PurchaseProduct("SomeItem", PurchaseType.ForceItemUnavailable);
        }

        GUILayout.Space(20);

        if (GUILayout.Button("RestorePurchases", GUILayout.MaxHeight(Screen.height)) && doEnableBilling)
        {
            StoreManager.Instance.RestorePurchases(RestoreType.Normal);
        }

        GUILayout.Space(20);

        // Only the non-cancellable flag gates leaving, so the store can still be left when billing
        // is unsupported.
        if (GUILayout.Button("Leave Store", GUILayout.MaxHeight(Screen.height)) && !inNonCancellableAction)
        {
            // LeaveStore runs before the scene load, so the handlers are detached while this
            // object still exists.
            LeaveStore();
            Application.LoadLevel("StoreTestMainMenu");
        }

        GUILayout.EndVertical();
        GUILayout.EndArea();

    }

    private void PurchaseSucceeded(string productId)
    {
		Debug.Log("Purchase succeeded: "+productId);
	}

    /// <summary>
    /// The mustShow argument is ignored here and in the other failure handlers; each of them only
    /// logs.
    /// </summary>
    private void PurchaseFailed(string productId, bool mustShow)
    {
		Debug.Log("Purchase failed: "+productId);
	}
    private void PurchaseCanceled(string productId, bool mustShow)
    {
		Debug.Log("Purchase canceled: "+productId);
	}

    private void ItemUnavailable(string productId, bool mustShow)
    {
		Debug.Log("Item unavailable: "+productId);
	}

    private void RestoreSucceeded()
    {
		Debug.Log("Restore succeeded.");
	}

    private void RestoreFailed(string error, bool mustShow)
    {
		Debug.Log("Restore failed: "+error);
	}

    /// <summary>
    /// Only this handler and the two action handlers below change state; the rest just log.
    /// </summary>
    private void BillingSupported(bool isSupported)
    {
		Debug.Log("Is billing supported: "+isSupported);
		isBillingSupported = isSupported;
	}

    private void StartNonCancellableAction() {
        Debug.Log("Start NonCancellable action");
        inNonCancellableAction = true;
    }

    private void EndNonCancellableAction() {
        Debug.Log("End NonCancellable action");
        inNonCancellableAction = false;
    }
}
