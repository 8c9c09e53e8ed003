using UnityEngine;

/// <summary>
/// Moves the parallax background group of the level being played ("Chapter_c-n", a backdrop scene's
/// root): each layer, a child of the group, follows the game camera by the share z / (z + LayerDepth)
/// of its move, so the deeper a layer (larger z), the slower it seems to scroll.
/// </summary>
public class ParalaxManager : MonoBehaviour
{
    private static ParalaxManager mInstance;

    public static ParalaxManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new GameObject("ParalaxManager").AddComponent<ParalaxManager>();
            }
            return mInstance;
        }
    }

    public float LayerDepth = 100f;

    Transform mGroup;
    Transform mCamera;
    Vector3[] mLayerStarts = new Vector3[0];
    Vector3 mCameraStart;

    public void SetCurrentGroup(string GroupName)
    {
        GameObject group = GameObject.Find(GroupName);
        GameObject camera = GameObject.Find("Game Camera");
        mGroup = group != null && camera != null ? group.transform : null;
        if (mGroup == null)
        {
            return;
        }
        mCamera = camera.transform;
        mCameraStart = mCamera.position;
        mLayerStarts = new Vector3[mGroup.childCount];
        for (int i = 0; i < mLayerStarts.Length; i++)
        {
            mLayerStarts[i] = mGroup.GetChild(i).localPosition;
        }
    }

    void LateUpdate()
    {
        if (mGroup == null || mCamera == null)
        {
            return;
        }
        Vector3 cameraMove = mCamera.position - mCameraStart;
        for (int i = 0; i < mLayerStarts.Length && i < mGroup.childCount; i++)
        {
            float depth = Mathf.Max(mLayerStarts[i].z, 0f);
            float share = depth / (depth + LayerDepth);
            mGroup.GetChild(i).localPosition = mLayerStarts[i] + new Vector3(cameraMove.x * share, cameraMove.y * share, 0f);
        }
    }
}
