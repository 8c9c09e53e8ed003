// Stand-in for the Etcetera plugin's Android binding (EtceteraAndroid) and event manager
// (EtceteraAndroidManager). No Android dialog exists here: an alert prompt is answered, in a following
// frame, with the text the host types (EngineHost.TypeText, read as Input.inputString), and is cancelled
// if that frame has no typed text. Toasts, web views and review requests are logged.
using System;
using UnityEngine;

public static class EtceteraAndroid
{
    public static void showAlertPrompt(string title, string message, string promptHint, string promptText, string positiveButton, string negativeButton)
    {
        Debug.Log("EtceteraAndroid.showAlertPrompt: " + title + ": " + message + " [" + positiveButton + "/" + negativeButton + "]");
        EtceteraAndroidManager.OpenPrompt();
    }

    public static void showToast(string text, bool useShortDuration)
    {
        Debug.Log("EtceteraAndroid.showToast: " + text);
    }

    public static void showWebView(string title, string url)
    {
        Debug.Log("EtceteraAndroid.showWebView: " + title + ": " + url);
    }

    public static void askForReviewNow(string title, string message, string bundleId)
    {
        Debug.Log("EtceteraAndroid.askForReviewNow: " + title + ": " + message + " (" + bundleId + ")");
    }
}

/// <summary>Raises the answers of the Android dialogs as static events, from its own object.</summary>
public class EtceteraAndroidManager : MonoBehaviour
{
    public static event Action<string> promptFinishedWithTextEvent;
    public static event Action promptCancelledEvent;

    private static EtceteraAndroidManager sInstance;
    private int mPromptFrame = -1;

    internal static void OpenPrompt()
    {
        if (sInstance == null)
        {
            GameObject holder = new GameObject("EtceteraAndroidManager");
            DontDestroyOnLoad(holder);
            sInstance = holder.AddComponent<EtceteraAndroidManager>();
        }
        sInstance.mPromptFrame = Time.frameCount;
    }

    void Update()
    {
        if (mPromptFrame < 0 || Time.frameCount <= mPromptFrame) return;
        mPromptFrame = -1;
        string text = Input.inputString;
        Debug.Log("EtceteraAndroidManager: prompt " + (text.Length > 0 ? "answered: " + text : "cancelled"));
        if (text.Length > 0)
        {
            if (promptFinishedWithTextEvent != null) promptFinishedWithTextEvent(text);
        }
        else if (promptCancelledEvent != null)
        {
            promptCancelledEvent();
        }
    }
}
