using UnityEngine;

/// <summary>
/// Builds the front plane of a level over the extent of its platforms.
/// Declared from its callers; no behaviour yet.
/// </summary>
public class FrontPlaneGenerator
{
    private static FrontPlaneGenerator mInstance;

    public static FrontPlaneGenerator instance
    {
        get { return mInstance ?? (mInstance = new FrontPlaneGenerator()); }
    }

    /// <summary>
    /// Widens the extent to include Position.
    /// </summary>
    public void SetMinMaxValue(Vector3 Position)
    {
    }

    public void GeneratePlane()
    {
    }

    public void ClearPlane()
    {
    }
}
