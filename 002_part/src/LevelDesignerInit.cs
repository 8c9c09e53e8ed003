using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level-editor set-up: keeps the move handles of the elements and checks the platforms.
/// </summary>
public static class LevelDesignerInit
{
    private static readonly List<MoveComponent> mComponents = new List<MoveComponent>();

    public static void AddComponents(MoveComponent Component)
    {
        if (!mComponents.Contains(Component))
        {
            mComponents.Add(Component);
        }
    }

    public static void RemoveComponents(MoveComponent Component)
    {
        mComponents.Remove(Component);
    }

    /// <summary>
    /// Warns of every two platforms of the loaded level that stand on the same spot.
    /// </summary>
    public static void ValidatePlatformOverstacking()
    {
        PlatformBaseElement[] platforms = GameObject.Find("PlatformsContainer").GetComponentsInChildren<PlatformBaseElement>();
        for (int i = 0; i < platforms.Length; ++i)
        {
            for (int j = i + 1; j < platforms.Length; ++j)
            {
                if (Vector2.Distance(platforms[i].transform.position, platforms[j].transform.position) < 0.1f)
                {
                    Debug.LogWarning("Platforms overstacked at " + platforms[i].transform.position + ": " + platforms[i].name + ", " + platforms[j].name);
                }
            }
        }
    }
}
