/*
 * Tracks which product IDs are currently owned by listening to store events: a purchase or restore
 * adds IDs and a refund removes them. OnGUI lists the set in the bottom 100 pixels of the screen,
 * below the areas the store screens draw in. Awake keeps the object alive across scene loads, so
 * the set persists while the player moves between menus.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExampleGlobalFeatureWatcher : MonoBehaviour
{
    /// <summary>
    /// Because this is a set, buying or restoring the same ID twice stores it once, and a single
    /// refund removes it entirely.
    /// </summary>
    private HashSet<string> productOwned = new HashSet<string>();

    void Awake() {
        DontDestroyOnLoad(gameObject);
    }

    void Start ()
    {
        // With no StoreManager, no handlers are attached, so the set stays empty and the label
        // only ever shows the dash placeholder.
        if (StoreManager.Instance == null) {
            Debug.LogError("No StoreManager was loaded");
            return;
        }
        StoreManager.Instance.PurchaseSucceeded += ProductPurchased;
        StoreManager.Instance.ProductRefunded += ProductRefunded;
        StoreManager.Instance.RestoreSucceeded += RestoreSucceeded;
    }

    void OnApplicationQuit()
    {
        if (StoreManager.Instance != null) {
            StoreManager.Instance.PurchaseSucceeded -= ProductPurchased;
            StoreManager.Instance.ProductRefunded -= ProductRefunded;
            StoreManager.Instance.RestoreSucceeded -= RestoreSucceeded;
        }
    }

    void ProductPurchased(string productID)
    {
        productOwned.Add(productID);
    }
    void ProductRefunded(string productID)
    {
        productOwned.Remove(productID);
    }
    void RestoreSucceeded()
    {
        // Restored IDs are added on top of the existing ones; a restore never removes anything.
        string[] products = StoreManager.Instance.GetRestoredProduct();
        foreach (string productId in products) {
            productOwned.Add(productId);
        }
    }


    void OnGUI ()
    {
        string ownedProductsStr = string.Empty;
        if (productOwned.Count == 0) {
            ownedProductsStr = "-----";
        }
        else {
            foreach (string productId in productOwned) {
                ownedProductsStr += "[" + productId + "] ";
            }
        }
        GUILayout.BeginArea(new Rect(0, Screen.height - 100, Screen.width, Screen.height));
        GUILayout.Space(20);

        GUILayout.Label(ownedProductsStr);

        GUILayout.EndArea();

    }
}
