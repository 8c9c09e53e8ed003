using UnityEngine;

/// <summary>
/// Merges the colour trigger shapes of a group into one mesh.
/// </summary>
public static class MeshCombine
{
    /// <summary>
    /// One CombineInstance, in world space, per mesh under Group.
    /// </summary>
    public static CombineInstance[] CombineColorShapes(GameObject Group)
    {
        MeshFilter[] filters = Group.GetComponentsInChildren<MeshFilter>();
        CombineInstance[] combine = new CombineInstance[filters.Length];
        for (int i = 0; i < filters.Length; ++i)
        {
            combine[i].mesh = filters[i].sharedMesh;
            combine[i].transform = filters[i].transform.localToWorldMatrix;
        }
        return combine;
    }
}
