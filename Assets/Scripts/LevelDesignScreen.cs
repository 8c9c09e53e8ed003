using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The level editor's screen (ProjectConfig.IsLevelEditor), on the object that carries the
/// LevelDesignerMenu, so it receives the messages of the menu's buttons: a category opens its list,
/// Back closes it, an element button places that element in the middle of the view, and the colour,
/// option and decoration buttons change the selected element. A finger selects the element it touches
/// and drags it through its MoveComponent. The back key saves the level to the file the game loads it
/// from (not in the simulation, ProjectConfig.IsLevelEditorSimulation, which plays the level) and goes
/// back to the level selection.
/// </summary>
public class LevelDesignScreen : ScreenBase
{
	/// <summary>
	/// The newest level format that DataLoader reads, the one WriteObjectData writes.
	/// </summary>
	private const int LEVEL_VERSION = 17;
	
	private LevelDesignerMenu mMenu = null;
	private GameObject mSelectedElement = null;
	private MoveComponent mMovingComponent = null;
	private Vector2 mLastTouchPosition = Vector2.zero;
	
	public override void Start()
	{
		base.Start();
		mMenu = GetComponent<LevelDesignerMenu>();
		// The editor stands in for the loading screen and shows no tip, which the intro would wait on.
		TipsManager.Instance.Hide();
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// The simulation has played the level (the player and the bugs have moved, stars are taken): it is not saved.
			if(!ProjectConfig.IsLevelEditorSimulation) SaveLevel();
			LevelLoader.BackToMenu("LevelsScreen");
			return;
		}
		
		// A touch that meets no element keeps the selection, since the buttons act on it.
		if(Input.touchCount == 1)
		{
			Touch touch = Input.touches[0];
			Vector2 position = Camera.main.ScreenToWorldPoint(touch.position);
			if(touch.phase == TouchPhase.Began)
			{
				mMovingComponent = PickComponent(touch.position);
				if(mMovingComponent != null)
				{
					SelectElement(mMovingComponent.gameObject);
				}
			}
			else if((touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Ended) && mMovingComponent != null)
			{
				mMovingComponent.Move(position - mLastTouchPosition);
			}
			
			if(touch.phase == TouchPhase.Ended)
			{
				mMovingComponent = null;
			}
			mLastTouchPosition = position;
		}
	}
	
	/// <summary>
	/// The move handle of the element whose collider is the first under the screen point, or null.
	/// </summary>
	MoveComponent PickComponent(Vector2 ScreenPosition)
	{
		RaycastHit hit;
		if(Physics.Raycast(Camera.main.ScreenPointToRay(ScreenPosition), out hit))
		{
			// The collider may be on a part of the element.
			for(Transform part = hit.transform; part != null; part = part.parent)
			{
				MoveComponent component = part.GetComponent<MoveComponent>();
				if(component != null)
				{
					return component;
				}
			}
		}
		return null;
	}
	
	void SelectElement(GameObject Element)
	{
		if(mSelectedElement != null && mSelectedElement != Element)
		{
			foreach(BaseElement element in mSelectedElement.GetComponents<BaseElement>())
			{
				element.UnselectElement();
			}
		}
		mSelectedElement = Element;
		foreach(BaseElement element in Element.GetComponents<BaseElement>())
		{
			element.HighLightElement();
		}
		
		// A platform shows its colours, options and decorations in three rows at the top; a
		// colour-sensitive element such as a hook or a bug shows the hook colours.
		mMenu.PlatformColorMenu.HideSudMenu();
		mMenu.PlatformOptionMenu.HideSudMenu();
		mMenu.PlatformDecorationsMenu.HideSudMenu();
		mMenu.HookColorMenu.HideSudMenu();
		if(Element.GetComponent<PlatformBaseElement>() != null)
		{
			mMenu.UpdatePlatformOptions(Element);
			mMenu.PlatformColorMenu.ShowSudMenu(0.9f, 0.9f, 0.085f, true);
			mMenu.PlatformOptionMenu.ShowSudMenu(0.9f, 0.8f, 0.085f, true);
			mMenu.PlatformDecorationsMenu.ShowSudMenu(0.9f, 0.7f, 0.085f, true);
		}
		else if(Element.GetComponent<ColorSensitive>() != null)
		{
			mMenu.HookColorMenu.ShowSudMenu(0.9f, 0.9f, 0.085f, true);
		}
	}
	
	/// <summary>
	/// Writes every element of PlatformsContainer in the format DataLoader reads, to the level's file
	/// under Resources, where DataManager finds it.
	/// </summary>
	public void SaveLevel()
	{
		ParamsObject paramsObj = DataLoader.GetOrCreateParamObject();
		string[] lvl = paramsObj.LevelToLoad.Split('-');
		string path = Path.Combine(Application.dataPath, "Resources/LevelsData/Chap" + lvl[0] + "/Level" + lvl[1] + ".txt");
		
		LevelDesignerInit.ValidatePlatformOverstacking();
		// The star groups write the ids of their stars, linked as the game links them when it plays.
		GameController.Instance.LinkStarGroups();
		
		// Only the elements the editor made or loaded carry a PrefabID; the serializer needs it.
		List<Transform> elements = new List<Transform>();
		foreach(Transform child in GameObject.Find("PlatformsContainer").transform)
		{
			if(child.GetComponent<PrefabID>() != null)
			{
				elements.Add(child);
			}
		}
		
		using(TextWriter writer = new StreamWriter(path))
		{
			writer.WriteLine("Version:" + LEVEL_VERSION);
			writer.WriteLine(elements.Count);
			writer.WriteLine(paramsObj.CurrentLevelTime);
			foreach(Transform element in elements)
			{
				ElementObjectSerializer.WriteObjectData(writer, element);
			}
		}
		Debug.Log("Level " + paramsObj.LevelToLoad + " saved: " + elements.Count + " elements in " + path);
	}
	
	void PlaceElement(string Name)
	{
		// The open list names the folder of its elements, as in LevelEditor/Elements/Platforms.
		GameObject element = DataLoader.CreateElement("LevelEditor/Elements/" + mMenu.CurrentMenu + "/" + Name, true);
		// A new star takes the id one above the highest in the level, for star groups to name it.
		StarElement star = element.GetComponent<StarElement>();
		if(star != null)
		{
			int id = 0;
			foreach(StarElement other in GameObject.Find("PlatformsContainer").GetComponentsInChildren<StarElement>())
			{
				id = Mathf.Max(id, other.GetUID());
			}
			star.SetUID(id + 1);
		}
		SelectElement(element);
	}
	
	void SetSelectedColor(CameleonColor Color)
	{
		ColorWearerBase wearer = mSelectedElement != null ? mSelectedElement.GetComponent<ColorWearerBase>() : null;
		if(wearer != null)
		{
			wearer.SetColor(Color);
			wearer.UpdateMatColor();
		}
	}
	
	void SetSelectedAnchorable(bool IsAnchorable)
	{
		PlatformBaseElement platform = mSelectedElement != null ? mSelectedElement.GetComponent<PlatformBaseElement>() : null;
		if(platform != null)
		{
			platform.myElementIsAnchorable = IsAnchorable;
			mMenu.UpdatePlatformOptions(mSelectedElement);
		}
	}
	
	void SetSelectedCorner(TriangleElement.CornerTriangle Corner)
	{
		TriangleElement triangle = mSelectedElement != null ? mSelectedElement.GetComponent<TriangleElement>() : null;
		if(triangle != null)
		{
			triangle.IsTopCornerTriangle = Corner;
			mMenu.UpdatePlatformOptions(mSelectedElement);
		}
	}
	
	void SetSelectedDecoration(PlatformDecoration Decoration)
	{
		PlatformBaseElement platform = mSelectedElement != null ? mSelectedElement.GetComponent<PlatformBaseElement>() : null;
		if(platform != null)
		{
			platform.myDecoration = Decoration;
		}
	}
	
	#region Menu callbacks
	void PlatformsClicked() { mMenu.ShowSubMenu("Platforms"); }
	void LegumesClicked() { mMenu.ShowSubMenu("Legumes"); }
	void MiscClicked() { mMenu.ShowSubMenu("Misc"); }
	void BackClicked() { mMenu.BackOneLevel(); }
	
	void Cube01Clicked() { PlaceElement("Cube01"); }
	void SphereHookClicked() { PlaceElement("SphereHook"); }
	void SphereHookSlingshotClicked() { PlaceElement("SphereHookSlingshot"); }
	void TriangleTopLeftClicked() { PlaceElement("TriangleTopLeft"); }
	void TriangleTopRightClicked() { PlaceElement("TriangleTopRight"); }
	void TriangleBottomLeftClicked() { PlaceElement("TriangleBottomLeft"); }
	void TriangleBottomRightClicked() { PlaceElement("TriangleBottomRight"); }
	
	void AubergineClicked() { PlaceElement("Aubergine"); }
	void BrocolliClicked() { PlaceElement("Brocolli"); }
	void CarroteClicked() { PlaceElement("Carrote"); }
	void ConcombreClicked() { PlaceElement("Concombre"); }
	void FeveClicked() { PlaceElement("Feve"); }
	void OignonClicked() { PlaceElement("Oignon"); }
	void Tomate01Clicked() { PlaceElement("Tomate01"); }
	void Tomate02Clicked() { PlaceElement("Tomate02"); }
	
	void SpawnerClicked() { PlaceElement("Spawner"); }
	void BugClicked() { PlaceElement("Bug"); }
	void EndTriggerClicked() { PlaceElement("EndTrigger"); }
	void StarButtonClicked() { PlaceElement("Star"); }
	void StarGroupeButtonClicked() { PlaceElement("StarGroupe"); }
	void RailClicked() { PlaceElement("Rail"); }
	
	// The colours as the game shows them (a ReboundType bug splashes blue, PorousType red, StickyType
	// yellow; SlideType is the white ice). Orange, green and purple have no type of their own and
	// are read as Grey in the older level files that stored colour names.
	void Colors_GreyClicked() { SetSelectedColor(CameleonColor.Grey); }
	void Colors_BlueClicked() { SetSelectedColor(CameleonColor.ReboundType); }
	void Colors_PurpleClicked() { SetSelectedColor(CameleonColor.Grey); }
	void Colors_YellowClicked() { SetSelectedColor(CameleonColor.StickyType); }
	void Colors_GreenClicked() { SetSelectedColor(CameleonColor.Grey); }
	void Colors_OrangeClicked() { SetSelectedColor(CameleonColor.Grey); }
	void Colors_RedClicked() { SetSelectedColor(CameleonColor.PorousType); }
	void Colors_WhiteClicked() { SetSelectedColor(CameleonColor.SlideType); }
	
	void PlatformOptions_AnchorClicked() { SetSelectedAnchorable(true); }
	void PlatformOptions_NoAnchorClicked() { SetSelectedAnchorable(false); }
	void PlatformOptions_DeflectTopLeftClicked() { SetSelectedCorner(TriangleElement.CornerTriangle.TopLeft); }
	void PlatformOptions_DeflectTopRightClicked() { SetSelectedCorner(TriangleElement.CornerTriangle.TopRight); }
	void PlatformOptions_NoDeflectClicked() { SetSelectedCorner(TriangleElement.CornerTriangle.Nope); }
	
	void PlatformDecorations_GrassClicked() { SetSelectedDecoration(PlatformDecoration.Grass); }
	void PlatformDecorations_GroundClicked() { SetSelectedDecoration(PlatformDecoration.Ground); }
	void PlatformDecorations_WallClicked() { SetSelectedDecoration(PlatformDecoration.Wall); }
	void PlatformDecorations_CeilingClicked() { SetSelectedDecoration(PlatformDecoration.Ceiling); }
	void PlatformDecorations_NoneClicked() { SetSelectedDecoration(PlatformDecoration.None); }
	#endregion
}
