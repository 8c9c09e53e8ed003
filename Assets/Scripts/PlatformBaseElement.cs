/*
 * Base class for grid platforms. It writes and reads its anchorable flag, surface type and
 * decoration as plain text lines, and the two methods must stay in the same order. Each platform
 * keeps eight neighbour slots indexed by Neighborhood. SetColliderWithNeighbordHood uses them to
 * turn off the collider of a fully surrounded tile, and IsInside uses them to test a point against
 * the neighbours on the matching side. Initialize captures the renderer bounds that IsInsideMyself
 * depends on. In the level editor, the colour chosen for a platform also sets its surface type.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Hive.Config;
using Hive.EditorAdapter;
using AudioSwitch;
using UnityEngine;

public abstract class PlatformBaseElement : ColorChanger
{

    /// <summary>
    /// Written only by SetColliderWithNeighbordHood and never serialized.
    /// </summary>
    public bool myElementCollisionIsEnabled;
    public bool myElementIsAnchorable;
    public PlatformSurfaceType mySurfaceType;
    public PlatformDecoration myDecoration;
    
    /// <summary>
    /// World-space renderer bounds taken in Initialize. They are not updated if the platform moves
    /// later.
    /// </summary>
    protected Bounds mBounds;

    /// <summary>
    /// One slot per direction, indexed by the integer value of Neighborhood; null means there is no
    /// platform on that side. Code elsewhere in the program fills these slots; this class only
    /// reads them.
    /// </summary>
    public PlatformBaseElement[] myNeighborhood = new PlatformBaseElement[8];

    protected Vector2 mCenterPosition = Vector2.zero;

    /// <summary>
    /// Writes the base data, an opening tag line, the anchorable flag, the surface type name, the
    /// decoration name and a closing tag. DeserializeComponentData reads the lines back in this
    /// same order.
    /// </summary>
    public override void SerializeComponentData( TextWriter writer  )
    {
        base.SerializeComponentData(writer);
        writer.WriteLine("<PlatformBaseElement>");
        writer.WriteLine( myElementIsAnchorable  );
        writer.WriteLine( mySurfaceType.ToString()  );
        writer.WriteLine( myDecoration.ToString()  );

        writer.WriteLine( "</PlatformBaseElement>" );

    }

    /// <summary>
    /// Defaults for a newly created platform: slick surface, not anchorable, no decoration.
    /// </summary>
    public override void SetCreateValues()
    {
        base.SetCreateValues();
        mySurfaceType = PlatformSurfaceType.SlickSurface;
        myElementIsAnchorable = false;
        myDecoration = PlatformDecoration.None;   

    }

    public override void DeserializeComponentData( TextReader reader )
    {
        // Fetched before the base read so that its level version can later decide whether a
        // decoration line is present.
        ParamsObject paramLevel = DataLoader.GetOrCreateParamObject();

        base.DeserializeComponentData(reader);
        // Skips the opening tag line without checking it.
        reader.ReadLine();       
        // bool.Parse and Enum.Parse throw on any text they cannot parse, so a damaged line stops
        // the load.
        myElementIsAnchorable  = bool.Parse( reader.ReadLine() ); 
        mySurfaceType = (PlatformSurfaceType)Enum.Parse( typeof(PlatformSurfaceType), reader.ReadLine()  ) ;
        // Files with a level version of 0 have no decoration line. In that case myDecoration keeps
        // its current value, and the next line read is the closing tag.
        if (paramLevel.mCurrentLevelVersion >= 1)
        {
            myDecoration = (PlatformDecoration)Enum.Parse(typeof(PlatformDecoration), reader.ReadLine());
        }
        reader.ReadLine();
    }

    /// <summary>
    /// elem must be a PlatformBaseElement, or the casts throw. The neighbour slots and the
    /// collision flag are not copied.
    /// </summary>
    public override void Clone( BaseElement elem )
    {
        base.Clone( elem );
        ( (PlatformBaseElement)elem ).myElementIsAnchorable = myElementIsAnchorable;
        ( (PlatformBaseElement)elem ).mySurfaceType = mySurfaceType;
        ( (PlatformBaseElement)elem ).myDecoration = myDecoration;

    }

    public override void RegisterElement()
    {  
        GameController.Instance.RegisterElementScript<PlatformBaseElement>(ElementType.PlatformBaseElement, this, gameObject.GetInstanceID()); 
    }


    public override void Initialize()
    {
        base.Initialize();
        // The Ceiling and Wall decorations both pass this platform's XY position to the camera's
        // SetMinMaxValue. Other decorations do not affect the camera.
        if( myDecoration == PlatformDecoration.Ceiling )
        {
            GameController.Instance.GameCamera.SetMinMaxValue((Vector2)transform.position); 
        }
        else if( myDecoration == PlatformDecoration.Wall )
        {
            GameController.Instance.GameCamera.SetMinMaxValue((Vector2)transform.position); 
        }
        UpdateMatColor();

        // Must run before IsInside or IsInsideMyself is used, because those methods test against
        // these bounds.
        mBounds = this.GetComponent<Renderer>().bounds;

    }

    

    /// <summary>
    /// Decides whether this platform still needs a collider. An empty slot is ignored if it is the
    /// given direction itself or one of the directions excluded for it: for a side, the side and
    /// its two corners; for a corner, its two sides, itself and one other corner. Any other empty
    /// slot means the collider is needed. Example: with Left ignored, an empty TopLeft does not
    /// count, but an empty Top does. The loop stops at the first counting slot.
    /// </summary>
    public void SetColliderWithNeighbordHood( Neighborhood IgnoreThisNeighbor )
    {
        bool needCollider = false;
        for ( int i=0; i<8; i++ )
        {
            if( myNeighborhood[i] == null && i != (int)IgnoreThisNeighbor )
            {
                switch (IgnoreThisNeighbor)
                {
                    case Neighborhood.BottomLeft:
                        if (i != (int)Neighborhood.Bottom && i != (int)Neighborhood.Left && i != (int)Neighborhood.TopLeft && i != (int)Neighborhood.BottomLeft && i != (int)Neighborhood.BottomRight)
                        {
                            needCollider = true;
                        }
                        break;
                    case Neighborhood.BottomRight:
                        if (i != (int)Neighborhood.Bottom && i != (int)Neighborhood.Right && i != (int)Neighborhood.TopRight && i != (int)Neighborhood.BottomRight && i != (int)Neighborhood.BottomLeft)
                        {
                            needCollider = true;
                        }
                        break;
                    case Neighborhood.TopLeft:
                        if (i != (int)Neighborhood.Top && i != (int)Neighborhood.Left && i != (int)Neighborhood.BottomLeft && i != (int)Neighborhood.BottomLeft && i != (int)Neighborhood.TopRight)
                        {
                            needCollider = true;
                        }
                        break;
                    case Neighborhood.TopRight:
                        if (i != (int)Neighborhood.Top && i != (int)Neighborhood.Right && i != (int)Neighborhood.TopRight && i != (int)Neighborhood.BottomRight && i != (int)Neighborhood.TopLeft)
                        {
                            needCollider = true;
                        }
                        break;
                    case Neighborhood.Left:
                        if (i != (int)Neighborhood.BottomLeft && i != (int)Neighborhood.Left && i != (int)Neighborhood.TopLeft)
                        {
                            needCollider = true;
                        }
                        break;
                    case Neighborhood.Right:
                        if (i != (int)Neighborhood.BottomRight && i != (int)Neighborhood.Right && i != (int)Neighborhood.TopRight)
                        {
                            needCollider = true;
                        }
                        break;
                    case Neighborhood.Top:
                        if (i != (int)Neighborhood.TopLeft && i != (int)Neighborhood.Top && i != (int)Neighborhood.TopRight)
                        {
                            needCollider = true;
                        }
                        break;
                    case Neighborhood.Bottom:
                        if (i != (int)Neighborhood.BottomLeft && i != (int)Neighborhood.Bottom && i != (int)Neighborhood.BottomRight)
                        {
                            needCollider = true;
                        }
                        break;
                    // Any value other than the eight named directions makes every empty slot
                    // count.
                    default:
                        needCollider = true;
                        break;
                }
            }


            if (needCollider)
            {
                break;
            }
        }


        // When no counting slot is empty, the collider component is disabled and the element's
        // controller is cleared. In the other case only the flag is set, and the component's
        // enabled state is left as it is.
        if( !needCollider )
        {
            myElementCollisionIsEnabled = false;            
            this.GetComponent<Collider>().enabled = false;
            GameController.Instance.ClearElementController( gameObject.GetInstanceID() );
        }
        else
        {
            myElementCollisionIsEnabled = true;
        }
        
    }

    public override void Start()
    {
        base.Start();
        // Every platform passes its position to the front plane generator when it starts.
        FrontPlaneGenerator.instance.SetMinMaxValue(transform.position);

    }

    public override void HighLightElement()
    {
        base.HighLightElement();
        Color matColor = GetComponent<Renderer>().material.color;
       
       
        // Set transparent mat :
        GetComponent<Renderer>().material.shader = Shader.Find("Transparent/VertexLit");
        matColor.a = 0.5019608f;       
               

        GetComponent<Renderer>().material.color = matColor;

    }

    public override void UnselectElement()
    {
        base.UnselectElement();
        // Only the alpha goes back to 1; the shader set in HighLightElement stays.
        Color matColor = GetComponent<Renderer>().material.color;
       
        matColor.a = 1;        
        GetComponent<Renderer>().material.color = matColor;
    }

    

    public override void UpdateMatColor()
    {

        // Does nothing outside the level editor. In play mode, the surface type is whatever was
        // deserialized.
        if( !ProjectConfig.IsLevelEditor )
        {
            return;
        }

        // Grey gets a fixed dark emission instead of the colour lookup.
        if (myColor != CameleonColor.Grey)
        {
            GetComponent<Renderer>().material.SetColor("_Emission", GameController.Instance.GetTrueColor(myColor));
        }
        else
        {
            GetComponent<Renderer>().material.SetColor("_Emission", new Color(0.2f, 0.2f, 0.2f));
        }


        // Maps each special colour to a surface type. Any other colour, Grey included, gives
        // SlickSurface.
        switch (myColor)
        {
            case CameleonColor.SlideType:
                SetPhysicalMaterial(PlatformSurfaceType.IcySurface);
                break;
            case CameleonColor.PorousType:
                SetPhysicalMaterial(PlatformSurfaceType.PorousSurface);
                break;
            case CameleonColor.StickyType:
                SetPhysicalMaterial(PlatformSurfaceType.StickySurface);
                break;
            case CameleonColor.ReboundType:
                SetPhysicalMaterial(PlatformSurfaceType.SpongySurface);
                break;
            default:
                SetPhysicalMaterial(PlatformSurfaceType.SlickSurface);
                break;
        }
    }

    /// <summary>
    /// Stores the surface type and asks the level designer menu on the current screen to show the
    /// new platform options. The current screen must carry a LevelDesignerMenu.
    /// </summary>
    private void SetPhysicalMaterial(PlatformSurfaceType type)
    {
        if (ProjectConfig.IsLevelEditor)
        {
            mySurfaceType = type;
            LevelDesignerMenu lvlMenu = ScreenManager.Instance.GetCurrentScreen().GetComponent<LevelDesignerMenu>();
            lvlMenu.UpdatePlatformOptions(gameObject);
        }
    }

    /// <summary>
    /// Draws one icon per decoration. Grass and Ground draw three icons 0.2 units apart along X;
    /// any other decoration draws none.
    /// </summary>
    public virtual void OnDrawGizmos()
    {
        switch (myDecoration)
        {
            case PlatformDecoration.Ceiling:
                Gizmos.DrawIcon(transform.position, "text_c");
                break;
            case PlatformDecoration.Grass:
                Gizmos.DrawIcon(transform.position - Vector3.right * 0.2f, "text_g");
                Gizmos.DrawIcon(transform.position, "text_r");
                Gizmos.DrawIcon(transform.position + Vector3.right * 0.2f, "text_a");
                break;
            case PlatformDecoration.Ground:
                Gizmos.DrawIcon(transform.position -Vector3.right * 0.2f , "text_g");
                Gizmos.DrawIcon(transform.position, "text_r");
                Gizmos.DrawIcon(transform.position + Vector3.right * 0.2f, "text_o");
                break;
            case PlatformDecoration.Wall:
                Gizmos.DrawIcon(transform.position, "text_w");
                break;
            case PlatformDecoration.None:
                Gizmos.DrawIcon(transform.position, "text_n");
                break;
        }

    }
   
    
    public virtual bool IsValidSideHit(Vector2 Position)
    {
        // Accepts every hit position unless a subclass overrides it.
        return true;
    }
    
    public abstract Vector3 FaceAnchorDirection(Vector3 Normal, out Vector3 ResultNormal);

    

    /// <summary>
    /// Tests whether a point lies inside a neighbour on the side where the point is, not inside
    /// this platform itself. The direction from the centre picks one of four groups: the corner
    /// neighbour and its two sides. Example: a point up and to the right checks TopRight, Top and
    /// Right.
    /// </summary>
    public bool IsInside(Vector3 Position)
    {
        
        Vector3 dirToDeterminer = (Position - mTransform.position);
        dirToDeterminer.Normalize();

        // A point exactly level with the centre gives a dot of 0 and is treated as below. A point
        // exactly above or below gives a right dot of 0 and is treated as left.
        if (Vector3.Dot(dirToDeterminer, Vector3.up) > 0)
        {
            if (Vector3.Dot(dirToDeterminer, Vector3.right) > 0)
            {
                if (myNeighborhood[(int)Neighborhood.TopRight] != null && myNeighborhood[(int)Neighborhood.TopRight].IsInsideMyself(Position))
                {
                    return true;
                }
                if (myNeighborhood[(int)Neighborhood.Top] != null && myNeighborhood[(int)Neighborhood.Top].IsInsideMyself(Position))
                {
                    return true;
                }
                if (myNeighborhood[(int)Neighborhood.Right] != null && myNeighborhood[(int)Neighborhood.Right].IsInsideMyself(Position))
                {
                    return true;
                }
            }
            else
            {
                if (myNeighborhood[(int)Neighborhood.TopLeft] != null && myNeighborhood[(int)Neighborhood.TopLeft].IsInsideMyself(Position))
                {
                    return true;
                }
                if (myNeighborhood[(int)Neighborhood.Top] != null && myNeighborhood[(int)Neighborhood.Top].IsInsideMyself(Position))
                {
                    return true;
                }
                if (myNeighborhood[(int)Neighborhood.Left] != null && myNeighborhood[(int)Neighborhood.Left].IsInsideMyself(Position))
                {
                    return true;
                }
            }
        }
        else if(Vector3.Dot(dirToDeterminer, Vector3.right) > 0)
        {
            if (myNeighborhood[(int)Neighborhood.BottomRight] != null && myNeighborhood[(int)Neighborhood.BottomRight].IsInsideMyself(Position))
            {
                return true;
            }
            if (myNeighborhood[(int)Neighborhood.Bottom] != null && myNeighborhood[(int)Neighborhood.Bottom].IsInsideMyself(Position))
            {
                return true;
            }
            if (myNeighborhood[(int)Neighborhood.Right] != null && myNeighborhood[(int)Neighborhood.Right].IsInsideMyself(Position))
            {
                return true;
            }
        }
        else
        {
            if (myNeighborhood[(int)Neighborhood.BottomLeft] != null && myNeighborhood[(int)Neighborhood.BottomLeft].IsInsideMyself(Position))
            {
                return true;
            }
            if (myNeighborhood[(int)Neighborhood.Bottom] != null && myNeighborhood[(int)Neighborhood.Bottom].IsInsideMyself(Position))
            {
                return true;
            }
            if (myNeighborhood[(int)Neighborhood.Left] != null && myNeighborhood[(int)Neighborhood.Left].IsInsideMyself(Position))
            {
                return true;
            }
        }

        return false;
    }

    public bool IsInsideMyself( Vector3 Position )
    {
        // Bounds.Contains also checks Z, so the point must lie within the renderer's depth as
        // well.
        return mBounds.Contains(Position);
    }
}
