// Stand-in for the studio's in-app billing library (StoreManager, PurchaseType, RestoreType). No store is
// reached and nothing is ever paid: every purchase fails, whatever its PurchaseType, and a restore brings
// back no product. Only a test may mark a product paid, with MarkProductPaid. Answers come at once,
// between StartNonCancellableAction and EndNonCancellableAction, and every call is logged.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>How a purchase should go; the Force* and Refund values asked test outcomes of the real store.</summary>
public enum PurchaseType
{
    Normal,
    ForceSuccessed,
    Refund,
    ForceCanceled,
    ForceItemUnavailable
}

public enum RestoreType
{
    Normal
}

public class StoreManager : MonoBehaviour
{
    private static StoreManager sInstance;

    /// <summary>The store of the scene, or one made on first use and kept across scene loads.</summary>
    public static StoreManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                GameObject holder = new GameObject("StoreManager");
                DontDestroyOnLoad(holder);
                sInstance = holder.AddComponent<StoreManager>();
            }
            return sInstance;
        }
    }

    // The store of this build never cancels, finds an item unavailable, refunds or fails a restore.
#pragma warning disable 67
    public event Action<string> PurchaseSucceeded;
    public event Action<string, bool> PurchaseFailed;
    public event Action<string, bool> PurchaseCanceled;
    public event Action<string, bool> ItemUnavailable;
    public event Action<string> ProductRefunded;
    public event Action RestoreSucceeded;
    public event Action<string, bool> RestoreFailed;
    public event Action<bool> BillingSupported;
    public event Action StartNonCancellableAction;
    public event Action EndNonCancellableAction;
#pragma warning restore 67

    private readonly HashSet<string> mPaidProducts = new HashSet<string>();

    void Awake()
    {
        sInstance = this;
    }

    /// <summary>Reports billing as supported: the store answers, it just never takes a payment.</summary>
    public void EnterStore()
    {
        Debug.Log("StoreManager.EnterStore");
        if (BillingSupported != null) BillingSupported(true);
    }

    public void LeaveStore()
    {
        Debug.Log("StoreManager.LeaveStore");
    }

    public void PurchaseProduct(string productId, PurchaseType type)
    {
        Debug.Log("StoreManager.PurchaseProduct: " + productId + " (" + type + "): not paid");
        Raise(StartNonCancellableAction);
        if (PurchaseFailed != null) PurchaseFailed(productId, true);
        Raise(EndNonCancellableAction);
    }

    public void RestorePurchases(RestoreType type)
    {
        Debug.Log("StoreManager.RestorePurchases (" + type + "): " + mPaidProducts.Count + " paid product(s)");
        Raise(StartNonCancellableAction);
        Raise(RestoreSucceeded);
        Raise(EndNonCancellableAction);
    }

    /// <summary>The products a restore brought back: those a test marked paid.</summary>
    public string[] GetRestoredProduct()
    {
        return mPaidProducts.ToArray();
    }

    /// <summary>For tests only: marks productId paid and reports it as a succeeded purchase.</summary>
    public void MarkProductPaid(string productId)
    {
        Debug.Log("StoreManager.MarkProductPaid: " + productId);
        mPaidProducts.Add(productId);
        if (PurchaseSucceeded != null) PurchaseSucceeded(productId);
    }

    private static void Raise(Action handler)
    {
        if (handler != null) handler();
    }
}
