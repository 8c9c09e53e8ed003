/// <summary>
/// Posts the end-of-chapter message on Facebook and gives its reward (the chapter's bonus level,
/// ProjectConfig.BonusLevelUnlockAfterChapterPost). Declared from its caller; no behaviour yet.
/// </summary>
public static class FacebookWrapperEventListener
{
    public static void PostFacebookMessageAndReward(ParamsObject Params)
    {
    }
}
