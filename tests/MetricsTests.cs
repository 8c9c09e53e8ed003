using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// Metrics, coupons and newsletter against the metrics server stand-in, started in-process.
public class MetricsTests : IDisposable
{
    readonly MetricsServer server;
    readonly StringWriter log = new StringWriter();

    public MetricsTests()
    {
        var persistent = TestGame.Reset();
        server = new MetricsServer(Path.Combine(persistent, "metrics")).Start();
        EngineHost.Log = log;
        MenuScene.MetricsUrl = server.Url;
    }

    // The remote tables overwrite these statics for the process: other tests get them back.
    readonly string price = MainScreen.FullgamePrice;
    readonly int lastChapter = ProjectConfig.FreeVersionLastChapter, lastLevel = ProjectConfig.FreeVersionLastLevel;

    public void Dispose()
    {
        server.Stop();
        EngineHost.Log = Console.Out;
        MainScreen.FullgamePrice = price;
        ProjectConfig.FreeVersionLastChapter = lastChapter;
        ProjectConfig.FreeVersionLastLevel = lastLevel;
    }

    // The metrics manager alone, as the game's first scene makes it, pointed at the server; started, with the
    // keys exchanged and the client config in (the device info is sent after it).
    MetricsManagerScript StartedMetrics()
    {
        var metrics = new GameObject("MetricsManager").AddComponent<MetricsManagerScript>();
        metrics.URL = server.Url;
        FramesUntil(() => server.Received("device").Count == 1);
        return metrics;
    }

    // The values of the Page events the server received, in order.
    List<string> Pages()
    {
        return server.Received("event").Where(e => e["event"] == ((int)Metrics.String.Page).ToString()).Select(e => e["value"]).ToList();
    }

    // Runs frames, letting the server answer, until the condition holds.
    static void FramesUntil(Func<bool> condition, int maxFrames = 3000)
    {
        for (int i = 0; i < maxFrames && !condition(); i++)
            Frames(1);
        Assert.True(condition());
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.Frame();
            Thread.Sleep(1);
        }
    }

    [Fact]
    public void TheMenuHandshakesSendsEventsAndDeviceEncryptedCachesTheConfigAndTakesTheRemoteTables()
    {
        // The server's free version, narrower than the game's own (the shipped config serves the game's own).
        File.WriteAllText(Path.Combine(server.DataFolder, "config.json"), File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "config.json")).Replace("\"FreeVersionLastLevel\": 4", "\"FreeVersionLastLevel\": 2"));
        TestGame.Load("MenuLoader", 3);
        FramesUntil(() => server.Received("device").Count == 1 && server.Received("event").Count == 1);
        var start = server.Received("event")[0];
        var device = server.Received("device")[0];
        Assert.Equal(((int)Metrics.Event.ApplicationStart).ToString(), start["event"]);
        Assert.Equal(PlayerPrefs.GetString("GUID"), start["device"]);
        Assert.NotNull(start["sid"]);
        Assert.Equal(start["sid"], device["sid"]);
        Assert.Equal(Screen.currentResolution.width.ToString(), device["width"]);
        Assert.Contains("\"metrics\":[1,2,3,4,5,6,7]", PlayerPrefs.GetString("ClientConfig"));

        Assert.Equal("1,99$", MainScreen.FullgamePrice);
        Assert.Equal(new[] { 3, 2 }, new[] { ProjectConfig.FreeVersionLastChapter, ProjectConfig.FreeVersionLastLevel });
        TestGame.Tap("MarketButton");
        Assert.Equal("1.99$", TestGame.Text("Package2PriceText"));
        Assert.Equal("25%", TestGame.Text("Package2RebateText"));
        FramesUntil(() => server.Received("event").Any(e => e["event"] == ((int)Metrics.Event.MM_DISPLAY_MARKET).ToString()));

        // Back to the menu (as from a level): the application has started once. On a device whose locale writes
        // decimals with a comma, the market reads the table's prices all the same.
        TestGame.InCulture("fr-FR", () =>
        {
            TestGame.Load("MenuLoader", 3);
            TestGame.Tap("MarketButton");
            FramesUntil(() => server.Received("event").Count(e => e["event"] == ((int)Metrics.Event.MM_DISPLAY_MARKET).ToString()) == 2);
            Assert.Single(server.Received("event"), e => e["event"] == ((int)Metrics.Event.ApplicationStart).ToString());
            TestGame.Tap("MarketBackButton");
            TestGame.Tap("MarketButton");
            Assert.Equal("1,99$", TestGame.Text("Package2PriceText"));
            Assert.Equal("25%", TestGame.Text("Package2RebateText"));
        });
    }

    [Fact]
    public void ACouponRedeemedFromTheOptionsIsAppliedNowAndWithTheClientConfigOfTheNextStart()
    {
        TestGame.Load("MenuLoader", 3);
        FramesUntil(() => log.ToString().Contains("Coupon 'other' applied, val 0"));
        TestGame.Tap("OptionsButton");
        GameObject.Find("OptionsPopup").GetComponent<OptionsPopup>().CouponClicked(); // its button is always hidden
        Frames(30);
        EngineHost.TypeText("welcome");
        Frames(1);
        TestGame.Tap("PromptYesButton");
        FramesUntil(() => log.ToString().Contains("Coupon 'regular' applied, val 1"));
        Frames(30);
        Assert.Equal("OptionsPopup", ScreenManager.Instance.GetCurrentScreenName());

        TestGame.Reset();
        MenuScene.MetricsUrl = server.Url;
        log.GetStringBuilder().Clear();
        TestGame.Load("MenuLoader", 3);
        FramesUntil(() => log.ToString().Contains("Coupon 'regular' applied, val 1"));
    }

    [Fact]
    public void AnAddressTypedAtTheNewsletterPromptIsRegistered()
    {
        TestGame.Load("MenuLoader", 3);
        TestGame.Tap("EmailButton");
        TestGame.Tap("InfoButton", 1);
        EngineHost.TypeText("player@example.com");
        FramesUntil(() => server.Received("newsletter").Count == 1);
        Assert.Equal("player@example.com", server.Received("newsletter")[0]["email"]);
        Assert.Equal("YOUR_NEWSLETTER_APP_ID", server.Received("newsletter")[0]["appid"]);
        Assert.True(Profile.Instance.GetNewsletterSubscription());
        Frames(30);
        Assert.Equal("MainScreen", ScreenManager.Instance.GetCurrentScreenName());
    }

    // A first start with no server and no cached config: the game goes on with an empty config, and its queue
    // reaches the server once it answers.
    [Fact]
    public void AFirstStartWithNoServerStillSendsTheQueueOnceTheServerAnswers()
    {
        server.Stop();
        TestGame.Load("MenuLoader", 3);
        FramesUntil(() => log.ToString().Contains("Got client config from cache"));
        server.Start(server.Port);
        MetricsManagerScript.RegisterNewsletter("player@example.com");
        FramesUntil(() => server.Received("newsletter").Count == 1);
    }

    // An event's time is written in the invariant culture's format whatever the device's culture.
    [Fact]
    public void AnEventsTimestampIsInTheInvariantFormat()
    {
        StartedMetrics();
        TestGame.InCulture("de-DE", () => MetricsManagerScript.Trigger(Metrics.String.Page, "a"));
        FramesUntil(() => Pages().Count == 1);
        var sent = DateTime.Parse(server.Received("event")[0]["timestamp"], CultureInfo.InvariantCulture);
        Assert.True((DateTime.Now - sent).TotalMinutes < 1);
    }

    [Fact]
    public void TheQueueSendsOneQueryPerIntervalAndTakesNoMoreThanItsSize()
    {
        var metrics = StartedMetrics();
        metrics.maxQueueSize = 2;
        foreach (var page in new[] { "a", "b", "c" })
            MetricsManagerScript.Trigger(Metrics.String.Page, page);
        FramesUntil(() => Pages().Count == 1);
        int first = Time.frameCount;
        FramesUntil(() => Pages().Count == 2);
        Assert.True(Time.frameCount - first >= metrics.netQueryLimiterInFrames);
        Frames(3 * metrics.netQueryLimiterInFrames);
        Assert.Equal(new[] { "a", "b" }, Pages());
    }

    [Fact]
    public void AFailedQueryIsSentAgainFirstAfterTheErrorInterval()
    {
        var metrics = StartedMetrics();
        server.Stop();
        MetricsManagerScript.Trigger(Metrics.String.Page, "a");
        MetricsManagerScript.Trigger(Metrics.String.Page, "b");
        Frames(200);
        server.Start(server.Port);
        Frames(metrics.netQueryErrorLimiterInFrames - 600);
        Assert.Empty(Pages());
        FramesUntil(() => Pages().Count == 2);
        Assert.Equal(new[] { "a", "b" }, Pages());
    }
}
