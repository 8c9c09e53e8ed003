// Stand-in for the AdMob plugin's Android and iOS bindings. No ad network is reached: the banner the game
// asks for on Android is kept (banner) and every call is logged.
using UnityEngine;

public enum AdMobAndroidAd
{
    phone320x50,
    tablet300x250,
    tablet468x60,
    tablet728x90
}

public enum AdMobBannerType
{
    SmartBannerPortrait,
    SmartBannerLandscape,
    iPad_728x90
}

public static class AdMobAndroid
{
    /// <summary>The banner on screen, or null.</summary>
    public static AdMobAndroidAd? banner { get; private set; }

    public static void init(string publisherId)
    {
        Debug.Log("AdMobAndroid.init: " + publisherId);
    }

    public static void setTestDevices(string[] testDevices)
    {
        Debug.Log("AdMobAndroid.setTestDevices: " + string.Join(", ", testDevices));
    }

    /// <summary>A placeholder density of 1 (the 160 dpi baseline).</summary>
    public static float getScreenDensity()
    {
        return 1f;
    }

    public static void createBanner(AdMobAndroidAd type, float x, float y)
    {
        banner = type;
        Debug.Log("AdMobAndroid.createBanner: " + type + " at " + x + ", " + y);
    }

    public static void destroyBanner()
    {
        banner = null;
        Debug.Log("AdMobAndroid.destroyBanner");
    }

    public static void refreshAd()
    {
        Debug.Log("AdMobAndroid.refreshAd: " + (banner.HasValue ? banner.ToString() : "no banner"));
    }
}

public static class AdMobBinding
{
    public static void init(string publisherId)
    {
        Debug.Log("AdMobBinding.init: " + publisherId);
    }

    public static void createBanner(AdMobBannerType type, float x, float y)
    {
        Debug.Log("AdMobBinding.createBanner: " + type + " at " + x + ", " + y);
    }
}
