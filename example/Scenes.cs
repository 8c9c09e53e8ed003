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
    }
}
