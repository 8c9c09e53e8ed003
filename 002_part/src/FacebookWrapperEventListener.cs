using UnityEngine;

/// <summary>
/// Posts the end-of-chapter message on Facebook and gives its reward (the chapter's bonus level,
/// ProjectConfig.BonusLevelUnlockAfterChapterPost). Both need a signed-in session, which only a
/// completed Facebook login gives; the wrapper of this build never completes one
/// (stubs/Plugins/FacebookWrapper.cs), so the post is refused and logged, and nothing is rewarded.
/// </summary>
public static class FacebookWrapperEventListener
{
    public static void PostFacebookMessageAndReward(ParamsObject Params)
    {
        if (!FacebookWrapper.IsSessionValid())
        {
            Debug.Log("Facebook post for chapter " + Params.LastChapterCompleted + " not sent: no Facebook session");
        }
    }
}
