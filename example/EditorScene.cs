// The level editor's part of the scene "InGame", built when ProjectConfig.IsLevelEditor is on (the example's --editor):
// the screen "LevelDesignScreen" with the LevelDesignerMenu, which makes its camera "Level Designer Camera" and its
// button bar at start (the buttons' blank art is Resources/LevelEditor/Graphics). The scene's loading screen shows
// it in place of itself, and the level loads with its elements ready to be edited.
using UnityEngine;

public static class EditorScene
{
    public static void Build()
    {
        GameObject screen = new GameObject("LevelDesignScreen");
        screen.AddComponent<LevelDesignScreen>();
        screen.AddComponent<LevelDesignerMenu>();
    }
}
