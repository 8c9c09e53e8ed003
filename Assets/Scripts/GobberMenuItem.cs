/*
 * Wraps one level-editor button: the constructor creates a GameObject with a SimpleButton whose
 * material and callback name both come from the item's name. Each item also keeps a list of child
 * items. Positions are given in viewport coordinates of the "Level Designer Camera" and turned
 * into world points. Hiding places a button at viewport y -1, below the visible area.
 */
using UnityEngine;
using System.Collections.Generic;

public class GobberMenuItem
{
	private GameObject mButtonObj = null;
	private GameObject mRoot = null;
	private SimpleButton mButtonBHV = null;
	private List<GobberMenuItem> mSubItems = new List<GobberMenuItem>();
	
	/// <summary>
	/// root becomes the new button's parent, and the camera named "Level Designer Camera" must
	/// already exist, since CreateButton looks it up by that name.
	/// </summary>
	public GobberMenuItem(string name, GameObject root)
	{
		mRoot = root;
		CreateButton(name);
	}
	
	public string Name
	{
		get { return mButtonObj.name; }
	}
	
	/// <summary>
	/// Returns the parent passed in, not the button itself, so sub-items built with it become
	/// siblings of this button.
	/// </summary>
	public GameObject Root
	{
		get { return mRoot; }
	}
	
	public void AddSubItem(GobberMenuItem item)
	{
		mSubItems.Add(item);
	}
	
	
	public GameObject GetSubItem(string Name)
	{
		foreach( GobberMenuItem subItem in mSubItems)
		{
			if(subItem.Name == Name)
			{
				return (subItem.mButtonObj);
			}
		}
		return (null);
	}
	
	
	public void HideSudMenu()
	{
		foreach( GobberMenuItem subItem in mSubItems)
		{
			subItem.SetPosition(new Vector3(0.9f, -1.0f, 0.0f));
		}
	}
	
	public void ShowSudMenu(float startX, float startY, float increment, bool LeftToRight)
	{
		float xpos = startX;
		foreach( GobberMenuItem subItem in mSubItems)
		{
			subItem.SetPosition(new Vector2(xpos, startY));
			if( LeftToRight )
			{
				xpos -= increment;
			}
			else
			{
				xpos += increment;
			}
		}
	}
	
	public void Hide()
	{
		SetPosition(new Vector3(0.9f, -1.0f, 0.0f));
	}
	
	public void SetPosition(Vector2 pos)
	{
		Vector2 newPos = mButtonBHV.ActiveCamera.ViewportToWorldPoint(new Vector3(pos.x, pos.y, 0.0f));
		
		mButtonObj.transform.position = newPos;
	}
	
	void CreateButton(string name)
	{
		mButtonObj = new GameObject(name);
		if( mRoot != null )
			mButtonObj.transform.parent = mRoot.transform;
		
		mButtonBHV = mButtonObj.AddComponent<SimpleButton>();
		
		mButtonBHV.NormalTextureTablet = (Material)Resources.Load("LevelEditor/Graphics/"+name);
		mButtonBHV.PushedTextureTablet = mButtonBHV.NormalTextureTablet;
		// A name such as "Colors/Grey" yields the callback "Colors_GreyClicked".
		mButtonBHV.Callback = name.Replace('/', '_') +"Clicked";
		mButtonBHV.ActiveCamera = GameObject.Find("Level Designer Camera").GetComponent<Camera>();
	}
}
