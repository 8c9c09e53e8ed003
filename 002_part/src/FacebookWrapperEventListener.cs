/// <summary>
/// Gives the reward of the end-of-chapter Facebook post: the post is recorded for the chapter just
/// completed, which opens its bonus level (ProjectConfig.BonusLevelUnlockAfterChapterPost), and a
/// reward popup tells so.
/// </summary>
public static class FacebookWrapperEventListener
{
    public static void PostFacebookMessageAndReward(ParamsObject Params)
    {
        int chapter = Params.LastChapterCompleted;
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
