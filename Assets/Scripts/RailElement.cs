/*
 * Builds a straight rail from a start point and an end point in the XY plane at depth 9.
 * UpdateRailPositions derives the object's rotation, its midpoint, both border pieces and the
 * centre piece's length from those two points. Creation, loading, Start and border moves all end
 * by calling it. MoveRailBorder also resizes the trigger box to the rail length. RegisterElement
 * registers nothing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using Hive.Config;
using Hive.EditorAdapter;
using AudioSwitch;
using UnityEngine;

public class RailElement : BaseElement 
{

    public GameObject myRailCenter;
    public GameObject myRailStartBorder;
    public GameObject myRailEndBorder;

    
    private Vector3 mRailStartPosition = Vector3.zero;
    private Vector3 mRailEndPosition = Vector3.zero;



    /// <summary>
    /// Creates a rail 1.5 units long centred on the current position, matching the 1.5 width of the
    /// trigger box added below. The start border gets a negative X scale and the end border a
    /// positive one, both with the magnitude of the start border's X scale.
    /// </summary>
    public override void SetCreateValues()
    {


        transform.position = new Vector3(transform.position.x, transform.position.y, 9);

        mRailStartPosition = transform.position + Vector3.left * 0.75f;
        mRailEndPosition = transform.position + Vector3.right * 0.75f;

        myRailStartBorder.transform.localScale = new Vector3(-Mathf.Abs(myRailStartBorder.transform.localScale.x),
                                                            myRailStartBorder.transform.localScale.y,
                                                            myRailStartBorder.transform.localScale.z);
        myRailEndBorder.transform.localScale = new Vector3(Mathf.Abs(myRailStartBorder.transform.localScale.x),
                                                            myRailStartBorder.transform.localScale.y,
                                                            myRailStartBorder.transform.localScale.z);
        
        UpdateRailPositions();

        // The box is added only when none exists, so calling this again does not stack colliders.
        if (gameObject.GetComponent<BoxCollider>() == null)
        {
            BoxCollider col = gameObject.AddComponent<BoxCollider>();

            col.isTrigger = true;
            col.size = new Vector3(1.5f, 0.5f, 1);

        }
    }
    /// <summary>
    /// Only X and Y of each endpoint are written, because Z is fixed at 9 on load. Invariant
    /// culture keeps the decimal point the same on every system locale.
    /// </summary>
    public override void SerializeComponentData( TextWriter writer  )
    {
        base.SerializeComponentData(writer);
        writer.WriteLine( "<RailElement>" );

        writer.WriteLine( mRailStartPosition.x.ToString(CultureInfo.InvariantCulture) );
        writer.WriteLine( mRailStartPosition.y.ToString(CultureInfo.InvariantCulture) );

        writer.WriteLine( mRailEndPosition.x.ToString(CultureInfo.InvariantCulture) );
        writer.WriteLine( mRailEndPosition.y.ToString(CultureInfo.InvariantCulture) );
        writer.WriteLine(transform.rotation.eulerAngles.x.ToString(CultureInfo.InvariantCulture));
        writer.WriteLine(transform.rotation.eulerAngles.y.ToString(CultureInfo.InvariantCulture));
        writer.WriteLine(transform.rotation.eulerAngles.z.ToString(CultureInfo.InvariantCulture));
        
        writer.WriteLine( "</RailElement>" );

    }

    public override void DeserializeComponentData( TextReader reader )
    {
        base.DeserializeComponentData(reader);

        // Both endpoints are put back at depth 9 whatever Z they had before.
        mRailStartPosition.z = 9;
        mRailEndPosition.z = 9;
        reader.ReadLine();
        mRailStartPosition.x = float.Parse( reader.ReadLine(), CultureInfo.InvariantCulture );
        mRailStartPosition.y = float.Parse( reader.ReadLine(), CultureInfo.InvariantCulture );

        mRailEndPosition.x = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        mRailEndPosition.y = float.Parse( reader.ReadLine(), CultureInfo.InvariantCulture );
        Vector3 RotationVal = Vector3.zero;
        RotationVal.x = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        RotationVal.y = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        RotationVal.z = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
        // This rotation is replaced by the one UpdateRailPositions computes from the endpoints at
        // the end of the method.
        transform.eulerAngles = RotationVal;



        reader.ReadLine();

        UpdateRailPositions();
    }

    public override void Start()
    {
        base.Start();

        

        UpdateRailPositions();
    }

    public override void RegisterElement()
    {
    }


    /// <summary>
    /// The rotation makes local up perpendicular to the rail inside the XY plane. Example: start
    /// (-0.75, 0) and end (0.75, 0) give dir (1, 0, 0), normal (0, 1, 0) and no rotation. The
    /// centre piece takes the full length minus half of each border's X scale: length 1.5 with
    /// border scales of 0.5 gives 1.0.
    /// </summary>
    private void UpdateRailPositions()
    {
        Vector3 dir = mRailEndPosition - mRailStartPosition;
        float length = dir.magnitude;
        dir.Normalize();

        
        Vector3 normal = Vector3.Cross(dir, Vector3.back);
        Quaternion RotationToApply = Quaternion.identity;
        RotationToApply.SetLookRotation(Vector3.forward, normal);
        transform.rotation = RotationToApply;

        transform.position = mRailStartPosition + dir * length / 2;

        myRailCenter.transform.position = mRailStartPosition + dir * length / 2;

        myRailStartBorder.transform.position = mRailStartPosition;
        myRailEndBorder.transform.position = mRailEndPosition;

        myRailCenter.transform.localScale = new Vector3(length - Mathf.Abs(myRailStartBorder.transform.localScale.x / 2) - Mathf.Abs(myRailEndBorder.transform.localScale.x / 2),
                                                        myRailCenter.transform.localScale.y,
                                                        myRailCenter.transform.localScale.z);
        
    }

    /// <summary>
    /// Index 1 moves the start and index 2 moves the end; any other index only rebuilds the rail.
    /// NewPos is used with its own Z, unlike on load.
    /// </summary>
    public void MoveRailBorder( int index, Vector3 NewPos )
    {
        if (index == 1)
        {
            mRailStartPosition = NewPos;
        }
        else if (index == 2)
        {
            mRailEndPosition = NewPos;
        }

        UpdateRailPositions();


        BoxCollider col = this.GetComponent<BoxCollider>();
        // Needs the BoxCollider that SetCreateValues adds. The box's X size is set to the endpoint
        // distance.
        col.size = new Vector3( (mRailEndPosition - mRailStartPosition).magnitude, col.size.y, col.size.z );
        

    }

}
