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

    public MetricsTests()
    {
        var persistent = TestGame.Reset();
        server = new MetricsServer(Path.Combine(persistent, "metrics")).Start();
    }

    public void Dispose()
    {
        server.Stop();
    }

    // The metrics manager as the game's first scene holds it, pointed at the server.
    MetricsManagerScript StartMetrics()
    {
        var metrics = new GameObject("MetricsManager").AddComponent<MetricsManagerScript>();
        metrics.URL = server.Url;
        return metrics;
    }

    // Runs frames, letting the server answer, until the condition holds.
    static void FramesUntil(Func<bool> condition, int maxFrames = 3000)
    {
        for (int i = 0; i < maxFrames && !condition(); i++)
        {
            EngineHost.Frame();
            Thread.Sleep(1);
        }
        Assert.True(condition());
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
}
