/*
 * Lets a square platform pick which of its four faces (up, right, down, left) best matches a
 * direction. FaceAnchorDirection compares a normal with the transform's four local axes and
 * returns that face's configured 2D anchor offset together with the chosen axis. IsValidSideHit
 * compares world axes with the direction from the stored center to a hit point, and rejects the
 * hit when the neighbor slot on that side is filled. Initialize records the center that
 * IsValidSideHit measures from. Start hides the renderer when plane generation is active outside
 * plain level editing.
 */
using UnityEngine;


public class CubeElement : PlatformBaseElement
{
    /// <summary>
    /// One anchor offset per face, indexed by FaceDirection, so the array length is Count (4).
    /// Offsets are relative to the transform position, as the gizmos show by adding them to
    /// transform.position.
    /// </summary>
    public Vector2[] myFaceAnchorPosition2d = new Vector2[(int)FaceDirection.Count];

    /// <summary>
    /// Count is not a face; it only sizes the anchor array.
    /// </summary>
    private enum FaceDirection : int
    {
        Up,
        Right,
        Down,
        Left,
        Count
    }


    public override void Start()
    {
        base.Start();

        // && binds tighter than ||, so this reads: plane generation is active and either the
        // editor is simulating or this is not the level editor at all.
        if (ProjectConfig.IsLevelEditorSimulation && ProjectConfig.IsPlaneGenerationActive ||
            !ProjectConfig.IsLevelEditor && ProjectConfig.IsPlaneGenerationActive)
        {
            renderer.enabled = false;
        }
    }

    public override void Initialize()
    {
        base.Initialize();

        // IsValidSideHit measures from this captured value, not from the live transform position.
        mCenterPosition = transform.position;
    }

    public override void Clone(BaseElement elem)
    {
        base.Clone(elem);

        ((CubeElement)elem).myFaceAnchorPosition2d = myFaceAnchorPosition2d;
    }

    public override Vector3 FaceAnchorDirection(Vector3 Normal, out Vector3 ResultNormal)
    {
        FaceDirection desired = FaceDirection.Down;
        float dot, current;
        // Starting at -1 with a strict > means the first face tested wins a tie, in the order Up,
        // Down, Left, Right. A normal halfway between up and right gives 0.707 for both, and Up is
        // kept.
        current = -1.0f;

        // Placeholder only; the Up test overwrites it whenever its dot is above -1. A zero normal
        // gives every dot 0, so Up is chosen.
        ResultNormal = transform.up;

        dot = Vector3.Dot(mTransform.up, Normal);
        if (dot > current) { current = dot; desired = FaceDirection.Up; ResultNormal = mTransform.up; }

        dot = Vector3.Dot(-mTransform.up, Normal);
        if (dot > current) { current = dot; desired = FaceDirection.Down; ResultNormal = -mTransform.up; }

        dot = Vector3.Dot(-mTransform.right, Normal);
        if (dot > current) { current = dot; desired = FaceDirection.Left; ResultNormal = -mTransform.right; }

        dot = Vector3.Dot(mTransform.right, Normal);
        if (dot > current) { current = dot; desired = FaceDirection.Right; ResultNormal = mTransform.right; }

        // The result is the chosen face's local offset with z set to 0, not a world position.
        return new Vector3(myFaceAnchorPosition2d[(int)desired].x, myFaceAnchorPosition2d[(int)desired].y, 0.0f);
    }

    public override bool IsValidSideHit(Vector2 hitPosition)
    {
        // A hit exactly at the center gives a zero direction, because Unity's normalized returns
        // zero for tiny vectors. Every dot is then 0 and Up is picked.
        Vector2 normalizedDir = (hitPosition - mCenterPosition).normalized;
        FaceDirection desired = FaceDirection.Down;
        float dot, current;
        current = -1.0f;

        // Fixed world axes are used here, so unlike FaceAnchorDirection the cube's rotation does
        // not affect which side is chosen.
        dot = Vector3.Dot(Vector3.up, normalizedDir);
        if (dot > current)
        {
            current = dot;
            desired = FaceDirection.Up;
        }

        dot = Vector3.Dot(Vector3.down, normalizedDir);
        if (dot > current)
        {
            current = dot;
            desired = FaceDirection.Down;
        }

        dot = Vector3.Dot(Vector3.left, normalizedDir);
        if (dot > current)
        {
            current = dot;
            desired = FaceDirection.Left;
        }

        dot = Vector3.Dot(Vector3.right, normalizedDir);
        if (dot > current)
        {
            current = dot;
            desired = FaceDirection.Right;
        }

        // A side counts as hittable only while no neighbor occupies the matching slot.
        switch (desired)
        {
            case FaceDirection.Down:
                if (myNeighborhood[(int)PlatformNeighborPosition.Bottom] != null)
                    return false;
                break;

            case FaceDirection.Up:
                if (myNeighborhood[(int)PlatformNeighborPosition.Top] != null)
                    return false;
                break;

            case FaceDirection.Left:
                if (myNeighborhood[(int)PlatformNeighborPosition.Left] != null)
                    return false;
                break;

            case FaceDirection.Right:
                if (myNeighborhood[(int)PlatformNeighborPosition.Right] != null)
                    return false;
                break;
        }

        return true;
    }

    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        // Spheres of radius 0.1 mark the four anchor points, but only for anchorable elements.
        if (myElementIsAnchorable)
        {
            Gizmos.DrawSphere(transform.position + (Vector3)myFaceAnchorPosition2d[(int)FaceDirection.Up], 0.1f);
            Gizmos.DrawSphere(transform.position + (Vector3)myFaceAnchorPosition2d[(int)FaceDirection.Right], 0.1f);
            Gizmos.DrawSphere(transform.position + (Vector3)myFaceAnchorPosition2d[(int)FaceDirection.Down], 0.1f);
            Gizmos.DrawSphere(transform.position + (Vector3)myFaceAnchorPosition2d[(int)FaceDirection.Left], 0.1f);
        }
    }
}
