/*
 * Moves an object around a looped list of waypoints at per-segment speeds with acceleration, and
 * also supports a one-off trip to the nearest waypoint. mPathCount caches the waypoint count, and
 * most logic reads it rather than the list, so it must be refreshed after the list changes. Reset
 * and Start put the object on waypoint 0 and pick the first target from IsGoingBackward.
 * UpdateElement then steps toward the target each frame, wraps the index, and recomputes
 * IsGoingLeft. In the level editor the path can be edited, drawn with line renderers, and saved to
 * or loaded from a line-based text block.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Globalization;
using System.IO;

public class MovingElement : BaseElement
{
    [SerializeField]
    [HideInInspector]
    protected bool mIsActive = true;

    public bool IsActive
    {
        get { return mIsActive; }
        // The setter also recomputes the facing flag.
        set { mIsActive = value; ComputeGoingLeft(); }
    }

    [HideInInspector]
    [SerializeField]
    private List<Vector3> mPathPosition = new List<Vector3>();

    [HideInInspector]
    [SerializeField]
    private int mGoingTowardIndex = 0;

    [HideInInspector]
    [SerializeField]
    private bool mIsHomeReached = true;

    [HideInInspector]
    [SerializeField]
    private float mCurrentSpeed = 0.0f;
    
    public float myAccel = 5.0f;
    /// <summary>
    /// Target speed used while approaching waypoint i, indexed by mGoingTowardIndex.
    /// </summary>
    public float[] mySpeedBetweenWaypoints;

    public bool IsGoingBackward;
    public float myDefaultSpeed = 1.0f;
    public float myReturningHomeSpeed = 10.0f;

    [HideInInspector]
    [SerializeField]
    protected Vector3 mCurrentDirection = Vector3.zero;

    public float CurrentSpeed
    {
        get { return mCurrentSpeed; }
    }

    [HideInInspector]
    [SerializeField]
    private bool mIsGoingLeft = false;

    public bool IsGoingLeft
    {
        get { return mIsGoingLeft; }
    }

    [SerializeField]
    [HideInInspector]
    private int mPathCount = 0;
    
    public override void RegisterElement()
    {
        GameController.Instance.RegisterElementScript(ElementType.MovingElement, this, this.gameObject.GetInstanceID());
    }
    public override bool IsUpdatable()
    {
        return true;
    }

    public bool IsMovingObject()
    {
        // A single waypoint means the element stands still.
        return mPathCount > 1;
    }

    public bool IsCurrentlyMoving()
    {
        // Also true during a return trip, even for a single-waypoint element.
        return mPathCount > 1 || !mIsHomeReached;
    }

    public Vector3 GetCurrentWaypointTarget()
    {
        return mPathPosition[mGoingTowardIndex];
    }

    public Vector3 GetCurrentDirection()
    {
        // Unlike UpdateElement, this keeps the z difference.
        return (mPathPosition[mGoingTowardIndex] - mTransform.position).normalized;
    }

    /// <summary>
    /// Filled lazily by DisplayPath; DeleteElement destroys the objects and empties the list.
    /// </summary>
    List<LineRenderer> mLevelEditorLineRenderer = new List<LineRenderer>();
    public override void DeleteElement()
    {
        base.DeleteElement();

        foreach (LineRenderer l in mLevelEditorLineRenderer)
        {
            Destroy(l.gameObject);
        }
        mLevelEditorLineRenderer.Clear();
    }

    public override void SerializeComponentData(TextWriter writer)
    {
        base.SerializeComponentData(writer);

        writer.WriteLine("<MovingElement>");

        List<Vector3> points = GetList();

        writer.WriteLine(points.Count);
        foreach (Vector3 p in points)
        {
            writer.WriteLine(((decimal)p.x).ToString(CultureInfo.InvariantCulture));
            writer.WriteLine(((decimal)p.y).ToString(CultureInfo.InvariantCulture));
            writer.WriteLine(((decimal)p.z).ToString(CultureInfo.InvariantCulture));
        }

        // Speeds, acceleration and direction are written only for real paths. The reader reads one
        // speed per point, so mySpeedBetweenWaypoints must have one entry per waypoint.
        if (points.Count > 1)
        {
            foreach (float f in mySpeedBetweenWaypoints)
            {
                writer.WriteLine(((decimal)f).ToString(CultureInfo.InvariantCulture));
            }

            writer.WriteLine(((decimal)myAccel).ToString(CultureInfo.InvariantCulture));
            writer.WriteLine(IsGoingBackward);
        }

        writer.WriteLine("</MovingElement>");
    }

    public override void DeserializeComponentData(TextReader reader)
    {
        base.DeserializeComponentData(reader);

        reader.ReadLine(); //"<MovingElement>"

        int PathSize = int.Parse(reader.ReadLine());

        List<Vector3> points = new List<Vector3>();

        for (int i = 0; i < PathSize; ++i)
        {
            // Values are parsed as decimal, matching how they were written, then cast to float.
            decimal x = decimal.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
            decimal y = decimal.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
            decimal z = decimal.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);

            points.Add(new Vector3((float)x, (float)y, (float)z));
        }

        SetPathPositions(points);

        if (PathSize > 1)
        {
            // Sized to the point count, so speed i belongs to the segment heading into waypoint i.
            mySpeedBetweenWaypoints = new float[points.Count];

            for (int i = 0; i < mySpeedBetweenWaypoints.Length; ++i)
            {
                mySpeedBetweenWaypoints[i] = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
            }

            myAccel = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);

            IsGoingBackward = bool.Parse(reader.ReadLine());
        }

        reader.ReadLine(); //</MovingElement>


        // The cache is refreshed here because SetPathPositions does not update it.
        mPathCount = mPathPosition.Count;
    }
    public void ReturnHome()
    {
        // Despite the name, this heads for the nearest waypoint, which is found by
        // GetNearestPathIndex.
        mGoingTowardIndex = GetNearestPathIndex();
        // For multi-waypoint paths, UpdateElement's acceleration pulls this speed back toward the
        // segment speed. The return speed holds fully only for single-waypoint elements.
        mCurrentSpeed = myReturningHomeSpeed;
        // Clearing this makes UpdateElement move the element even when it has one waypoint.
        mIsHomeReached = false;
    }


    public bool IsReturningHome()
    {
        return !mIsHomeReached;
    }

    protected int GetNearestPathIndex()
    {
        // With zero or one waypoint, index 0 is returned without measuring.
        if (mPathCount <= 1)
        {
            return 0;
        }

        int tIndexChosen = 0;
        float bestFitDistance = float.MaxValue;

        for (int i = 0; i < mPathCount; ++i)
        {
            float currentDist = Vector3.Distance(mTransform.position, mPathPosition[i]);

            // The strict < keeps the lower index when distances tie.
            if (currentDist < bestFitDistance)
            {
                bestFitDistance = currentDist;
                tIndexChosen = i;
            }
        }

        return tIndexChosen;
    }
    public override void Reset()
    {
        base.Reset();

        mIsHomeReached = true;
        mGoingTowardIndex = 0;

        // For a real path, the target is waypoint 1, or the last waypoint when going backward.
        // With 4 waypoints going backward, the target is 3. If no speed is stored at that index,
        // myDefaultSpeed is used.
        if (mPathCount > 1)
        {
            mTransform.position = mPathPosition[0];
            if (!IsGoingBackward)
            {
                mGoingTowardIndex = 1;
            }
            else
            {
                mGoingTowardIndex = mPathCount - 1;
            }

            if (mySpeedBetweenWaypoints.Length > mGoingTowardIndex)
            { 
                mCurrentSpeed = mySpeedBetweenWaypoints[mGoingTowardIndex]; 
            }
            else 
            {
                mCurrentSpeed = myDefaultSpeed;
            }
        }
        // Every element snaps to waypoint 0, so mPathPosition must hold at least one entry.
        mTransform.position = mPathPosition[0];
        mIsActive = true;
        ComputeGoingLeft();
    }

    public override void Start()
    {
        base.Start();

        mIsHomeReached = true;
        mGoingTowardIndex = 0;

        // An empty path gets the current position as its only waypoint, so index 0 is always valid
        // afterwards.
        if (mPathPosition.Count == 0)
        {
            mPathPosition.Add(mTransform.position);
        }
        else if (mPathPosition.Count > 1)
        {
            mTransform.position = mPathPosition[0];
            if (!IsGoingBackward)
            {
                mGoingTowardIndex = 1;
            }
            else
            {
                mGoingTowardIndex = mPathPosition.Count - 1;
            }
            if (mySpeedBetweenWaypoints.Length > mGoingTowardIndex) 
            { 
                mCurrentSpeed = mySpeedBetweenWaypoints[mGoingTowardIndex]; 
            }
            else 
            { 
                mCurrentSpeed = myDefaultSpeed; 
            }

            // The path is drawn only in the level editor when not simulating.
            if (!ProjectConfig.IsLevelEditorSimulation && ProjectConfig.IsLevelEditor)
                DisplayPath(); 
        }
        mTransform.position = mPathPosition[0];
        
        ComputeGoingLeft();

        mPathCount = mPathPosition.Count;
    }

    /// <summary>
    /// For a stationary element at home, facing is simply the opposite of IsGoingBackward.
    /// Otherwise the element faces left when the target lies left of the object. A target 2 units
    /// left gives a dot of 1, so left is true; a target straight above gives 0, so left is false.
    /// </summary>
    void ComputeGoingLeft()
    {
        if (mPathCount <= 1)
        {
            if (mIsHomeReached)
            { 
                mIsGoingLeft = !IsGoingBackward; 
            }
            else 
            {
                if (Vector3.Dot((mPathPosition[mGoingTowardIndex] - mTransform.position).normalized, Vector3.left) > 0.0f)
                {
                    mIsGoingLeft = true;
                }
                else
                {
                    mIsGoingLeft = false;
                }
            }
        }
        else if (Vector3.Dot((mPathPosition[mGoingTowardIndex] - mTransform.position).normalized, Vector3.left) > 0.0f)
        {
            mIsGoingLeft = true;
        }
        else
        {
            mIsGoingLeft = false;
        }
    }

    public override void UpdateElement()
    {
        if (mPathCount > 1 || !mIsHomeReached)
        {
            if (!ProjectConfig.IsLevelEditorSimulation && ProjectConfig.IsLevelEditor)
            {
                //only return if linerenderer are up, which is done in Start() if !IsLevelEditorSimulation
                return;
            }

            if (mIsActive == false)
            {
                return;
            }

            // Acceleration applies only to real paths; a single-waypoint return trip keeps a
            // constant speed.
            if (mPathCount > 1)
            {
                //compute acceleration
                if (mySpeedBetweenWaypoints[mGoingTowardIndex] < mCurrentSpeed)
                {
                    // This decelerates toward the segment speed without going below it. Example:
                    // current 4, target 2, accel 5, deltaTime 0.1 gives 3.5.
                    mCurrentSpeed = Mathf.Clamp(mCurrentSpeed - myAccel * Time.deltaTime, mySpeedBetweenWaypoints[mGoingTowardIndex], mCurrentSpeed);
                }
                else
                {
                    // This accelerates toward the segment speed without passing it; the clamp's
                    // lower bound stops the speed from dropping.
                    mCurrentSpeed = Mathf.Clamp(mCurrentSpeed + myAccel * Time.deltaTime, mCurrentSpeed, mySpeedBetweenWaypoints[mGoingTowardIndex]);
                }
            }


            float currentBaseDistance = mCurrentSpeed * Time.deltaTime;
            Vector3 currentDifference = mPathPosition[mGoingTowardIndex] - mTransform.position;
            // The z gap is ignored, so motion stays in the x-y plane and z is never changed here.
            currentDifference.z = 0.0f;

            float currentRealDistance = currentDifference.magnitude;
            mCurrentDirection = currentDifference.normalized;

            // Min stops the step at the waypoint instead of overshooting it.
            mTransform.position += Mathf.Min(currentBaseDistance, currentRealDistance) * mCurrentDirection;



            // Arrival happens when this frame's step covers the remaining gap. Example: 0.3
            // remaining and a 0.5 step moves 0.3 and counts as arrived.
            if (currentRealDistance - currentBaseDistance <= 0.0f)
            {
                if (mPathCount > 1)
                {
                    if (!IsGoingBackward)
                    {
                        mGoingTowardIndex++;
                    }
                    else
                    {
                        mGoingTowardIndex--;
                    }


                    //validate our current index
                    if (mGoingTowardIndex < 0)
                    {
                        // Going backward past 0 wraps to the last waypoint, and going forward past
                        // the end wraps to 0, so the path loops.
                        mGoingTowardIndex = mPathCount - 1;
                    }
                    else if (mGoingTowardIndex > mPathCount - 1)
                    {
                        mGoingTowardIndex = 0;
                    }
                }
                // Any arrival also ends a ReturnHome trip.
                mIsHomeReached = true;

                //update our current GoinLeft Boolean
                ComputeGoingLeft();
            }
        }
    }

    private void UpdatePathSpeed()
    {
        // Old speeds are copied into an array sized to the new count. A zero first speed becomes
        // myDefaultSpeed, and the last slot always does. Adding a third point after [2, 1] gives
        // [2, 1, default].
        float[] newSpeeds = new float[mPathCount];

        for (int i = 0; i < mySpeedBetweenWaypoints.Length; ++i)
        {
            newSpeeds[i] = mySpeedBetweenWaypoints[i];
        }

        if (Mathf.Approximately(newSpeeds[0], 0.0f))
        {
            newSpeeds[0] = myDefaultSpeed;
        }
        newSpeeds[mPathCount - 1] = myDefaultSpeed;

        mySpeedBetweenWaypoints = newSpeeds;
    }

    public void ModifyPathPosition(int Index, Vector3 WorldPosition)
    {
        // An index at or past the end appends the point with z set to 0; otherwise the point is
        // replaced with its z as given.
        if (Index >= mPathCount)
        {
            WorldPosition.z = 0.0f;
            mPathPosition.Add(WorldPosition);
            mPathCount = mPathPosition.Count;

            //if we have created a moving element path,
            //attach default speed to our element
            if (mPathCount > 1)
            {
                UpdatePathSpeed();
            }
        }
        else
        {
            mPathPosition[Index] = WorldPosition;
        }

        // The object starts on waypoint 0, so moving that waypoint moves the object too.
        if (Index == 0)
        {
            mTransform.position = WorldPosition;
        }

        BugElement b = GetComponent<BugElement>();

        if (b != null)
        {
            // A bug plays Fly on a real path and Idle when it has one waypoint.
            if (mPathCount > 1)
            {
                b.PlayBugAnim(BugAnim.Fly);
            }
            else
            {
                b.PlayBugAnim(BugAnim.Idle);
            }
        }
    }

    public void MoveAllThePath(Vector3 Displacement)
    {
        // Only the waypoints shift; the object's own position is not changed here.
        for (int i = 0; i < mPathCount; ++i)
        {
            mPathPosition[i] += Displacement;
        }
    }

    public void DisplayPath()
    {
        if (mPathCount > 1)
        {
            //create one line renderer per path segment and name it accordingly to our path
            //then, update
            //last one links the last point back to the first
            for (int i = 0; i < mPathCount; ++i)
            {
                // Renderers are created only when missing and reused on later calls.
                if (i >= mLevelEditorLineRenderer.Count)
                {
                    LineRenderer line = new GameObject().AddComponent<LineRenderer>();

                    mLevelEditorLineRenderer.Add(line);

                    line.gameObject.layer = LayerMask.NameToLayer("InGame");
                    line.gameObject.name = gameObject + "_Path_ " + i;

                    line.SetWidth(0.25f, 0.25f);
                }

                // The last segment joins the final waypoint back to the first, matching the index
                // wrap in UpdateElement.
                if (i == mPathCount - 1)
                {
                    mLevelEditorLineRenderer[i].SetPosition(0, mPathPosition[i]);
                    mLevelEditorLineRenderer[i].SetPosition(1, mPathPosition[0]);
                }
                else
                {
                    mLevelEditorLineRenderer[i].SetPosition(0, mPathPosition[i]);
                    mLevelEditorLineRenderer[i].SetPosition(1, mPathPosition[i + 1]);
                }
            }
        }
    }


    public void OnDrawGizmos()
    {
        int i = 0;

        foreach (Vector3 v in mPathPosition)
        {
            //draw corresponding icon onto each path position.
            switch (i)
            {
                case 0:
                    Gizmos.DrawIcon(v, "text_0");
                    break;

                case 1:
                    Gizmos.DrawIcon(v, "text_1");
                    break;

                case 2:
                    Gizmos.DrawIcon(v, "text_2");
                    break;

                case 3:
                    Gizmos.DrawIcon(v, "text_3");
                    break;

                case 4:
                    Gizmos.DrawIcon(v, "text_4");
                    break;

                case 5:
                    Gizmos.DrawIcon(v, "text_5");
                    break;

                case 6:
                    Gizmos.DrawIcon(v, "text_6");
                    break;

                case 7:
                    Gizmos.DrawIcon(v, "text_7");
                    break;

                case 8:
                    Gizmos.DrawIcon(v, "text_8");
                    break;

                case 9:
                    Gizmos.DrawIcon(v, "text_9");
                    break;

                default: break;
            }


            i++;
        }
    }

    public List<Vector3> GetList()
    {
        // Returns a copy, so changing it does not alter the stored path.
        List<Vector3> ret = new List<Vector3>();

        foreach (Vector3 v in mPathPosition)
        {
            ret.Add(v);
        }
        return ret;
    }

    public void SetPathPositions(List<Vector3> List)
    {
        // Stores the given list itself, without copying, and leaves mPathCount unchanged, so the
        // caller must refresh the count.
        mPathPosition = List;
    }
}
