using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Job "build a level in the editor": with ProjectConfig.IsLevelEditor on, the level designer's bar places and changes
// elements, a finger moves them, the back key saves the level where the game reads it, and the game plays it back.
public class EditorTests
{
    static readonly Vector2 Center = new Vector2(480, 320);

    // Touches the button of that name that is on the screen, as a finger would.
    static void Tap(string name)
    {
        SimpleButton button = Object.FindObjectsOfType(typeof(SimpleButton)).Cast<SimpleButton>()
            .First(b => b.name == name && b.ActiveCamera.WorldToScreenPoint(b.transform.position).y >= 0);
        Drag(button.ActiveCamera.WorldToScreenPoint(button.transform.position), button.ActiveCamera.WorldToScreenPoint(button.transform.position));
    }

    static void Drag(Vector2 from, Vector2 to)
    {
        EngineHost.Touch(TouchPhase.Began, from);
        EngineHost.Frame();
        EngineHost.Touch(TouchPhase.Moved, to);
        EngineHost.Frame();
        EngineHost.Touch(TouchPhase.Ended, to);
        EngineHost.Frame();
    }

    static string[] Elements()
    {
        return GameObject.Find("PlatformsContainer").transform.Cast<Transform>()
            .Select(t => t.name + " " + t.position.x.ToString("F3") + " " + t.position.y.ToString("F3")).ToArray();
    }

    // The level's tutorial button prompt: its button and its area.
    static string Prompt()
    {
        TutoButtonElement prompt = GameObject.Find("PlatformsContainer").GetComponentInChildren<TutoButtonElement>();
        return prompt.myButtonType + " " + prompt.myCollider.size;
    }

    // A new player whose game data is a copy of the project's, so that a level the editor saves leaves the game's own
    // file alone, with the services of the menu; the level's file in that copy.
    internal static string CopyData(int chapter, int level)
    {
        string persistent = TestGame.Reset();
        string resources = Path.Combine(TestGame.Root, "Assets/Resources"), data = Path.Combine(persistent, "data");
        foreach (string file in Directory.GetFiles(resources, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(data, "Resources", file.Substring(resources.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        EngineHost.SetFolders(data, persistent);
        TestGame.Load("MenuLoader");
        ParamsObject parameters = DataLoader.GetOrCreateParamObject();
        parameters.CurrentChapter = chapter;
        parameters.CurrentLevel = level;
        return Path.Combine(data, "Resources/LevelsData/Chap" + chapter + "/Level" + level + ".txt");
    }

    // The level opened in the editor (and its simulation, if asked), act, then both settings off again.
    static void Editing(bool simulation, System.Action act)
    {
        ProjectConfig.IsLevelEditor = true;
        ProjectConfig.IsLevelEditorSimulation = simulation;
        try
        {
            TestGame.Load("InGame", 3);
            Assert.Equal("LevelDesignScreen", ScreenManager.Instance.GetCurrentScreenName());
            act();
        }
        finally
        {
            ProjectConfig.IsLevelEditor = ProjectConfig.IsLevelEditorSimulation = false;
        }
    }

    static void PressBack()
    {
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frames(3);
    }

    [Fact]
    public void ALevelBuiltInTheEditorPlaysBackWithTheSameElementsAtTheSamePlaces()
    {
        CopyData(2, 1);
        string[] built = null;
        Editing(false, () =>
        {
            int loaded = Elements().Length;

            // A cube, dragged from the middle of the view, then made red, anchorable and grassy.
            Tap("Platforms");
            Tap("Cube01");
            Drag(Center, new Vector2(600, 400));
            Tap("Colors/Red");
            Tap("PlatformOptions/Anchor");
            Tap("PlatformDecorations/Grass");
            // A bug, whose path moves with it, made blue.
            Tap("Back");
            Tap("Misc");
            Tap("Bug");
            Drag(Center, new Vector2(360, 200));
            Tap("Colors/Blue");
            built = Elements();
            Assert.Equal(loaded + 2, built.Length);
            PressBack();
        });

        TestGame.Load("InGame", 3);
        Assert.Equal(built, Elements());
        Transform container = GameObject.Find("PlatformsContainer").transform;
        CubeElement cube = container.GetChild(built.Length - 2).GetComponent<CubeElement>();
        Assert.Equal(CameleonColor.PorousType, cube.myColor);
        Assert.Equal(PlatformSurfaceType.PorousSurface, cube.mySurfaceType);
        Assert.True(cube.myElementIsAnchorable);
        Assert.Equal(PlatformDecoration.Grass, cube.myDecoration);
        Assert.Equal(CameleonColor.ReboundType, container.GetChild(built.Length - 1).GetComponent<BugElement>().myColor);
    }

    // On a device whose culture writes decimals with a comma, a level saved unchanged keeps its numbers as the shipped
    // files write them, and plays back with its elements at their places.
    [Fact]
    public void ALevelSavedAndPlayedUnderACommaCultureKeepsItsNumbers()
    {
        string file = CopyData(2, 1);
        TestGame.InCulture("fr-FR", () =>
        {
            string[] saved = null;
            Editing(false, () => { saved = Elements(); PressBack(); });
            Assert.Equal(17, saved.Length);
            Assert.DoesNotContain(",", File.ReadAllText(file));
            TestGame.Load("InGame", 3);
            Assert.Equal(saved, Elements());
        });
    }

    // Job "star groups kept": a level saved with no change keeps the stars of its group, and play counts them; one
    // with a tutorial button prompt keeps it and the elements after it.
    [Fact]
    public void ALevelSavedUnchangedKeepsItsStarGroupAndItsStarsOrItsPrompt()
    {
        string file = CopyData(2, 9);
        Editing(false, PressBack);
        Assert.Contains("<StarGroupeElement>\n3\n1\n2\n3\n</StarGroupeElement>", File.ReadAllText(file).Replace("\r", ""));
        TestGame.Load("InGame", 3);
        Assert.Equal(10, ScoreManager.Instance.GetCurrentLevelTotalStar());

        CopyData(2, 8);
        string[] saved = null;
        string prompt = null;
        Editing(false, () => { saved = Elements(); prompt = Prompt(); PressBack(); });
        TestGame.Load("InGame", 3);
        Assert.StartsWith("ReleaseBug", prompt);
        Assert.Equal(prompt, Prompt());
        Assert.Equal(saved, Elements());
    }

    // Job "placed stars get an id": each takes the one above the highest in the level (2-9's stars are 1 to 3 and -1).
    [Fact]
    public void StarsPlacedInTheEditorAreSavedWithTheNextFreeIds()
    {
        string file = CopyData(2, 9);
        Editing(false, () =>
        {
            Tap("Misc");
            Tap("StarButton");
            Tap("StarButton");
            PressBack();
        });
        string[] lines = File.ReadAllLines(file);
        Assert.Equal(new[] { "1", "2", "3", "-1", "4", "5" }, lines.Where((line, i) => i > 0 && lines[i - 1] == "<StarElement>"));
    }

    // Job "simulate in the editor": with the simulation on, the level opened in the editor plays under its screen: the
    // intro hands control over, a swipe up right latches the tongue on the hook, the swing takes the star on the way
    // and the camera follows it; the back key leaves the played level unsaved.
    [Fact]
    public void TheEditorsSimulationPlaysTheLevelAndLeavesItUnsaved()
    {
        string file = CopyData(2, 1), shipped = File.ReadAllText(file);
        // The tutorial's tip, as the level list picks it: the loading screen that closes it is not shown.
        TipsManager.Instance.SetTips(false, true, 2, 1);
        Editing(true, () =>
        {
            TestGame.Until(() => GameController.Instance.Player != null && GameController.Instance.Player.IsPlayerControlActivated);
            PlayerController player = GameController.Instance.Player;
            EngineHost.Frames(30);
            Drag(Center, new Vector2(612, 471));
            TestGame.Until(() => player.myCurrentBehavior == BehaviorList.ToPendulum);
            TestGame.Until(() => ScoreManager.Instance.GetStarCatched() == 1);
            Assert.Equal("LevelDesignScreen", ScreenManager.Instance.GetCurrentScreenName());
            Vector3 shown = GameController.Instance.Camera.WorldToScreenPoint(player.GetPlayerPosition());
            Assert.InRange(shown.x, 0, 960);
            Assert.InRange(shown.y, 0, 640);
            PressBack();
        });
        Assert.Equal(shipped, File.ReadAllText(file));
    }
}
