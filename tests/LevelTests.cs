/*
 * Loads level 1 of chapter 2 into the InGame scene and checks the built platforms against that
 * level's text file. LoadLevel resets the game, writes the chapter and level into the shared
 * parameter object and only then loads the scene, so the loader reads them. Elements parses the
 * same file on its own to give the expected prefab names and coordinates. The test compares these
 * child by child with the platform container, then checks the player's components, tags and the
 * level's score totals.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Job "load a level from its data": LevelLoader -> DataLoader -> ElementObjectSerializer build the elements of a level file.
public class LevelTests
{
    static string LoadLevel(int chapter, int level)
    {
        string persistent = TestGame.Reset();
        // The chapter and level are set after the reset and before the scene load, so the load
        // picks up these values rather than earlier ones.
        ParamsObject parameters = DataLoader.GetOrCreateParamObject();
        parameters.CurrentChapter = chapter;
        parameters.CurrentLevel = level;
        TestGame.Load("InGame", 3);
        return persistent;
    }

    // The prefab path and position of each element of a level file, in file order.
    static string[][] Elements(string text)
    {
        string[] lines = text.Split('\n');
        // Each element block starts with a line that is exactly "<ElementObject>". The next line
        // holds the prefab path and the third and fourth after it hold x and y, skipping the
        // second. For a marker at index 10, the path is at 11, x at 13 and y at 14.
        return Enumerable.Range(0, lines.Length).Where(i => lines[i] == "<ElementObject>")
            .Select(i => new[] { lines[i + 1], lines[i + 3], lines[i + 4] }).ToArray();
    }

    [Fact]
    public void LoadsTheElementsOfALevelFileWithTheirComponentsAtTheirPlaces()
    {
        LoadLevel(2, 1);

        string[][] elements = Elements(File.ReadAllText(Path.Combine(TestGame.Root, "Assets/Resources/LevelsData/Chap2/Level1.txt")));
        Transform container = GameObject.Find("PlatformsContainer").transform;
        Assert.True(LevelLoader.mLoadingPlatformCompleted);
        // Equal counts plus the index-by-index match below mean the container holds the file's
        // elements in file order, with nothing extra.
        Assert.Equal(elements.Length, container.childCount);
        for (int i = 0; i < elements.Length; i++)
        {
            Transform element = container.GetChild(i);
            // Only the last segment of the prefab path is compared, so a path ending in "/Cube01"
            // must give a child named "Cube01".
            Assert.Equal(Path.GetFileName(elements[i][0]), element.name);
            // Parsed in the invariant culture so "1.5" reads the same on any machine. Positions
            // are compared to 3 decimal places.
            Assert.Equal(float.Parse(elements[i][1], CultureInfo.InvariantCulture), element.position.x, 3);
            Assert.Equal(float.Parse(elements[i][2], CultureInfo.InvariantCulture), element.position.y, 3);
        }

        // The player's components are looked up on the object named "Spawner".
        GameObject player = GameObject.Find("Spawner");
        Assert.NotNull(player.GetComponent<PlayerController>());
        Assert.NotNull(player.GetComponent<BHVPendulum>());
        Assert.NotNull(player.GetComponent<TongueController>());
        Assert.NotNull(player.rigidbody);
        HookPointElement hook = GameObject.Find("SphereHook").GetComponent<HookPointElement>();
        Assert.Equal("HookPoint", hook.tag);
        Assert.NotNull(hook.myMovingElement);
        Assert.Equal("Groundable", GameObject.Find("Cube01").tag);
        Assert.Equal(1, ScoreManager.Instance.GetCurrentLevelTotalBug());
        Assert.Equal(1, ScoreManager.Instance.GetCurrentLevelTotalStar());
    }
}
