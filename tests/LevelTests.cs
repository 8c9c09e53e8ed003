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
        return Enumerable.Range(0, lines.Length).Where(i => lines[i] == "<ElementObject>")
            .Select(i => new[] { lines[i + 1], lines[i + 3], lines[i + 4] }).ToArray();
    }

    [Fact]
    public void LoadsTheElementsOfALevelFileWithTheirComponentsAtTheirPlaces()
    {
        LoadLevel(2, 1);

        string[][] elements = Elements(File.ReadAllText(Path.Combine(TestGame.Root, "002_part/Resources/LevelsData/Chap2/Level1.txt")));
        Transform container = GameObject.Find("PlatformsContainer").transform;
        Assert.True(LevelLoader.mLoadingPlatformCompleted);
        Assert.Equal(elements.Length, container.childCount);
        for (int i = 0; i < elements.Length; i++)
        {
            Transform element = container.GetChild(i);
            Assert.Equal(Path.GetFileName(elements[i][0]), element.name);
            Assert.Equal(float.Parse(elements[i][1], CultureInfo.InvariantCulture), element.position.x, 3);
            Assert.Equal(float.Parse(elements[i][2], CultureInfo.InvariantCulture), element.position.y, 3);
        }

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

    // The editor's save (ElementObjectSerializer.WriteObjectData) and the loader must agree line for line: a level written
    // from a loaded one reads back as the same elements, also those after a tutorial button prompt.
    [Fact]
    public void ALevelWrittenByTheSerializerReadsBackThroughTheLoader()
    {
        string persistent = LoadLevel(2, 8);
        string[][] elements = Elements(File.ReadAllText(Path.Combine(TestGame.Root, "002_part/Resources/LevelsData/Chap2/Level8.txt")));
        Transform container = GameObject.Find("PlatformsContainer").transform;
        Assert.Contains(elements.Take(elements.Length - 1), e => e[0].EndsWith("TutoButton"));
        StringWriter writer = new StringWriter();
        writer.WriteLine("Version:17");
        writer.WriteLine(container.childCount);
        writer.WriteLine(60);
        for (int i = 0; i < container.childCount; i++)
        {
            container.GetChild(i).gameObject.AddComponent<PrefabID>().Prefab_ID = elements[i][0];
            ElementObjectSerializer.WriteObjectData(writer, container.GetChild(i));
        }
        string[] written = container.Cast<Transform>().Select(t => t.name + (Vector2)t.position).ToArray();
        TutoButtonElement button = container.GetComponentInChildren<TutoButtonElement>();
        Vector3 buttonSize = button.myCollider.size;
        ButtonType buttonType = button.myButtonType;
        foreach (Transform child in container) Object.Destroy(child.gameObject);
        EngineHost.Frame();

        // The written level, as chapter 9, in a data folder of its own beside a copy of the prefabs.
        string data = Path.Combine(persistent, "data");
        string resources = Path.Combine(TestGame.Root, "002_part/Resources");
        foreach (string file in Directory.GetFiles(resources, "*.prefab", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(data, "Resources", file.Substring(resources.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Directory.CreateDirectory(Path.Combine(data, "Resources/LevelsData/Chap9"));
        File.WriteAllText(Path.Combine(data, "Resources/LevelsData/Chap9/Level1.txt"), writer.ToString());
        EngineHost.SetFolders(data, persistent);
        DataLoader.Instance.LoadLevel("9-1", false);

        Assert.Equal(written, container.Cast<Transform>().Select(t => t.name + (Vector2)t.position).ToArray());
        button = container.GetComponentInChildren<TutoButtonElement>();
        Assert.Equal(buttonType, button.myButtonType);
        Assert.Equal(buttonSize, button.myCollider.size);
    }
}
