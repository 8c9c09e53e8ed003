/*
 * Builds and drives the level designer's on-screen menu. Start creates its own orthographic
 * camera, then three category buttons (Platforms, Legumes, Misc) with their item lists, and four
 * context menus for platform options, decorations, platform colors and hook colors, which start
 * hidden. Categories sit in a row near the bottom of the view. ShowSubMenu swaps that row for one
 * category's items and records the category in CurrentMenu, and BackOneLevel restores the row.
 * UpdatePlatformOptions switches option buttons on or off to match a selected platform.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelDesignerMenu : MonoBehaviour
{
	public bool Active = false;
	
	private GameObject mRoot = null;
	private Camera mMenuCamera = null;
	private List<GobberMenuItem> mMenu = new List<GobberMenuItem>();
	private GobberMenuItem mPlatformColors = null;
	private GobberMenuItem mPlatformOptions = null;
	private GobberMenuItem mPlatformDecorations = null;
	private GobberMenuItem mHookColors = null;
	/// <summary>
	/// Name of the category whose items are shown, or empty while the category row is shown.
	/// </summary>
	private string mCurrentMenu = string.Empty;
	
	
	public GobberMenuItem PlatformColorMenu
	{
		get { return mPlatformColors; }
	}
	
	public GobberMenuItem PlatformOptionMenu
	{
		get { return mPlatformOptions; }
	}
	
	public GobberMenuItem PlatformDecorationsMenu
	{
		get { return mPlatformDecorations; }
	}
	
	public GobberMenuItem HookColorMenu
	{
		get { return mHookColors; }
	}
	
	public string CurrentMenu
	{
		get { return mCurrentMenu; }
	}
	
	
	/// <summary>
	/// Moves every category, item and context-menu button below the view. The four context menus
	/// are only assigned in Start's build branch, so this needs that branch to have run.
	/// </summary>
	public void HideMenu()
	{
		foreach( GobberMenuItem category in mMenu)
		{
			category.Hide();
			category.HideSudMenu();
		}
		
		mPlatformOptions.Hide();
		mPlatformOptions.HideSudMenu();
		
		mPlatformDecorations.Hide();
		mPlatformDecorations.HideSudMenu();
		
		mPlatformColors.Hide();
		mPlatformColors.HideSudMenu();
		
		mHookColors.Hide();
		mHookColors.HideSudMenu();
	}
	
	/// <summary>
	/// Only the category row is placed; items and context menus keep their current positions.
	/// </summary>
	public void ShowMenu()
	{
		SetMenuItemsPosition();
	}


	// Use this for initialization
	void Start()
	{
		// Building only happens while this object has no children. Every category and context-menu
		// button is parented to it, so after a build it has children.
		if( gameObject.transform.childCount == 0 )
		{
			mMenu.Clear();
			//create a camera that is only watching it
			mMenuCamera = new GameObject("Level Designer Camera").AddComponent<Camera>();
			mMenuCamera.gameObject.transform.parent = GameObject.Find("LevelDesignScreen").transform;
			mMenuCamera.gameObject.transform.position = new Vector3(0,0,-200);
			mMenuCamera.orthographic = true;
			// An orthographic size of 240 makes the view 480 world units tall.
			mMenuCamera.orthographicSize = 240;
			mMenuCamera.depth = 0;
			// Clearing only depth lets this camera draw over what earlier cameras rendered.
			mMenuCamera.clearFlags = CameraClearFlags.Depth;
			// This camera renders only layer 0.
			mMenuCamera.cullingMask = (1 << 0 /* Layer "Default" */ );
			
			mRoot = new GameObject("LevelDesignerMenu");
			mRoot.transform.parent = GameObject.Find("LevelDesignScreen").transform;
			
			// The Root of each category is this object, so its items and the category button share
			// the same parent.
			GobberMenuItem platformMenu = new GobberMenuItem("Platforms", gameObject);
			mMenu.Add(platformMenu);
			
			platformMenu.AddSubItem(new GobberMenuItem("Back", platformMenu.Root));
			platformMenu.AddSubItem(new GobberMenuItem("Cube01", platformMenu.Root));
			platformMenu.AddSubItem(new GobberMenuItem("SphereHook", platformMenu.Root));
			platformMenu.AddSubItem(new GobberMenuItem("SphereHookSlingshot", platformMenu.Root));
			platformMenu.AddSubItem(new GobberMenuItem("TriangleTopLeft", platformMenu.Root));
			platformMenu.AddSubItem(new GobberMenuItem("TriangleTopRight", platformMenu.Root));
			platformMenu.AddSubItem(new GobberMenuItem("TriangleBottomLeft", platformMenu.Root));
			platformMenu.AddSubItem(new GobberMenuItem("TriangleBottomRight", platformMenu.Root));
			
			// Items stay below the view until their category is opened.
			platformMenu.HideSudMenu();
			
			
			GobberMenuItem vegetableMenu = new GobberMenuItem("Legumes", gameObject);
			mMenu.Add(vegetableMenu);
			
			vegetableMenu.AddSubItem(new GobberMenuItem("Back", vegetableMenu.Root));
			vegetableMenu.AddSubItem(new GobberMenuItem("Aubergine", vegetableMenu.Root));
			vegetableMenu.AddSubItem(new GobberMenuItem("Brocolli", vegetableMenu.Root));
			vegetableMenu.AddSubItem(new GobberMenuItem("Carrote", vegetableMenu.Root));
			vegetableMenu.AddSubItem(new GobberMenuItem("Concombre", vegetableMenu.Root));
			vegetableMenu.AddSubItem(new GobberMenuItem("Feve", vegetableMenu.Root));
			vegetableMenu.AddSubItem(new GobberMenuItem("Oignon", vegetableMenu.Root));
			vegetableMenu.AddSubItem(new GobberMenuItem("Tomate01", vegetableMenu.Root));
			vegetableMenu.AddSubItem(new GobberMenuItem("Tomate02", vegetableMenu.Root));
			vegetableMenu.HideSudMenu();
			
			GobberMenuItem miscMenu = new GobberMenuItem("Misc", gameObject);
			mMenu.Add(miscMenu);
			
			miscMenu.AddSubItem(new GobberMenuItem("Back", platformMenu.Root));
			miscMenu.AddSubItem(new GobberMenuItem("Spawner", miscMenu.Root));
			miscMenu.AddSubItem(new GobberMenuItem("Bug", platformMenu.Root));
			miscMenu.AddSubItem(new GobberMenuItem("EndTrigger", platformMenu.Root));
			miscMenu.AddSubItem(new GobberMenuItem("StarButton", platformMenu.Root));
			miscMenu.AddSubItem(new GobberMenuItem("StarGroupeButton", platformMenu.Root));
			miscMenu.AddSubItem(new GobberMenuItem("Rail", platformMenu.Root));
			miscMenu.HideSudMenu();
			
			CreatePlatformOptionsMenu();
			
			CreatePlatformDecorationsMenu();
			
			CreatePlatformColorsMenu();
			
			CreateHookColorMenu();
		}

		SetMenuItemsPosition();
	}
	
	void CreatePlatformColorsMenu ()
	{
		// This menu shares the name "Colors" with the hook color menu, so both top buttons load
		// the same material and use the callback "ColorsClicked". Their items with matching names
		// also share callbacks, such as "Colors_GreyClicked".
		mPlatformColors = new GobberMenuItem("Colors", gameObject);
		
		mPlatformColors.AddSubItem(new GobberMenuItem("Colors/Grey", mPlatformColors.Root));
		mPlatformColors.AddSubItem(new GobberMenuItem("Colors/Blue", mPlatformColors.Root));
		mPlatformColors.AddSubItem(new GobberMenuItem("Colors/Purple", mPlatformColors.Root));
		mPlatformColors.AddSubItem(new GobberMenuItem("Colors/Yellow", mPlatformColors.Root));
		mPlatformColors.AddSubItem(new GobberMenuItem("Colors/Green", mPlatformColors.Root));
		mPlatformColors.AddSubItem(new GobberMenuItem("Colors/Orange", mPlatformColors.Root));
		mPlatformColors.AddSubItem(new GobberMenuItem("Colors/Red", mPlatformColors.Root));
		mPlatformColors.AddSubItem(new GobberMenuItem("Colors/White", mPlatformColors.Root));
		
		mPlatformColors.Hide();
		mPlatformColors.HideSudMenu();
	}
	
	void CreatePlatformOptionsMenu ()
	{
		mPlatformOptions = new GobberMenuItem("PlatformOptions", gameObject);
		
		mPlatformOptions.AddSubItem(new GobberMenuItem("PlatformOptions/Anchor", mPlatformOptions.Root));
		mPlatformOptions.AddSubItem(new GobberMenuItem("PlatformOptions/NoAnchor", mPlatformOptions.Root));
		mPlatformOptions.AddSubItem(new GobberMenuItem("PlatformOptions/DeflectTopLeft", mPlatformOptions.Root));
		mPlatformOptions.AddSubItem(new GobberMenuItem("PlatformOptions/DeflectTopRight", mPlatformOptions.Root));
		mPlatformOptions.AddSubItem(new GobberMenuItem("PlatformOptions/NoDeflect", mPlatformOptions.Root));
		
		mPlatformOptions.Hide();
		mPlatformOptions.HideSudMenu();
	}
	
	void CreatePlatformDecorationsMenu()
	{
		mPlatformDecorations = new GobberMenuItem("PlatformDecorations", gameObject);
		
		mPlatformDecorations.AddSubItem(new GobberMenuItem("PlatformDecorations/Grass", mPlatformDecorations.Root));
		mPlatformDecorations.AddSubItem(new GobberMenuItem("PlatformDecorations/Ground", mPlatformDecorations.Root));
		mPlatformDecorations.AddSubItem(new GobberMenuItem("PlatformDecorations/Wall", mPlatformDecorations.Root));
		mPlatformDecorations.AddSubItem(new GobberMenuItem("PlatformDecorations/Ceiling", mPlatformDecorations.Root));
		mPlatformDecorations.AddSubItem(new GobberMenuItem("PlatformDecorations/None", mPlatformDecorations.Root));
		
		mPlatformDecorations.Hide();
		mPlatformDecorations.HideSudMenu();
	}
	
	/// <summary>
	/// Nothing changes when the object has no PlatformBaseElement. Buttons are toggled through
	/// GameObject.active rather than moved, so the context menu shows only the options that would
	/// change the platform.
	/// </summary>
	public void UpdatePlatformOptions(GameObject SelectedPlatform)
	{
		PlatformBaseElement platform = SelectedPlatform.GetComponent<PlatformBaseElement>();
		
		if(platform != null)
		{
			// An anchorable platform offers NoAnchor and a non-anchorable one offers Anchor, so
			// only the opposite of the current state is shown.
			if(platform.myElementIsAnchorable)
			{
				mPlatformOptions.GetSubItem("PlatformOptions/Anchor").active = false;
				mPlatformOptions.GetSubItem("PlatformOptions/NoAnchor").active = true;
			}
			else
			{
				mPlatformOptions.GetSubItem("PlatformOptions/Anchor").active = true;
				mPlatformOptions.GetSubItem("PlatformOptions/NoAnchor").active = false;
			}
			
			if( platform is TriangleElement )
			{
				TriangleElement triangle = platform as TriangleElement;

				// Each branch hides the option matching the current corner state and shows the
				// other two. For a TopLeft triangle, DeflectTopRight and NoDeflect stay visible.
				if(triangle.IsTopCornerTriangle == TriangleElement.CornerTriangle.Nope)
				{
					mPlatformOptions.GetSubItem("PlatformOptions/DeflectTopLeft").active = true;
					mPlatformOptions.GetSubItem("PlatformOptions/DeflectTopRight").active = true;
					mPlatformOptions.GetSubItem("PlatformOptions/NoDeflect").active = false;
				}
				else if(triangle.IsTopCornerTriangle == TriangleElement.CornerTriangle.TopLeft)
				{
					mPlatformOptions.GetSubItem("PlatformOptions/DeflectTopLeft").active = false;
					mPlatformOptions.GetSubItem("PlatformOptions/DeflectTopRight").active = true;
					mPlatformOptions.GetSubItem("PlatformOptions/NoDeflect").active = true;
				}
				else if(triangle.IsTopCornerTriangle == TriangleElement.CornerTriangle.TopRight)
				{
					mPlatformOptions.GetSubItem("PlatformOptions/DeflectTopLeft").active = true;
					mPlatformOptions.GetSubItem("PlatformOptions/DeflectTopRight").active = false;
					mPlatformOptions.GetSubItem("PlatformOptions/NoDeflect").active = true;
				}
			}
			else
			{
				// Non-triangle platforms get all three deflect options hidden.
				mPlatformOptions.GetSubItem("PlatformOptions/DeflectTopLeft").active = false;
				mPlatformOptions.GetSubItem("PlatformOptions/DeflectTopRight").active = false;
				mPlatformOptions.GetSubItem("PlatformOptions/NoDeflect").active = false;
			}
		}
	}
	
	void CreateHookColorMenu()
	{
		mHookColors = new GobberMenuItem("Colors", gameObject);
		
		mHookColors.AddSubItem(new GobberMenuItem("Colors/Grey", mHookColors.Root));
		mHookColors.AddSubItem(new GobberMenuItem("Colors/Blue", mHookColors.Root));
		mHookColors.AddSubItem(new GobberMenuItem("Colors/Red", mHookColors.Root));
		mHookColors.AddSubItem(new GobberMenuItem("Colors/Yellow", mHookColors.Root));
		mHookColors.AddSubItem(new GobberMenuItem("Colors/Orange", mHookColors.Root));
		mHookColors.AddSubItem(new GobberMenuItem("Colors/Green", mHookColors.Root));
		mHookColors.AddSubItem(new GobberMenuItem("Colors/Purple", mHookColors.Root));
		
		mHookColors.Hide();
		mHookColors.HideSudMenu();
	}
	
	/// <summary>
	/// Categories start at viewport x 0.9, y 0.1 and step left by 0.085, so the three sit at x 0.9,
	/// 0.815 and 0.73.
	/// </summary>
	void SetMenuItemsPosition ()
	{
		float xpos = 0.9f;
		foreach( GobberMenuItem category in mMenu)
		{
			category.SetPosition(new Vector2(xpos, 0.1f));
			xpos -= 0.085f;
		}
	}
	
	/// <summary>
	/// Every category button is hidden, and the items of the category whose name matches are laid
	/// out from x 0.9 leftward in steps of 0.085. Legumes' nine items run from 0.9 down to 0.22. A
	/// name with no match hides the category row and shows nothing in its place.
	/// </summary>
	public void ShowSubMenu(string name)
	{
		mCurrentMenu = name;
		foreach( GobberMenuItem category in mMenu)
		{
			category.Hide();
			if( category.Name == name )
			{
				category.ShowSudMenu(0.9f, 0.1f, 0.085f, true);
			}
		}
	}
	
	/// <summary>
	/// Hides the open category's items, clears CurrentMenu and puts the category row back.
	/// </summary>
	public void BackOneLevel()
	{
		foreach( GobberMenuItem category in mMenu)
		{
			if( category.Name == mCurrentMenu )
			{
				category.HideSudMenu();
			}
		}
		
		mCurrentMenu = string.Empty;
		SetMenuItemsPosition();
	}
}
