/*
 * Escape opens this exit prompt once loading has finished, but only while MainScreen has focus,
 * and a second Escape closes it. Confirming hides the popup and sends the Android activity to the
 * background, so the app is not terminated.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ExitScreen:PopupBase
{

	public override void Start()
	{
		base.Start();
		mScreenName = "ExitScreen";
		deactivateOnClose = false;
	}

	public void YesClicked()
	{
		StartCoroutine(QuitOnNextFrame());
	}

	public void NoClicked()
	{
		if(!mHideDialog && mVisible)
			HideDialog();
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && !mHideDialog && mVisible && ScreenManager.Instance.isLoadingCompleted)
		{
			HideDialog();
		}
		else if(Input.GetKeyDown(KeyCode.Escape) && !mShowDialog && !mVisible && ScreenManager.Instance.isLoadingCompleted && ScreenManager.Instance.HaveFocus("MainScreen"))
		{
			ShowDialog();
		}
	}

	public IEnumerator QuitOnNextFrame() 
	{
		yield return new WaitForEndOfFrame();
		HideDialog();
		// The Android moveTaskToBack(true) call backgrounds the whole task, and the process keeps
		// running.
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
 		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
 		jo.Call<bool> ("moveTaskToBack", true);
	}
}
