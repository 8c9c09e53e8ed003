/*
 * Base class for placeable level elements: it saves and loads each element as lines of text, keeps
 * an optional tutorial owner, and remembers the spawn position so the element can be reset. The
 * static methods handle the shared lines (name, then x, y, z), and the virtual pair handles the
 * tutorial owner, so both must read lines in the same order they were written. Start registers the
 * element and caches its transform, and Reset depends on that cache. Subclasses fill in
 * registration, sprite setup and per-frame hooks.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public abstract class BaseElement : MonoBehaviour
{
	/// <summary>
	/// Cached in Start; Reset uses it, so Reset must not run before Start.
	/// </summary>
	protected Transform mTransform;
	/// <summary>
	/// Position captured in Start, after any loading has moved the object; Reset returns the
	/// element here.
	/// </summary>
	protected Vector3 mInitPosition = Vector3.zero;
	/// <summary>
	/// -1 means no tutorial owner; any other value is an ID passed to the GameController in
	/// Initialize.
	/// </summary>
	protected int mTutoOwner = -1;
	
	#region Accessors
	public Vector3 InitPosition
	{
		get{return mInitPosition;}
	}
	#endregion
	
	public abstract void RegisterElement();
	
	#region Data Serialization
	/// <summary>
	/// Writes four lines: the name, then x, y and z. Each float goes through decimal, which keeps
	/// at most 7 significant digits, so 1.2345678f is written as "1.234568".
	/// </summary>
	public static void SerializeBaseComponentData(TextWriter writer, GameObject GameObject)
	{
		writer.WriteLine(GameObject.name);
		writer.WriteLine(((decimal)GameObject.transform.position.x).ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(((decimal)GameObject.transform.position.y).ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(((decimal)GameObject.transform.position.z).ToString(CultureInfo.InvariantCulture));
	}
	
	public static void DeserializeBaseComponentData(TextReader reader, GameObject GameObject)
	{
		// Levels older than version 17 rename an object whose name contains "Cube01" or one of the
		// four triangle-corner names to that exact name and throw away the stored name line. Any
		// other object takes the stored line as its name. Each branch still reads exactly one
		// line, so the x, y, z reads that follow stay aligned.
		if(DataLoader.GetOrCreateParamObject().mCurrentLevelVersion < 17)
		{
			if(GameObject.name.Contains("Cube01"))
			{
				GameObject.name = "Cube01";
				reader.ReadLine();
			}
			else if(GameObject.name.Contains("Triangle"))
			{
				if(GameObject.name.Contains("TriangleBottomRight"))
				{
					GameObject.name = "TriangleBottomRight";
					reader.ReadLine();
				}
				else if(GameObject.name.Contains("TriangleBottomLeft"))
				{
					GameObject.name = "TriangleBottomLeft";
					reader.ReadLine();
				}
				else if(GameObject.name.Contains("TriangleTopRight"))
				{
					GameObject.name = "TriangleTopRight";
					reader.ReadLine();
				}
				else if(GameObject.name.Contains("TriangleTopLeft"))
				{
					GameObject.name = "TriangleTopLeft";
					reader.ReadLine();
				}
				else
				{
					GameObject.name = reader.ReadLine();
				}
			}
			else
			{
				GameObject.name = reader.ReadLine();
			}
		}
		else
		{
			GameObject.name = reader.ReadLine();
		}
		// Numbers are written and read in the invariant culture, whatever the device's.
		decimal positionX = decimal.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
		decimal positionY = decimal.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
		decimal positionZ = decimal.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
		// Decimal to float narrows the parsed value back to the precision the position was written
		// with.
		GameObject.transform.position = new Vector3((float)positionX, (float)positionY, (float)positionZ);
	}
	#endregion
	
	#region Properties
	public void SetTutorialOwner(int OwnerID)
	{
		mTutoOwner = OwnerID;
	}
	#endregion
	
	#region MonoBehaviour methods
	public virtual void Initialize()
	{
		// If the GameController refuses the tutorial registration, the owner is cleared to -1 so
		// the element acts as if it has none.
		if((mTutoOwner != -1) && !GameController.Instance.SetTutorialElement(mTutoOwner, this))
		{
			mTutoOwner = -1;
		}
	}
	
	public virtual void SetCreateValues()
	{
	}
	
	public virtual bool IsUpdatable()
	{
		return (false);	
	}
	
	public virtual bool IsLateUpdatable()
	{
		return (false);	
	}
	
	public virtual void Start()
	{
		RegisterElement();
		
		mTransform = gameObject.transform;
		mInitPosition = mTransform.position;
	}
	
	public virtual void UpdateElement()
	{
	}
	
	public virtual void LateUpdateElement()
	{
	}

	public virtual void SerializeComponentData(TextWriter writer)
	{
		// This line is only read back when the level version is 9 or higher (see
		// DeserializeComponentData).
		writer.WriteLine(mTutoOwner);
	}
	
	public virtual void DeserializeComponentData(TextReader reader)
	{
		ParamsObject _paramObject = DataLoader.GetOrCreateParamObject();
		if(_paramObject.mCurrentLevelVersion >= 9)
		{
			// Older levels have no owner line, so nothing is read and mTutoOwner stays at its
			// current value, -1 by default.
			mTutoOwner = int.Parse(reader.ReadLine());
		}
	}
	
	public virtual void Clone(BaseElement elem)
	{
	}
	#endregion
	
	#region Element Properties
	public virtual void HighLightElement()
	{
	}
	
	public virtual void UnselectElement()
	{
	}
	
	public virtual void Reset()
	{
		mTransform.position = mInitPosition;
		SetSpritesPosition(true);
	}
	
	public virtual void DeleteElement()
	{
	}
	#endregion
	
	#region Specially affected by Player's scale behaviour
	/// <summary>
	/// Order matters: sprites are set up first, then placed at their initial positions.
	/// </summary>
	public void InitSprites()
	{
		SetupSprites();
		SetSpritesPosition(true);
	}
	
	protected virtual void SetSpritesPosition(bool AtInit)
	{
	}
	
	protected virtual void SetupSprites()
	{
	}
	#endregion
	
	#region Animated Element Interface
	public virtual void ActivateExternallyRenderer(bool Activate)
	{
	}
	
	public virtual void MoveSprites()
	{
		SetSpritesPosition(true);
	}
	#endregion
}
