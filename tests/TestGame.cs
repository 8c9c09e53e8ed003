using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Starts the game as the example does, on a clean engine, a clean profile folder and fresh singletons.
public static class TestGame
{
    public static readonly string Root = FindRoot();

    // Before any test: the game's texts in English, and the scripts under the invariant culture, as the example
    // runs them, whatever this machine's locale (a test may still set LANG itself).
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void PinLocale()
    {
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    static string FindRoot()
    {
        var dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Game.sln"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    // A new persistent folder, an empty engine, no game singleton or static event handler left from another test.
    public static string Reset()
    {
        EngineHost.Reset();
        foreach (var type in typeof(GameController).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if ((field.FieldType == type || typeof(Delegate).IsAssignableFrom(field.FieldType)) && !field.IsLiteral && !field.IsInitOnly)
                    field.SetValue(null, null);
        var persistent = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(persistent);
        EngineHost.SetFolders(Path.Combine(Root, "Assets"), persistent);
        EngineHost.SetScreen(960, 640);
        Scenes.Register();
        // No metrics server answers unless the test starts its own (one on the default port may be running).
        MenuScene.MetricsUrl = "http://127.0.0.1:9/";
        return persistent;
    }

    // Loads a scene by name and runs its first frames.
    public static void Load(string scene, int frames = 2)
    {
        Application.LoadLevel(scene);
        EngineHost.Frames(frames);
    }

    // Frames until the condition holds (at most 20 s of game).
    public static void Until(Func<bool> condition, int frames = 1200)
    {
        for (int i = 0; i < frames && !condition(); i++) EngineHost.Frame();
        Xunit.Assert.True(condition());
    }

    // A level as the menu starts it (the services kept across scenes come with the first menu), up to the end
    // of its intro, when the player takes control, unless WaitIntro is false.
    public static PlayerController Play(int chapter, int level, bool WaitIntro = true)
    {
        Reset();
        Load("MenuLoader");
        var parameters = DataLoader.GetOrCreateParamObject();
        parameters.CurrentChapter = chapter;
        parameters.CurrentLevel = level;
        Load("InGame");
        Until(() => GameController.Instance.Player != null && GameController.Instance.Player.myCurrentBehavior != BehaviorList.None);
        var player = GameController.Instance.Player;
        if (WaitIntro)
        {
            Until(() => player.IsPlayerControlActivated);
            EngineHost.Frame();
        }
        return player;
    }

    // A finger down and up on the named button, through the camera that draws it; then half a second passes (or frames).
    public static void Tap(string name, int frames = 30)
    {
        var button = GameObject.Find(name);
        Xunit.Assert.True(button != null, name + " is not shown");
        var simple = button.GetComponent<SimpleButton>();
        Vector2 point = (simple != null ? simple.ActiveCamera : button.GetComponent<SpriteButton>().ActiveCamera).WorldToScreenPoint(button.transform.position);
        Xunit.Assert.True(point.x >= 0 && point.y >= 0 && point.x <= Screen.width && point.y <= Screen.height, name + " is off the screen");
        EngineHost.Touch(TouchPhase.Began, point);
        EngineHost.Frame();
        EngineHost.Touch(TouchPhase.Ended, point);
        EngineHost.Frames(frames);
    }

    // What the game logs while act runs.
    public static string Logged(Action act)
    {
        var log = new StringWriter();
        EngineHost.Log = log;
        try { act(); } finally { EngineHost.Log = Console.Out; }
        return log.ToString();
    }

    // Runs act under the named culture (a device's), then puts the one before back.
    public static void InCulture(string name, Action act)
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(name);
        try { act(); } finally { CultureInfo.CurrentCulture = culture; }
    }

    // The text the named object, or its first child with a text, shows.
    public static string Text(string name)
    {
        return GameObject.Find(name).GetComponentInChildren<TextMesh>().text;
    }
}

// The compiler's marker for a module initializer, which .NET Framework 4.8 doesn't define.
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
