using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The in-game interface, the store, social and ad jobs, through the scenes and the game's own scripts.
public class UiTests
{
    // What the game logs from now on.
    static StringWriter Log()
    {
        var log = new StringWriter();
        EngineHost.Log = log;
        return log;
    }

    // A finger down and up on the named button, where its camera shows it; then half a second passes.
    static void Tap(string name)
    {
        var button = GameObject.Find(name);
        Assert.True(button != null, name + " is not shown");
        var simple = button.GetComponent<SimpleButton>();
        Vector2 point = (simple != null ? simple.ActiveCamera : button.GetComponent<SpriteButton>().ActiveCamera).WorldToScreenPoint(button.transform.position);
        EngineHost.Touch(TouchPhase.Began, point); EngineHost.Frame();
        EngineHost.Touch(TouchPhase.Ended, point); EngineHost.Frames(30);
    }

    static string Text(string name)
    {
        return GameObject.Find(name).GetComponentInChildren<TextMesh>().text;
    }

    static string Focus { get { return ScreenManager.Instance.GetCurrentScreenName(); } }

    [Fact]
    public void TheStoreSellsNothingUnpaidUpsellsExpertModeKeepsThePackOrderAndShowsAPaidPackUnlocked()
    {
        TestGame.Reset();
        var log = Log();
        TestGame.Load("MenuLoader", 3);
        Tap("CheckboxExpert");
        Assert.Equal("Unlock the full game to play in free fall mode.", Text("InfoText"));
        Tap("InfoButton");
        Assert.Equal("The purchase failed.", Text("InfoText"));
        Tap("InfoCloseButton");
        Assert.Equal(GameMode.Easy, Profile.Instance.GetGameMode());

        Tap("MarketButton");
        Assert.Equal("BuyNowScreen", Focus);
        Tap("Package1");
        Assert.Equal("The purchase failed.", Text("InfoText"));
        Tap("InfoCloseButton");
        Tap("Package2");
        Assert.Equal("Buy level pack 1 first.", Text("InfoText"));
        Tap("InfoCloseButton");
        Assert.False(Profile.HasPurchasedSomething());
        Assert.NotEqual("Unlocked", Text("Package1PriceText"));

        StoreManager.Instance.MarkProductPaid("fenterastore.gobber.levelpack1");
        Assert.Equal("Unlocked", Text("Package1PriceText"));
        Tap("Package2");
        Assert.Equal("The purchase failed.", Text("InfoText"));
        Tap("InfoCloseButton");
    }

    [Fact]
    public void TheAdBannerShowsInTheMarketHidesOnLeavingItAndRefreshesFromTheDebugMenu()
    {
        TestGame.Reset();
        var log = Log();
        TestGame.Load("MenuLoader", 3);
        Tap("MarketButton");
        Assert.Equal(AdMobAndroidAd.phone320x50, AdMobAndroid.banner);
        Tap("MarketBackButton");
        Assert.Null(AdMobAndroid.banner);
        Tap("MarketButton");
        TestGame.Load("InGame");
        EngineHost.ClickLabel("Debug"); EngineHost.Frame();
        EngineHost.ClickLabel("Refresh Ad"); EngineHost.Frame();
        Assert.Contains("AdMobAndroid.refreshAd: phone320x50", log.ToString());
        EngineHost.ClickLabel("Hide Ad"); EngineHost.Frame();
        Assert.Null(AdMobAndroid.banner);
    }

    [Fact]
    public void ScoreFeedbackRisesAndFadesAway()
    {
        TestGame.Reset();
        TestGame.Load("InGame");
        Assert.True(FeedbackManager.Instance.DisplayFeedback(new Vector2(3f, 4f), "+ 250"));
        var text = Object.FindObjectsOfType(typeof(TextMesh)).Cast<TextMesh>().Single(t => t.text == "+ 250");
        EngineHost.Frames(45);
        Assert.True(text.renderer.enabled);
        Assert.InRange(text.transform.position.y, 6f, 8f);
        Assert.InRange(text.renderer.material.color.a, 0.1f, 0.9f);
        EngineHost.Frames(50);
        Assert.False(text.renderer.enabled);
    }

    [Fact]
    public void StoreHarnessBuysNothingRestoresAndGoesBackToItsMenu()
    {
        TestGame.Reset();
        var log = Log();
        TestGame.Load("StoreTest", 3);
        EngineHost.ClickLabel("STORE"); EngineHost.Frames(3);
        Assert.NotNull(Object.FindObjectOfType(typeof(StoreGUI)));
        EngineHost.ClickLabel("Purchase Success"); EngineHost.Frames(2);
        Assert.Contains("Purchase failed: SomeItem", log.ToString());
        EngineHost.ClickLabel("RestorePurchases"); EngineHost.Frames(2);
        Assert.Contains("Restore succeeded.", log.ToString());
        EngineHost.ClickLabel("Leave Store"); EngineHost.Frames(3);
        Assert.Null(Object.FindObjectOfType(typeof(StoreGUI)));
        Assert.NotNull(Object.FindObjectOfType(typeof(StoreMainMenuGUI)));
    }
}
