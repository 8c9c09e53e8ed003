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
    public void StoreHarnessAsksTheUnpaidStoreAndGoesBackToItsMenu()
    {
        TestGame.Reset();
        var log = Log();
        TestGame.Load("StoreTest", 3);
        EngineHost.ClickLabel("STORE"); EngineHost.Frames(3);
        Assert.NotNull(Object.FindObjectOfType(typeof(StoreGUI)));
        EngineHost.ClickLabel("Purchase Success"); EngineHost.Frames(2);
        Assert.Contains("Purchase failed: SomeItem", log.ToString());
        EngineHost.ClickLabel("Leave Store"); EngineHost.Frames(3);
        Assert.Null(Object.FindObjectOfType(typeof(StoreGUI)));
        Assert.NotNull(Object.FindObjectOfType(typeof(StoreMainMenuGUI)));
    }
}
