/*
 * A triangular platform block with three faces (Up, Side and Down), each described by an anchor
 * normal and an anchor position. FaceAnchorDirection and IsValidSideHit choose the face whose
 * normal has the largest dot product with a direction. IsValidSideHit then rejects a hit on the
 * Down or Side face when a neighbour block sits on that side. A top-corner triangle raycasts in
 * Initialize for a cube above and a cube to the side, marks them and itself anchorable, and
 * GetDeflectedCube later redirects a hit to whichever of those cubes is nearer. The corner setting
 * is saved in a tagged block and read only from level version 5 onward.
 */
using UnityEngine;
using System.IO;

public class TriangleElement : PlatformBaseElement
{
	public enum TriangleType 
	{ 	BottomLeft, 
		BottomRight, 
		TopLeft, 
		TopRight, 
		None};

    public enum CornerTriangle
    {
        TopLeft,
        TopRight,
        Nope,
    }

    /// <summary>
    /// Nope means the block is not a corner triangle. Clone copies this value, and SetCreateValues
    /// resets it to Nope.
    /// </summary>
    public CornerTriangle IsTopCornerTriangle = CornerTriangle.Nope;

    private enum FaceDirection
    {
        Up,
        Side,
        Down,
        Count
    }
    
    
    public TriangleType myType = TriangleType.None;

    /// <summary>
    /// Assigned only in Initialize when a raycast hits, and left null otherwise.
    /// </summary>
    private Transform mUpDeflectedToCube;
    private Transform mSideDeflectedToCube;
    
    #region Face data
    
    /// <summary>
    /// Indexed by FaceDirection (0 Up, 1 Side, 2 Down), with Count sizing the arrays at 3.
    /// Positions are offsets from the block's position, as OnDrawGizmos shows by adding them to it.
    /// </summary>
    public Vector2[] myFaceAnchorNormal2d = new Vector2[(int)FaceDirection.Count];
    public Vector2[] myFaceAnchorPosition2d = new Vector2[(int)FaceDirection.Count];
    
    #endregion
    
    #region Debug
    
    public bool DebugUp;
    public bool DebugSide;
    public bool DebugDown;

    #endregion
    
    public override Vector3 FaceAnchorDirection(Vector3 Normal, out Vector3 ResultNormal)
    {
        FaceDirection Direction = FaceDirection.Down;
        float MaxDot;
        float UpDot;
        float DownDot;
        float SideDot;
        
        // The comparisons use strict >, so a tie keeps the face checked first, in the order Up,
        // then Down, then Side. Example: with the normal (0,1,0) and an Up normal of (0,1), UpDot
        // is 1 and Up wins.
        MaxDot = -1;
        UpDot = Vector3.Dot(myFaceAnchorNormal2d[(int)FaceDirection.Up], Normal);
        DownDot = Vector3.Dot(myFaceAnchorNormal2d[(int)FaceDirection.Down], Normal);
        SideDot = Vector3.Dot(myFaceAnchorNormal2d[(int)FaceDirection.Side], Normal);
        ResultNormal = Vector3.up;
        
        if (UpDot > MaxDot)
        {
            MaxDot = UpDot;
            Direction = FaceDirection.Up;
        }
        if (DownDot > MaxDot)
        {
            MaxDot = DownDot;
            Direction = FaceDirection.Down;
        }
        if (SideDot > MaxDot)
        {
            MaxDot = SideDot;
            Direction = FaceDirection.Side;
        }
        
        ResultNormal = myFaceAnchorNormal2d[(int)Direction];
        // Returns the chosen face's anchor offset with z set to 0, and ResultNormal carries that
        // face's normal.
        return new Vector3(
			myFaceAnchorPosition2d[(int)Direction].x,  
			myFaceAnchorPosition2d[(int)Direction].y,
            0f);
    }

	public override void SerializeComponentData(System.IO.TextWriter writer)
	{
		base.SerializeComponentData(writer);

		writer.WriteLine("<TriangleElement>");
        // The enum is written by name, and System.Enum.Parse needs that exact name to read it
        // back.
        writer.WriteLine(IsTopCornerTriangle.ToString());
		writer.WriteLine("</TriangleElement>");		
	}
	
	public override void DeserializeComponentData(System.IO.TextReader reader)
	{
		ParamsObject Params = DataLoader.GetOrCreateParamObject();
		base.DeserializeComponentData(reader);

        // Level files older than version 5 have no TriangleElement block, so IsTopCornerTriangle
        // keeps its current value.
        if (Params.mCurrentLevelVersion >= 5)
        {
            reader.ReadLine();

            IsTopCornerTriangle = (CornerTriangle)System.Enum.Parse(typeof(CornerTriangle), reader.ReadLine());

            reader.ReadLine();
        }
	}
	
	public override void Clone(BaseElement elem)
	{
        base.Clone(elem);

        TriangleElement TriaE = (TriangleElement)elem;
        TriaE.IsTopCornerTriangle = IsTopCornerTriangle;
	}
	
	public override void SetCreateValues()
	{
		base.SetCreateValues();

        IsTopCornerTriangle = CornerTriangle.Nope;
	}
    
    public override void Start()
    {
        base.Start();
        
        if(ProjectConfig.IsLevelEditor)
        {
            // Assure que les vecteurs normalisés n'ont pas bougé à l'insertion dans l'édition
            for (int i = 0; i < myFaceAnchorNormal2d.Length; ++i)
            {
                myFaceAnchorNormal2d[i].Normalize();
            }
        }

        // Level editor simulation in editor
        // Or in game
        if ((ProjectConfig.IsLevelEditorSimulation && ProjectConfig.IsPlaneGenerationActive) ||
            (!ProjectConfig.IsLevelEditor && ProjectConfig.IsPlaneGenerationActive))
        {
            // Disable mesh
            renderer.enabled = false;
        }
    }
    
    public override void Initialize()
    {
        base.Initialize();
        
        // Offsets the centre against the Up normal by 0.75·cos(45°) ≈ 0.53. Example: an Up normal
        // of (0.707, 0.707) gives an offset of about (0.375, 0.375), so the centre is the position
        // minus that offset.
        mCenterPosition = (Vector2)mTransform.position - myFaceAnchorNormal2d[0] * (0.75f * Mathf.Cos(Mathf.PI / 4f));

        if (this.IsTopCornerTriangle != CornerTriangle.Nope)
        {
            // Trouver le bloc visé par le corner triangle
            Ray RaycastToWall;
            Ray RaycastToFall;

            // For TopLeft, the side ray starts 1.5 below the block and points left, and the wall
            // ray starts 1.5 to the right and points up. TopRight mirrors both rays on x, and each
            // ray reaches 10 units.
            if (this.IsTopCornerTriangle == CornerTriangle.TopLeft)
            {
                RaycastToFall = new Ray(mTransform.position + new Vector3(0, -1.5f, 0), Vector3.left);
                RaycastToWall = new Ray(mTransform.position + new Vector3(1.5f, 0, 0), Vector3.up);
            }
            else
            {
                RaycastToFall = new Ray(mTransform.position + new Vector3(0, -1.5f, 0), Vector3.right);
                RaycastToWall = new Ray(mTransform.position + new Vector3(-1.5f, 0, 0), Vector3.up);
            }
            RaycastHit Infos;

            if (Physics.Raycast(RaycastToWall, out Infos, 10f))
            {
                mUpDeflectedToCube = Infos.transform;
            }
            else
            {
                Debug.LogWarning("Top Corner Triangle[" + this.IsTopCornerTriangle + "]: Unable to find the deflected to cube [up]! At position : " + transform.position.x + "," + transform.position.y);
            }

            if (Physics.Raycast(RaycastToFall, out Infos, 10f))
            {
                mSideDeflectedToCube = Infos.transform;
            }
            else
            {
                Debug.LogWarning("Top Corner Triangle[" + this.IsTopCornerTriangle + "]: Unable to find the deflected to cube [side]! At position : " + transform.position.x + "," + transform.position.y);
            }

            if (mUpDeflectedToCube != null)
            {
                mUpDeflectedToCube.GetComponent<PlatformBaseElement>().myElementIsAnchorable = true;
            }
            if (mSideDeflectedToCube != null)
            {
                mSideDeflectedToCube.GetComponent<PlatformBaseElement>().myElementIsAnchorable = true;
            }

            // The block is marked anchorable even when either raycast misses.
            myElementIsAnchorable = true;
        }
    }

    /// <summary>
    /// Returns false, leaving the block's own transform and a Down normal, when the block is not a
    /// corner triangle or a raycast in Initialize found no cube. Otherwise it picks whichever
    /// deflected cube is nearer to the hit.
    /// </summary>
    public bool GetDeflectedCube(Vector3 HitPosition, out Transform DeflectedTransform, out Vector3 Normal, out Vector3 Position)
    {
        DeflectedTransform = mTransform;
        Normal = Vector3.down;
        Position = mTransform.position;

        if (this.IsTopCornerTriangle != CornerTriangle.Nope && mUpDeflectedToCube != null && mSideDeflectedToCube != null)
        {
            // The up cube wins only when it is strictly nearer, so a tie picks the side cube. The
            // returned position is then 0.75 along the normal from the chosen cube. Example: an up
            // cube at (3,5,0) gives (3,4.25,0).
            if (Vector3.Distance(HitPosition, mUpDeflectedToCube.position) < Vector3.Distance(HitPosition, mSideDeflectedToCube.position))
            {
                Normal = Vector3.down;
                DeflectedTransform = mUpDeflectedToCube;
            }
            else
            {
                // The side normal points back toward the triangle, so it faces right for TopLeft,
                // whose side ray went left, and left for TopRight.
                if (this.IsTopCornerTriangle == CornerTriangle.TopLeft)
                {
                    Normal = Vector3.right;
                }
                else
                {
                    Normal = Vector3.left;
                }
                DeflectedTransform = mSideDeflectedToCube;
            }

            Position = DeflectedTransform.position + Normal * 0.75f;
            return true;
        }
        return false;
    }
    
    public override bool IsValidSideHit(Vector2 hitPosition)
    {
        // If the hit equals the centre, the direction is zero, every dot is 0, and Up is chosen
        // because 0 > -1.
        Vector2 Direction = ((hitPosition - mCenterPosition)).normalized;
        FaceDirection hitNormalType = FaceDirection.Down;
        
        float MaxDot = -1;
        float UpDot = Vector3.Dot(myFaceAnchorNormal2d[(int)FaceDirection.Up], Direction);
        float DownDot = Vector3.Dot(myFaceAnchorNormal2d[(int)FaceDirection.Down], Direction);
        float SideDot = Vector3.Dot(myFaceAnchorNormal2d[(int)FaceDirection.Side], Direction);
        
        if (UpDot > MaxDot)
        {
            MaxDot = UpDot;
            hitNormalType = FaceDirection.Up;
        }
        if (DownDot > MaxDot)
        {
            MaxDot = DownDot;
            hitNormalType = FaceDirection.Down;
        }
        if (SideDot > MaxDot)
        {
            MaxDot = SideDot;
            hitNormalType = FaceDirection.Side;
        }

        // Up has no case, so hits on the Up face are always valid. Down checks the Bottom
        // neighbour for bottom-type triangles and the Top neighbour otherwise. Side checks Left
        // for left-type triangles and Right otherwise.
        switch (hitNormalType)
        {
            case FaceDirection.Down:
                if (this.myType == TriangleType.BottomLeft || myType == TriangleType.BottomRight)
                {
                    if (myNeighborhood[(int)Neighborhood.Bottom] != null)
                        return false;
                }
                else
                {
                    if (myNeighborhood[(int)Neighborhood.Top] != null)
                        return false;
                }
                break;
            case FaceDirection.Side:
                if (this.myType == TriangleType.BottomLeft || myType == TriangleType.TopLeft)
                {
                    if (myNeighborhood[(int)Neighborhood.Left] != null)
                        return false;
                }
                else
                {
                    if (myNeighborhood[(int)Neighborhood.Right] != null)
                        return false;
                }
                break;
        }
        return true;
    }

    #region Debug Gizmos

    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        Gizmos.color = Color.white;
        
        // Indices match FaceDirection: 0 Up, 2 Down, 1 Side. The spheres mark the anchors only
        // when the block is anchorable, and each line draws that face's normal when its debug flag
        // is set.
        if(myElementIsAnchorable)
		    Gizmos.DrawSphere(transform.position + (Vector3)myFaceAnchorPosition2d[0], 0.1f);
        if (DebugUp)
            Gizmos.DrawLine(transform.position + (Vector3)myFaceAnchorPosition2d[0], transform.position + (Vector3)myFaceAnchorPosition2d[0] + (Vector3)myFaceAnchorNormal2d[0]);

        if (myElementIsAnchorable)
		    Gizmos.DrawSphere(transform.position + (Vector3)myFaceAnchorPosition2d[2], 0.1f);
        if (DebugDown)
            Gizmos.DrawLine(transform.position + (Vector3)myFaceAnchorPosition2d[2], transform.position + (Vector3)myFaceAnchorPosition2d[2] + (Vector3)myFaceAnchorNormal2d[2]);

        if (myElementIsAnchorable)
		    Gizmos.DrawSphere(transform.position + (Vector3)myFaceAnchorPosition2d[1], 0.1f);
        if (DebugSide)
            Gizmos.DrawLine(transform.position + (Vector3)myFaceAnchorPosition2d[1], transform.position + (Vector3)myFaceAnchorPosition2d[1] + (Vector3)myFaceAnchorNormal2d[1]);
    }
    #endregion
}
