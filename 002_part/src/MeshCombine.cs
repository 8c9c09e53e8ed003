using UnityEngine;

/// <summary>
/// Merges the colour trigger shapes of a group into one mesh. Declared from its callers; no
/// behaviour yet.
/// </summary>
public static class MeshCombine
{
    /// <summary>
    /// One CombineInstance, in world space, per mesh under Group.
    /// </summary>
    public static CombineInstance[] CombineColorShapes(GameObject Group)
    {
        return new CombineInstance[0];
    }
}
