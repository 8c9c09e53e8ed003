using UnityEngine;

/// <summary>
/// Level-editor set-up: checks the platforms. The move handles handed to it are not kept: nothing reads them.
/// </summary>
public static class LevelDesignerInit
{
    public static void AddComponents(MoveComponent Component) { }

    public static void RemoveComponents(MoveComponent Component) { }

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
