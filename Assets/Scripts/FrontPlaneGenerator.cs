using UnityEngine;

/// <summary>
/// Builds the front plane of a level: one quad, in front of the platforms, over the extent of
/// their positions plus a half platform on each side.
/// </summary>
public class FrontPlaneGenerator
{
    private const float Margin = 0.75f;
    private const float FrontZ = -1f;

    private static FrontPlaneGenerator mInstance;

    public static FrontPlaneGenerator instance
    {
        get { return mInstance ?? (mInstance = new FrontPlaneGenerator()); }
    }

    private bool mHasExtent;
    private Vector3 mMin;
    private Vector3 mMax;
    private GameObject mPlane;

    /// <summary>
    /// Widens the extent to include Position.
    /// </summary>
    public void SetMinMaxValue(Vector3 Position)
    {
        mMin = mHasExtent ? Vector3.Min(mMin, Position) : Position;
        mMax = mHasExtent ? Vector3.Max(mMax, Position) : Position;
        mHasExtent = true;
    }

    public void GeneratePlane()
    {
        if (mPlane != null)
        {
            Object.Destroy(mPlane);
        }
        mPlane = new GameObject("FrontPlane");
        mPlane.transform.parent = GameObject.Find("PlatformsContainer").transform;
        Vector3 min = mMin - Vector3.one * Margin, max = mMax + Vector3.one * Margin;
        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[] { new Vector3(min.x, min.y, FrontZ), new Vector3(min.x, max.y, FrontZ), new Vector3(max.x, max.y, FrontZ), new Vector3(max.x, min.y, FrontZ) };
        mesh.uv = new Vector2[] { Vector2.zero, Vector2.up, Vector2.one, Vector2.right };
        mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        mesh.RecalculateNormals();
        mPlane.AddComponent<MeshFilter>().mesh = mesh;
        mPlane.AddComponent<MeshRenderer>();
    }

    /// <summary>
    /// Removes the plane and forgets the extent, for the next level.
    /// </summary>
    public void ClearPlane()
    {
        if (mPlane != null)
        {
            Object.Destroy(mPlane);
        }
        mPlane = null;
        mHasExtent = false;
    }
}
