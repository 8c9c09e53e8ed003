/*
 * Groups several StarElements so they are collected layer by layer. Each UpdateElement checks
 * whether any member is still on the group's current layer; when none is, the group layer advances
 * and every member is re-enabled, which fades it back in. When every member's GameObject is
 * inactive, the group deactivates itself. Member UIDs come from level data. InitStarArray sizes
 * the member array from those UIDs, so it must follow deserialization, and AddStarToArray then
 * fills the slots in order.
 */
using UnityEngine;
using System.IO;

public class StarGroupeElement : BaseElement
{
	public StarElement[] myStarElements;							// Star elements

	private int[] mLinkedStarUID;									// Linked star unique id
	private int mStarCount;											// Star count
	private int mCurrentID;										// Current ID

	private StarElement.StarLayer mCurrentGroupeLayer;

    public override void RegisterElement()
    {
        GameController.Instance.RegisterElementScript<StarGroupeElement>(ElementType.StarGroupeElement, this, gameObject.GetInstanceID());
    }

    public override bool IsUpdatable()
    {
		return true;
    }

	public override void SerializeComponentData(System.IO.TextWriter writer)
	{
		base.SerializeComponentData(writer);

		// Discard star groupe element
		writer.WriteLine("<StarGroupeElement>");
		// Counts only non-null members, so this count matches the number of UID lines written by
		// the loop below.
		writer.WriteLine(GetArrayLength());

		// Iterate through my star elements
		foreach(StarElement SE in myStarElements)
		{
			if(SE != null)
			{
				writer.WriteLine(SE.GetUID());
			}
		}

		// End star groupe elelement
		writer.WriteLine("</StarGroupeElement>");	
	}
	
	public override void DeserializeComponentData(System.IO.TextReader reader)
	{
		base.DeserializeComponentData(reader);
		
		// Discard star groupe element
		reader.ReadLine();
		// This block is read with no version check: the count comes first, then exactly that many
		// UID lines.
		mStarCount = int.Parse(reader.ReadLine());
		
		mLinkedStarUID = new int[mStarCount];

		// Iterate through my star elements
		for(int i = 0; i < mStarCount; i++)
		{
			mLinkedStarUID[i] = int.Parse(reader.ReadLine());
		}
		
		// End star groupe elelement
		reader.ReadLine();		
	}	

	private int GetArrayLength()
	{
		int ArrayLength = 0;
	
		for(int i = 0; i < myStarElements.Length; i++)
		{
			if(myStarElements[i] != null)
			{
				ArrayLength++;
			}
		}
		
		return ArrayLength;
	}

	public override void Reset()
	{
		base.Reset();
		
		mCurrentGroupeLayer = StarElement.StarLayer.Layer1;
		
		gameObject.SetActiveRecursively(true);
	}

    public override void UpdateElement()
    {
		// IsLayerCompleted advances mCurrentGroupeLayer whenever it returns true. Example: with
		// the group on Layer1 and all members on Layer2, it returns true, the group moves to
		// Layer2, and every star starts its fade.
		if (IsLayerCompleted())
		{
			foreach(StarElement SE in myStarElements)
			{
				SE.SetEnable(true);
			}
		}
		
		if(IsAllLayerCompleted())
		{
			gameObject.SetActiveRecursively(false);
		}
    }
	
	public bool ContainsStar(int starUID)
	{
		foreach(int StarUID in mLinkedStarUID)
		{
			if(StarUID == starUID)
			{
				return true;
			}
		}

		return false;
	}
	
	public void InitStarArray()
	{
		myStarElements = new StarElement[mLinkedStarUID.Length];
		mCurrentID = 0;
	}
	
	public void AddStarToArray(StarElement starElement)
	{
		myStarElements[mCurrentID] = starElement;
		starElement.SetInAGroupe();
		
		mCurrentID++;
	}
	
	public bool IsLayerCompleted()
	{
		foreach(StarElement SE in myStarElements)
		{
			if(mCurrentGroupeLayer == SE.GetCurrentStarLayer())
			{
				return false;
			}
		}
		
		// Advances to the next enum value, so the next check looks for members still on that
		// layer.
		mCurrentGroupeLayer++;
		return true;
	}
	
	public bool IsAllLayerCompleted()
	{
		foreach(StarElement SE in myStarElements)
		{
			// Ungrouped and final-layer collections deactivate a star, so the group finishes only
			// when every member has gone.
			if(SE.active)
			{
				return false;
			}
		}
		
		return true;
	}
	
	public int GetStarCount()
	{
		return mStarCount;
	}
}
