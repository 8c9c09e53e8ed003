// The host: sets the folders and the screen, registers the scenes, starts the game and runs its frames.
// Usage: Example [--save FOLDER] [--metrics URL] [--editor [--simulation]] [--scene NAME]
//   --save     the persistent data folder (profile, preferences); default ~/.game-example
//   --metrics  where the metrics queries go (the metrics stand-in); default MenuScene.MetricsUrl
//   --editor   the setting ProjectConfig.IsLevelEditor: a level opened from the menu opens in the level editor
//   --simulation  the setting ProjectConfig.IsLevelEditorSimulation: with --editor, the level opened in the editor plays
//   --scene    the first scene (example/Scenes.cs); default MenuLoader, StoreTest for the store test harness
// Then one command a line on standard input; after each (but wait), the game runs half a second and the screen
// that has focus is printed with the texts it shows and the names of its buttons without text on the
// screen (the editor's bar); the game's own log is printed as it comes, and in a level (or the editor's
// simulation) each change of the player's state and of the button a tutorial hand points at. Frames run at 60 a
// second of real time.
//   tap NAME | tap X Y         touch an object on the screen by its name, or a screen point (pixels, 0,0 bottom left)
//   swipe X1 Y1 X2 Y2          drag a finger from one screen point to another
//   pinch D1 D2                two fingers about the screen's centre, their spread going from D1 to D2 pixels;
//                              then the menu camera's size is printed
//   click LABEL                click an IMGUI button by its text (the store test harness's)
//   key KEY                    press a key (Escape is the back key; LeftArrow, RightArrow turn a panel)
//   type TEXT                  type text: it is typed during this and the next command, so that a text prompt
//                              already open, or opened by the next command, reads it
//   wait N                     run N frames (60 a second), then print the screen
//   quit                       quit the game (the profile is saved) and end; so does the game sent to the
//                              background (the exit popup's Yes)
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
    static string typing, watched, pointed;

    public static void Main(string[] args)
    {
        string scene = "MenuLoader", save = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-example");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--editor") ProjectConfig.IsLevelEditor = true;
            else if (args[i] == "--simulation") ProjectConfig.IsLevelEditorSimulation = true;
            else if (i + 1 == args.Length) break;
            else if (args[i] == "--save") save = args[++i];
            else if (args[i] == "--metrics") MenuScene.MetricsUrl = args[++i];
            else if (args[i] == "--scene") scene = args[++i];
        }
        // The scripts parse their data (level files, the server's prices) in the culture it is written in; the
        // texts' language still follows the locale (LANG).
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (root != null && !Directory.Exists(Path.Combine(root, "Assets"))) root = Path.GetDirectoryName(root);
        Directory.CreateDirectory(save);
        EngineHost.SetFolders(Path.Combine(root ?? ".", "Assets"), save);
        EngineHost.SetScreen(960, 640);
        Scenes.Register();
        Application.LoadLevel(scene);
        Frames(30);
        Report();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            string typed = typing;
            try
            {
                Run(words, line.Trim());
            }
            catch (Exception e)
            {
                Console.WriteLine("? " + e.Message);
            }
            if (words[0] != "wait") Frames(30);
            if (typed != null) typing = null;
            if (EngineHost.InBackground) break;
            Report();
        }
        if (EngineHost.InBackground)
        {
            EngineHost.Pause(true);
            Console.WriteLine("> background: the game went to the background");
        }
        EngineHost.Quit();
        Console.WriteLine("> quit: the profile is saved in " + save);
    }

    static void Run(string[] words, string line)
    {
        switch (words[0])
        {
            case "tap":
                Vector2 point = words.Length == 3 ? Point(words, 1) : Position(words[1]);
                Drag(point, point, 0);
                break;
            case "swipe":
                Drag(Point(words, 1), Point(words, 3), 10);
                break;
            case "pinch":
                Pinch(float.Parse(words[1]), float.Parse(words[2]), 10);
                Console.WriteLine("> menu camera size: {0:0.#}", GameObject.Find("Menu Camera").GetComponent<Camera>().orthographicSize);
                break;
            case "click":
                EngineHost.ClickLabel(line.Substring(5).Trim());
                break;
            case "key":
                EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                Frames(1);
                break;
            case "type":
                typing = line.Substring(4).Trim();
                break;
            case "wait":
                Frames(int.Parse(words[1]));
                break;
            default:
                throw new ArgumentException("commands: tap NAME | tap X Y | swipe X1 Y1 X2 Y2 | pinch D1 D2 | click LABEL | key KEY | type TEXT | wait N | quit");
        }
    }

    // A finger down at from, moved to to in steps frames, and lifted.
    static void Drag(Vector2 from, Vector2 to, int steps)
    {
        EngineHost.Touch(TouchPhase.Began, from);
        Frames(1);
        for (int i = 1; i <= steps; i++)
        {
            EngineHost.Touch(TouchPhase.Moved, Vector2.Lerp(from, to, (float)i / steps));
            Frames(1);
        }
        EngineHost.Touch(TouchPhase.Ended, to);
        Frames(1);
    }

    // Two fingers down on either side of the screen's centre, their spread (pixels) going from one to the other in
    // steps frames, and lifted.
    static void Pinch(float from, float to, int steps)
    {
        Vector2 centre = new Vector2(Screen.width / 2, Screen.height / 2);
        for (int i = 0; i <= steps + 1; i++)
        {
            TouchPhase phase = i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : TouchPhase.Moved;
            Vector2 half = new Vector2(Mathf.Lerp(from, to, (float)Math.Min(i, steps) / steps) / 2, 0);
            EngineHost.Touch(phase, centre - half);
            EngineHost.Touch(phase, centre + half);
            Frames(1);
        }
    }

    // Frames at 60 a second of real time, so that web answers (the metrics server's) come in the same frames
    // whether the commands are typed or piped.
    static void Frames(int count)
    {
        Stopwatch clock = Stopwatch.StartNew();
        for (int i = 0; i < count && !EngineHost.InBackground; i++)
        {
            if (typing != null) EngineHost.TypeText(typing);
            EngineHost.Frame();
            Watch();
            int ahead = (i + 1) * 1000 / 60 - (int)clock.ElapsedMilliseconds;
            if (ahead > 0) Thread.Sleep(ahead);
        }
    }

    static Vector2 Point(string[] words, int at)
    {
        return new Vector2(float.Parse(words[at]), float.Parse(words[at + 1]));
    }

    // Where a button is on the screen. Of the active objects of that name (the editor's lists share names, and park the hidden
    // ones below the screen), the first on it.
    static Vector2 Position(string name)
    {
        foreach (Transform button in UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.name == name))
        {
            Vector2 point = ScreenPoint(button);
            if (OnScreen(point)) return point;
        }
        throw new ArgumentException("no active object named " + name + " on the screen");
    }

    // Where an object is on the screen, through the camera that draws it: its button's, a camera above it, or the main one.
    static Vector2 ScreenPoint(Transform button)
    {
        SpriteButton sprite = button.GetComponent<SpriteButton>();
        SimpleButton simple = button.GetComponent<SimpleButton>();
        Camera camera = sprite != null ? sprite.ActiveCamera : simple != null ? simple.ActiveCamera : null;
        for (Transform above = button; camera == null && above != null; above = above.parent) camera = above.GetComponent<Camera>();
        return (camera ?? Camera.main).WorldToScreenPoint(button.position);
    }

    static bool OnScreen(Vector2 point)
    {
        return point.x >= 0 && point.y >= 0 && point.x <= Screen.width && point.y <= Screen.height;
    }

    // In a level, each change of what the player does, has eaten or taken, with where it is, and of the button a
    // tutorial hand points at.
    static void Watch()
    {
        PlayerController player = GameController.Instance.Player;
        if (player == null || ScreenManager.Instance.GetCurrentScreenName() != (ProjectConfig.IsLevelEditorSimulation ? "LevelDesignScreen" : "InGameScreen")) return;
        string state = string.Format("{0}, tongue {1}, bugs {2}, stars {3}{4}", player.myCurrentBehavior,
            player.GetController<TongueController>(PlayerControllerList.Tongue).myCurrentTongueState, player.BugCount + player.BigBugCount,
            ScoreManager.Instance.GetStarCatched(), player.IsLevelOutroStarted ? ", level end" : "");
        if (state != watched) Console.WriteLine("  player at {0:0.0} {1:0.0}: {2}", player.GetPlayerPosition().x, player.GetPlayerPosition().y, watched = state);
        string shown = string.Join(", ", GameObject.Find("PlatformsContainer").GetComponentsInChildren<TutoButtonElement>()
            .Where(t => t.mySprite.gameObject.active).Select(t => t.myButtonType == ButtonType.ReleaseBug ? "ReleaseBugButton" : "PendulumHelper").ToArray());
        if (shown != (pointed ?? "")) Console.WriteLine("  tutorial hand " + ((pointed = shown).Length > 0 ? "points at " + shown : "gone"));
    }

    // The screen that has focus, and the texts it shows.
    static void Report()
    {
        ScreenManager screens = ScreenManager.Instance;
        if (screens == null)
        {
            Console.WriteLine("> scene: " + Application.loadedLevelName);
            return;
        }
        GameObject screen = screens.GetCurrentScreen();
        string texts = screen == null ? "" : string.Join(" | ", screen.GetComponentsInChildren<TextMesh>()
            .Select(text => text.text.Replace("\n", " ")).Where(text => text.Length > 0).Distinct()
            .Concat(screen.GetComponentsInChildren<SimpleButton>().Where(b => string.IsNullOrEmpty(b.Text) && !b.IsLocalized && OnScreen(ScreenPoint(b.transform))).Select(b => b.name)).ToArray());
        Console.WriteLine("> screen: " + screens.GetCurrentScreenName() + (texts.Length > 0 ? ": " + texts : ""));
    }
}
