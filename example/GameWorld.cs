// The level part of the scene "InGame": cameras, PlatformsContainer with LevelLoader, the managers and singletons the level needs.
using UnityEngine;

public static class GameWorld
{
    public static void Build()
    {
    }
}
