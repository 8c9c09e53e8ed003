/*
 * Pins an object to one of nine anchors of a camera's viewport. It pushes the object inward by
 * half its collider size plus padding, so its edges sit on the screen border. Awake makes sure a
 * collider exists before the first UpdatePosition, since the offsets come from the collider's
 * bounds, and UpdatePosition can be called again later. The object's own z is kept in every anchor
 * that moves it.
 */
using UnityEngine;

public class Dock : MonoBehaviour {

    public enum DockPosition
    {
        top_left, top_center, top_right,
        middle_left, middle_center, middle_right,
        bottom_left, bottom_center, bottom_right
    }

    public DockPosition DockingPosition = DockPosition.middle_center;

    public Camera DockCamera;

    public float leftPadding;
    public float rightPadding;
    public float topPadding;
    public float bottomPadding;

    private BoxCollider mCol;

	void Awake () {
        // Without a collider the bounds.extents reads below would have nothing to measure, so a
        // BoxCollider is added first.
        if (gameObject.collider == null)
        {
            mCol = gameObject.AddComponent<BoxCollider>();
        }
        else
        {
            mCol = gameObject.GetComponent<BoxCollider>();
        }
        UpdatePosition();
	}
	
	public void UpdatePosition () {
        Camera dockingCamera;
        // With no camera assigned, the object named InGameMenuCamera supplies the camera.
        if (DockCamera == null)
        {
            dockingCamera = GameObject.Find("InGameMenuCamera").camera;
        }
        else
        {
            dockingCamera = DockCamera;
        }

        switch (DockingPosition)
        {
            case DockPosition.top_left:
                // Viewport (0,1) is the top-left corner. Example: corner at (-5, 3), extents (1,
                // 0.5), leftPadding 0.2 and topPadding 0.1 give x = -5 + 1 + 0.2 = -3.8 and y = 3
                // - 0.5 - 0.1 = 2.4.
                Vector3 pos = dockingCamera.ViewportToWorldPoint(new Vector2(0, 1));
                // The Vector2 anchor converts with z = 0, so the depth is replaced by the object's
                // current z.
                pos.z = gameObject.transform.position.z;
                pos.x += gameObject.collider.bounds.extents.x + leftPadding;
                pos.y -= gameObject.collider.bounds.extents.y + topPadding;
                gameObject.transform.position = pos;
                break;

            case DockPosition.top_center:
                // Centered anchors move only away from their edge; x stays at the viewport's
                // middle.
                Vector3 pos_tc = dockingCamera.ViewportToWorldPoint(new Vector2(0.5f, 1f));
                pos_tc.z = gameObject.transform.position.z;
                pos_tc.y -= gameObject.collider.bounds.extents.y + topPadding;
                gameObject.transform.position = pos_tc;
                break;

            case DockPosition.top_right:
                Vector3 pos_tr = dockingCamera.ViewportToWorldPoint(new Vector2(1f, 1f));
                pos_tr.z = gameObject.transform.position.z;
                pos_tr.x -= gameObject.collider.bounds.extents.x + rightPadding;
                pos_tr.y -= gameObject.collider.bounds.extents.y + topPadding;
                gameObject.transform.position = pos_tr;
                break;

            case DockPosition.middle_left:
                // The two middle side anchors only log a warning and leave the position unchanged.
                Debug.LogWarning("Not yet implemented");
                break;

            case DockPosition.middle_center:
                // The middle anchor applies neither extents nor padding.
                Vector3 pos_mc = dockingCamera.ViewportToWorldPoint(new Vector2(0.5f, 0.5f));
                pos_mc.z = gameObject.transform.position.z;
                gameObject.transform.position = pos_mc;
                break;

            case DockPosition.middle_right:
                Debug.LogWarning("Not yet implemented");
                break;

            case DockPosition.bottom_left:
                Vector3 pos_bl = dockingCamera.ViewportToWorldPoint(new Vector2(0, 0));
                pos_bl.z = gameObject.transform.position.z;
                pos_bl.x += gameObject.collider.bounds.extents.x + leftPadding;
                pos_bl.y += gameObject.collider.bounds.extents.y + bottomPadding;
                gameObject.transform.position = pos_bl;
                break;

            case DockPosition.bottom_center:
                Vector3 pos_bc = dockingCamera.ViewportToWorldPoint(new Vector2(0.5f, 0f));
                pos_bc.z = gameObject.transform.position.z;
                pos_bc.y += gameObject.collider.bounds.extents.y + bottomPadding;
                gameObject.transform.position = pos_bc;
                break;

            case DockPosition.bottom_right:
                Vector3 pos_br = dockingCamera.ViewportToWorldPoint(new Vector2(1, 0));
                pos_br.z = gameObject.transform.position.z;
                pos_br.x -= gameObject.collider.bounds.extents.x + rightPadding;
                pos_br.y += gameObject.collider.bounds.extents.y + bottomPadding;
                gameObject.transform.position = pos_br;
                break;
        }
	}
}
