using System;
using System.Collections.Generic;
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
    }

    public void Dispose()
    {
        server.Stop();
        EngineHost.Log = Console.Out;
    }

    // The metrics manager as the game's first scene holds it, pointed at the server.
    MetricsManagerScript StartMetrics()
    {
        var metrics = new GameObject("MetricsManager").AddComponent<MetricsManagerScript>();
        metrics.URL = server.Url;
        return metrics;
    }

    // Started, with the keys exchanged and the client config in (the device info is sent after it).
    MetricsManagerScript StartedMetrics()
    {
        var metrics = StartMetrics();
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
    public void AppStartHandshakesThenSendsEventsAndDeviceEncryptedAndCachesTheConfig()
    {
        StartMetrics();
        new GameObject("ApplicationFlow").AddComponent<ApplicationFlow>();
        FramesUntil(() => server.Received("device").Count == 1 && server.Received("event").Count == 1);
        var start = server.Received("event")[0];
        var device = server.Received("device")[0];
        Assert.Equal(((int)Metrics.Event.ApplicationStart).ToString(), start["event"]);
        Assert.Equal(PlayerPrefs.GetString("GUID"), start["device"]);
        Assert.NotNull(start["sid"]);
        Assert.Equal(start["sid"], device["sid"]);
        Assert.Equal(Screen.currentResolution.width.ToString(), device["width"]);
        Assert.Contains("\"metrics\":[1,2,3,4,5,6,7]", PlayerPrefs.GetString("ClientConfig"));
    }

    [Fact]
    public void TheClientConfigsCouponsAreApplied()
    {
        StartMetrics();
        new GameObject("ApplicationFlow").AddComponent<ApplicationFlow>();
        FramesUntil(() => log.ToString().Contains("Coupon 'other' applied, val 0"));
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

    [Fact]
    public void TextOutsideAsciiSurvivesTheEncryptedChannel()
    {
        StartedMetrics();
        MetricsManagerScript.Trigger(Metrics.String.Page, "Écran – menu");
        FramesUntil(() => Pages().Count == 1);
        Assert.Equal("Écran – menu", Pages()[0]);
    }
}
