/*
 * Each Update, including in edit mode but not while ProjectConfig.isBuilding is set, binds the
 * OTSprite to the named container once it is ready, picks its frame by name, then sizes it
 * pixel-perfect or, in play mode only, places it. Placing with ForceLocalPositionToZero takes two
 * Update calls: the first sets IsWaitingToSetLocalPosToZero, the second moves the sprite and
 * disables the component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteSetter : MonoBehaviour
{
	public OTSprite mySpriteToSet;
	public string mySpriteContainerName = string.Empty;
	public string mySpriteName = string.Empty;
	
	public bool		ForcePixelPerfect						= false;
	public bool		ForceLocalPositionToZero				= true;
	public bool		IsContinuousPixelPerfectUpdate			= true;
	
	private bool IsWaitingToSetLocalPosToZero = false;
	
	public void Update()
	{
		if(ProjectConfig.isBuilding == true)
			return;
		
		if(IsWaitingToSetLocalPosToZero)
		{			
			mySpriteToSet.SetLogicalPosition(true, transform.position);
			// z adds small position offsets to depth; for example, depth 0 at position (5, 20)
			// gives 0 + 0.02 + 0.0005 = 0.0205.
			mySpriteToSet.transform.localPosition = new Vector3(0,0, mySpriteToSet.depth + (transform.position.y / 1000) + (transform.position.x / 10000));

			mySpriteToSet.SetMinMaxWithRendererBounds();
			// Disabling stops later Update calls, so placement runs once.
			enabled = false;
		}
		else if(mySpriteToSet != null && mySpriteContainerName.Length > 0)
		{
			OTContainer spriteContainer = OT.ContainerByName(mySpriteContainerName);
			if(spriteContainer != null && spriteContainer.isReady)
			{
				mySpriteToSet.spriteContainer = spriteContainer;
			
				// An empty name is filled from the sprite's current frameIndex, and later frames
				// then look up the frame by that name.
				if(mySpriteName.Length == 0)
				{
					OTContainer.Frame frame = spriteContainer.GetFrame(mySpriteToSet.frameIndex);
					mySpriteName = frame.name;
				}
						
				if(mySpriteName.Length > 0)
				{
					if(mySpriteToSet.spriteContainer != spriteContainer)
					{
						mySpriteToSet.spriteContainer = spriteContainer;
					}
					else
					{
						mySpriteToSet.frameIndex = mySpriteToSet.spriteContainer.GetFrameIndex(mySpriteName);
	
						if(ForcePixelPerfect)
						{
							mySpriteToSet.transform.localPosition = new Vector3(0,0,0);
							mySpriteToSet.transform.localScale = spriteContainer.GetFrame(mySpriteToSet.frameIndex).size;
							mySpriteToSet.size = mySpriteToSet.spriteContainer.GetFrame(mySpriteToSet.frameIndex).size;
							
							// With continuous updates off, the pixel-perfect sizing runs once in
							// play mode but keeps repeating in edit mode.
							if(IsContinuousPixelPerfectUpdate == false && Application.isPlaying)
							{
								enabled = false;
							}
						}
						else
						{
							if(Application.isPlaying)
							{
								if(ForceLocalPositionToZero == true)
								{
									IsWaitingToSetLocalPosToZero = true;
								}
								else
								{
									// Subtracting posDelta from this position gives back the
									// sprite's own world position.
									Vector3 posDelta = transform.position - mySpriteToSet.gameObject.transform.position;
							
									mySpriteToSet.SetLogicalPosition(true, transform.position - posDelta);
									mySpriteToSet.SetMinMaxWithRendererBounds();
									
									if(Application.isPlaying)
									{
										enabled = false;
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
