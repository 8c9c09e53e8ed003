// The interface part of the scene "InGame": ScreenManager with the in-game HUD, pause menu, score screen and loading screen.
using UnityEngine;

public static class GameUi
{
    public static void Build()
    {
    }
}
