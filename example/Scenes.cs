// The scenes the game loads by name. Unity's scene files are not in the repository: each builder makes
// only the objects, names and components that the scripts look up or need.
using UnityEngine;

public static class Scenes
{
    // Registers every scene with the engine stand-in's scene loading.
    public static void Register()
    {
        EngineHost.RegisterScene("MenuLoader", MenuScene.Build);
        EngineHost.RegisterScene("InGame", () => { GameWorld.Build(); GameUi.Build(); });
        // The store test harness (developer scenes): the loader opens its menu, whose STORE button opens the
        // store screen; the watcher of owned products comes with the loader and stays.
        EngineHost.RegisterScene("StoreTest", () => { new GameObject("StoreMainMenuLoader").AddComponent<StoreMainMenuLoader>(); new GameObject("ExampleGlobalFeatureWatcher").AddComponent<ExampleGlobalFeatureWatcher>(); });
        EngineHost.RegisterScene("StoreTestMainMenu", () => new GameObject("StoreMainMenuGUI").AddComponent<StoreMainMenuGUI>());
        EngineHost.RegisterScene("StoreTestGUI", () => new GameObject("StoreGUI").AddComponent<StoreGUI>());
    }
}
