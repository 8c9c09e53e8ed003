using UnityEngine;

/// <summary>
/// Posts the end-of-chapter message on Facebook and gives its reward: the post is recorded for the
/// chapter just completed, which opens its bonus level (ProjectConfig.BonusLevelUnlockAfterChapterPost),
/// and a reward popup tells so. Both need a signed-in session, which only a completed Facebook login
/// gives; the wrapper of this build never completes one (stubs/Plugins/FacebookWrapper.cs), so there
/// the post is refused and logged, and nothing is rewarded.
/// </summary>
public static class FacebookWrapperEventListener
{
    public static void PostFacebookMessageAndReward(ParamsObject Params)
    {
        int chapter = Params.LastChapterCompleted;
        if (!FacebookWrapper.IsSessionValid())
        {
            Debug.Log("Facebook post for chapter " + chapter + " not sent: no Facebook session");
            return;
        }
        Profile.Instance.SetFacebookPostSent(chapter);
        int bonusLevel = ProjectConfig.BonusLevelUnlockAfterChapterPost[chapter - 1];
        if (bonusLevel != 0)
        {
            Profile.Instance.UnlockBonusLevel(bonusLevel);
        }
        Profile.Instance.SaveToDisk();
        Params.CurrentFacebookAction = FacebookWrapper.FacebookAction.None;
        ScreenManager.Instance.ShowModalScreen("RewardScreen", false, ScreenBase.ScreenLayout.RewardFacebookPostBaseIndex + (chapter - 1));
    }
}
