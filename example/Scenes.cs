// The scenes the game loads by name. Unity's scene files are not in the repository: each builder makes
// only the objects, names and components that the scripts look up or need.
using UnityEngine;

public static class Scenes
{
    // Registers every scene with the engine stand-in's scene loading.
    public static void Register()
    {
        // The backdrops LevelLoader loads additively: "Chapter_<c>-1..3" for chapters 2 to 7, "Chapter_8-1" for the bonus chapter 1.
        for (int chapter = 2; chapter <= 7; chapter++)
            for (int part = 1; part <= 3; part++) Backdrop("Chapter_" + chapter + "-" + part);
        Backdrop("Chapter_8-1");
        EngineHost.RegisterScene("MenuLoader", MenuScene.Build);
        EngineHost.RegisterScene("InGame", () => { GameWorld.Build(); GameUi.Build(); if (ProjectConfig.IsLevelEditor) EditorScene.Build(); });
        // The store test harness (developer scenes): the loader opens its menu, whose STORE button opens the
        // store screen; the watcher of owned products comes with the loader and stays.
        EngineHost.RegisterScene("StoreTest", () => { new GameObject("StoreMainMenuLoader").AddComponent<StoreMainMenuLoader>(); new GameObject("ExampleGlobalFeatureWatcher").AddComponent<ExampleGlobalFeatureWatcher>(); });
        EngineHost.RegisterScene("StoreTestMainMenu", () => new GameObject("StoreMainMenuGUI").AddComponent<StoreMainMenuGUI>());
        EngineHost.RegisterScene("StoreTestGUI", () => new GameObject("StoreGUI").AddComponent<StoreGUI>());
    }

    // A backdrop scene: one empty root under the name LevelLoader finds it by.
    static void Backdrop(string name)
    {
        EngineHost.RegisterScene(name, () => new GameObject(name));
    }
}
