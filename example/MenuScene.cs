// The menu scene "MenuLoader": ScreenManager, every menu screen root named as its key with its buttons, the managers.
using UnityEngine;

public static class MenuScene
{
    public static void Build()
    {
    }
}
