using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class DataLoader : MonoBehaviour
{
    public delegate void LevelLoadedDelegate();
    
    private static DataLoader mInstance;
    public static float mLoadingStartTime;
    
    private void Awake()
    {
        // The last DataLoader to wake becomes the instance, replacing any earlier one.
        mInstance = this;
        Init();
    }

    protected void Init()
    {
        DebugGUI.Create();
    }

    public static DataLoader Instance
    {
        get
        {
            if (mInstance == null)
            {
                // Lazy lookup for calls made before Awake; it requires a scene object named
                // "DataLoader".
                mInstance = GameObject.Find("DataLoader").GetComponent<DataLoader>();
                mInstance.Init();
            }
            return mInstance;
        }
    }

    private static ParamsObject mParamsObject = null;

    /// <summary>
    /// Loads level via ID
    /// </summary>
    /// <param name="levelID">level identifier</param>
    /// <param name="isLevelEditor">is this instance a level editor 
    /// instance</param>
    public void LoadLevel( string levelID, bool isLevelEditor)
    {
        LoadLevel(levelID, isLevelEditor, null);
    }

    /// <summary>
    /// Loads level via ID
    /// </summary>
    /// <param name="levelID">level identifier</param>
    /// <param name="isLevelEditor">is this instance a level editor 
    /// instance</param>
    public void LoadLevel( string levelID, bool isLevelEditor, LevelLoadedDelegate callback)
    {
        // Unused assets are freed before and after loading so the old level's resources do not
        // stay in memory alongside the new one.
        Resources.UnloadUnusedAssets();
        
        // Star and bug totals are rebuilt from the elements below, so the score must be reset
        // first.
        ScoreManager.Instance.ResetScore(true);

        ParamsObject currentParamObject = GetOrCreateParamObject();
        
        using (TextReader reader = new StringReader(DataManager.Instance.GetLevel(levelID)))
        {
            int count;
            string line= reader.ReadLine(); 
            // A first line without "Version" is a version 0 file whose first line is already the
            // object count. A versioned header looks like "Version:16", and the count follows on
            // the next line.
            if (!line.StartsWith("Version"))
            {
                currentParamObject.mCurrentLevelVersion = 0;
                count = int.Parse(line);
            }
            else
            {
                currentParamObject.mCurrentLevelVersion = int.Parse(line.Split(':')[1]);
                count = int.Parse(reader.ReadLine());
            }

            // Levels prior to version 16 will default to an infinite allotted
            // time.
            if (currentParamObject.mCurrentLevelVersion >= 16)
            {
                currentParamObject.CurrentLevelTime = 
                    int.Parse(reader.ReadLine());
                Debug.Log("Update Time Leve to " +  
                    currentParamObject.CurrentLevelTime);
            }

            if (ProjectConfig.IsDebugActive)
            {
                Debug.Log("Count : " + count);
            }
            
            // Exactly count objects are read in sequence, each consuming its own lines from the
            // reader, so a wrong count misaligns the rest of the file.
            for (int i = 0; i < count; ++i)
            {
                GameObject element = ElementObjectSerializer.LoadObjectData(
                    reader, isLevelEditor);
                if (element.GetComponent<StarElement>())
                    ScoreManager.Instance.AddStarToLevelTotal(
                        StarElement.StarLayer.Layer1);
                if (element.GetComponent<BugElement>())
                    ScoreManager.Instance.AddBugToLevelTotal();
                StarGroupeElement starGroupeElement =
                    element.GetComponent<StarGroupeElement>();
                if (starGroupeElement != null)
                {
                    // Each star in a group adds one star to both layer 2 and layer 3, so a group
                    // of 4 adds 8 to the totals.
                    for (int j = 0; j < starGroupeElement.GetStarCount(); ++j)
                    {
                        ScoreManager.Instance.AddStarToLevelTotal(
                            StarElement.StarLayer.Layer2);
                        ScoreManager.Instance.AddStarToLevelTotal(
                            StarElement.StarLayer.Layer3);
                    }
                }
                // In the editor the spawner keeps no Rigidbody, which holds it still while
                // editing; in the simulation it plays, and takes its triggers through it.
                if (element.name == "Spawner" && isLevelEditor && !ProjectConfig.IsLevelEditorSimulation)
                {
                    Destroy(element.GetComponent<Rigidbody>());
                }
                
                if (isLevelEditor && LayerMask.LayerToName(element.layer) != "InGame")
                {
                    element.layer = LayerMask.NameToLayer("InGame");
                }
            }
            
            reader.Close();
            
            if(isLevelEditor)
                LevelDesignerInit.ValidatePlatformOverstacking();
            
        }
        
        // If this is not currently running in the level editor, or it is its
        // simulation, then the shapes are combined and the plane is streamed.
        if (!isLevelEditor || ProjectConfig.IsLevelEditorSimulation)
        {
            // Shapes are merged only for play, after all elements exist, since grouping happens as
            // elements are created.
            CombineShapes();
            /* If plane generation is desired, it will begin on the next frame.
             * This is done to allow the callback to run prior to the front 
             * plane being streamed. This is necessary because the callback
             * currently switches the shader on the level and the plane mesh
             * that the front plane uses to shader for the stencil shape is 
             * created by the switch to the InGame shader.
             */
             
            if (ProjectConfig.IsPlaneGenerationActive)
            {
                // With plane generation on, the callback runs inside the coroutine one frame
                // later, not here.
                StartCoroutine(GeneratePlaneOnNextFrame(callback));
                /* Level loading is signaled to have been completed in order to
                 * set the level's initial skybox on time.
                 */
                if(LevelLoader.mLoadingCompleted)
                {
                    LevelLoader.SetCurrentDecoration();
                }
            }
            else
            {
                Debug.Log("Level loading time : " + 
                    (Time.realtimeSinceStartup - mLoadingStartTime) + 
                    " sec.");

                if (callback != null)
                {
                    callback.Invoke();
                }
            }
        }
        else
        {
            if(GameObject.Find("ScoreScreen") != null)
            {
                GameObject.Find("ScoreScreen").SetActiveRecursively(false);
            }
            
            if(GameObject.Find("InGameScreen") != null)
            {
                GameObject.Find("InGameScreen").SetActiveRecursively(false);
            }
        }
        Resources.UnloadUnusedAssets();
    }

    /* Generates plane, increasing level load time estimate. As the plane
     * streaming occurs in a separate frame from the level loading, it is 
     * detached from estimates, caculated prior to plane streaming. This
     * prevents the plane streaming from causing the level to load:
     * 
     *          Frame 1: Level Load
     *          Frame 2: Plane Streaming
     *          Frame 3: Estimate Load Time and Callback
     *          
     * Streaming will look like this:
     * 
     *          Frame 1: Level Load, Estimate Load Time, and Callback
     *          Frame 2: Plane Streaming
     */
    public IEnumerator GeneratePlaneOnNextFrame(LevelLoadedDelegate callback)
    {
        // Waiting one frame lets the level finish loading before the plane is built.
        yield return null;

        FrontPlaneGenerator.instance.GeneratePlane();
        if (ProjectConfig.IsDebugActive)
        {
            Debug.Log("Level loading time : " + 
                (Time.realtimeSinceStartup - mLoadingStartTime) + 
                " sec.");
        }

        if (callback != null)
        {
            callback.Invoke();
        }
    }

    public static void CombineShapes()
    {
        CombineShape(CameleonColor.Grey);
        CombineShape(CameleonColor.PorousType);
        CombineShape(CameleonColor.ReboundType);
        CombineShape(CameleonColor.StickyType);
        CombineShape(CameleonColor.SlideType);
    }

    private static void CombineShape( CameleonColor color)
    {
        // Groups are found by the "Shapes_<colour>" name that AssignShapeToGroup gives them; a
        // colour with no group is skipped.
        GameObject shapeGroup = GameObject.Find("Shapes_" + color.ToString());

        if (shapeGroup)
        {
            CombineInstance[] combine = MeshCombine.CombineColorShapes(
                shapeGroup);
            GameObject triggerShapeGroup = new GameObject();
            triggerShapeGroup.layer = 
                LayerMask.NameToLayer("Ignore Raycast");
            triggerShapeGroup.name = "Trigger_" + color;
            // The trigger mesh sits at z = -2.5, in front of the shapes it covers.
            triggerShapeGroup.transform.position = new Vector3(0, 0, -2.5f);
            triggerShapeGroup.transform.parent = shapeGroup.transform.parent;
            MeshFilter filter = triggerShapeGroup.AddComponent<MeshFilter>();
            filter.mesh = new Mesh();
            filter.mesh.CombineMeshes(combine);
            MeshCollider collider = 
                filter.gameObject.AddComponent<MeshCollider>();
            // A trigger collider reports overlaps without blocking movement, so these areas detect
            // contact rather than collide.
            collider.isTrigger = true;
            ColorChanger colorChanger = 
                filter.gameObject.AddComponent<ColorChanger>();
            colorChanger.SetColor(color);
        }
    }

    public static GameObject CreateElement(string name, bool isLevelEditor)
    {
        // Levels before version 17 stored other prefab paths, so known platform names are mapped
        // to current paths. This reads mParamsObject, so LoadLevel must have created it first.
        if (mParamsObject.mCurrentLevelVersion < 17)
        {
            if( name.Contains("Cube01")) 
            {
                name = "LevelEditor/Elements/Platforms/Cube01";
            }
            else if( name.Contains("Triangle")) 
            {
                if( name.Contains("TriangleBottomRight")) 
                {
                    name = "LevelEditor/Elements/Platforms/TriangleBottomRight";
                }
                else if( name.Contains("TriangleBottomLeft")) 
                {
                    name = "LevelEditor/Elements/Platforms/TriangleBottomLeft";
                }
                else if( name.Contains("TriangleTopRight")) 
                {
                    name = "LevelEditor/Elements/Platforms/TriangleTopRight";
                }
                else if( name.Contains("TriangleTopLeft")) 
                {
                    name = "LevelEditor/Elements/Platforms/TriangleTopLeft";
                }
            }
        }

        GameObject instance = (GameObject)UnityEngine.Object.Instantiate(
            Resources.Load(name));
        instance.transform.parent = GameObject.Find(
            "PlatformsContainer").transform;

        // Strips the "(Clone)" suffix Unity adds, so the name matches names such as "Spawner" that
        // are checked elsewhere.
        instance.name = instance.name.Split('(')[0];

        Vector2 center = 
            (Vector2)Camera.main.ViewportToWorldPoint(
                new Vector3(0.5f,0.5f,0));
        // New elements appear at the centre of the camera view; saved data can then set their
        // position.
        instance.transform.position = new Vector2(center.x, center.y);
        
        if (isLevelEditor)
        {
            BaseElement baseElement = instance.GetComponent<BaseElement>();
            if (baseElement != null)
            {
                baseElement.SetCreateValues();
            }

            PrefabID prefabId = instance.GetComponent<PrefabID>();
            if (prefabId == null)
            {
                prefabId = instance.AddComponent<PrefabID>();
            }
            // The editor records the resolved prefab path on the element.
            prefabId.Prefab_ID = name;

            if (instance.GetComponent<MovingElement>() != null)
            {
                MoveAMovingComponent moveAMovingComponent = 
                    instance.AddComponent<MoveAMovingComponent>();
                LevelDesignerInit.AddComponents(moveAMovingComponent);
            }
            else
            {
                MoveComponent moveComponent = 
                    instance.AddComponent<MoveComponent>();
                LevelDesignerInit.AddComponents(moveComponent);
            }

            PlayerController playerController = 
                instance.GetComponent<PlayerController>();
            if (playerController != null)
            {
                // The player gets a box collider a quarter of its rendered size.
                playerController.gameObject.AddComponent<BoxCollider>();
                (playerController.gameObject.collider as BoxCollider).size 
                        = playerController.mySkinnedRenderer.bounds.size / 4;
            }
        }

        ColorWearerBase colorWearerBase = instance.GetComponent<ColorWearerBase>();
        if (colorWearerBase != null && name.Contains("Shapes"))
        {   
            
            // Shapes are grouped by colour only when playing or simulating, which is what
            // CombineShapes needs later.
            if (!ProjectConfig.IsLevelEditor || ProjectConfig.IsLevelEditorSimulation)
            {
                
                AssignShapeToGroup(instance, colorWearerBase.GetColor());
            }
        }
        
        if (LayerMask.LayerToName(instance.layer) != "InGame" && isLevelEditor)
        {
            instance.layer = LayerMask.NameToLayer("InGame");
        }
        
        return instance;
    }

    public static void AssignShapeToGroup(GameObject instance, CameleonColor color)
    {        
        GameObject shapeGroup = GameObject.Find("Shapes_" + color.ToString());
        if (shapeGroup == null)
        {
            shapeGroup = new GameObject("Shapes_" + color.ToString());
        }
        // Groups live under PlatformsContainer on the Ignore Raycast layer.
        shapeGroup.layer = LayerMask.NameToLayer("Ignore Raycast");
        shapeGroup.transform.parent = GameObject.Find(
            "PlatformsContainer").transform;
        instance.transform.parent = shapeGroup.transform;
    }

    public static ParamsObject GetOrCreateParamObject()
    {
        if (mParamsObject == null)
        {
            GameObject paramObject = new GameObject("ParamObject");
            mParamsObject = paramObject.AddComponent<ParamsObject>();
        }
        return mParamsObject;
    }
}
