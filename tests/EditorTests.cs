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

    [Fact]
    public void ALevelBuiltInTheEditorPlaysBackWithTheSameElementsAtTheSamePlaces()
    {
        // The level is saved under the data folder's Resources: a copy, so that the game's own file stays.
        string persistent = TestGame.Reset();
        string resources = Path.Combine(TestGame.Root, "002_part/Resources"), data = Path.Combine(persistent, "data");
        foreach (string file in Directory.GetFiles(resources, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(data, "Resources", file.Substring(resources.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        EngineHost.SetFolders(data, persistent);
        ParamsObject parameters = DataLoader.GetOrCreateParamObject();
        parameters.CurrentChapter = 2;
        parameters.CurrentLevel = 1;
        bool wasEditor = ProjectConfig.IsLevelEditor;
        ProjectConfig.IsLevelEditor = true;
        string[] built;
        try
        {
            TestGame.Load("InGame", 3);
            Assert.Equal("LevelDesignScreen", ScreenManager.Instance.GetCurrentScreenName());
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

            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Frames(3);
        }
        finally
        {
            ProjectConfig.IsLevelEditor = wasEditor;
        }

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
}
