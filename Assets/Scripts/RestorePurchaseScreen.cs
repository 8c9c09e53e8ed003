/*
 * Confirmation popup: Yes asks the store to restore purchases in normal mode, records the menu
 * metric and closes, while No only closes.
 */
using UnityEngine;
using System;

public class RestorePurchaseScreen : PopupBase 
{
	private OptionsPopup mOptionsPopup;
	
	public override void Start()
	{
		base.Start();
		mOptionsPopup = GameObject.Find("OptionsPopup").GetComponent<OptionsPopup>();
		mScreenName = "RestorePurchaseScreen";
	}
	
	public void YesClicked()
	{
		StoreManager.Instance.RestorePurchases(RestoreType.Normal);
		MetricsManagerScript.Trigger(Metrics.String.MENU_BUTTON_SELECT, "Restore Transaction");
		HideDialog();
	}
	
	public void NoClicked()
	{
		HideDialog();
	}
	
	/// <summary>
	/// Adds nothing to the base close handling.
	/// </summary>
	public override void ScaleDownCompleted()
	{
		base.ScaleDownCompleted();
	}
}
