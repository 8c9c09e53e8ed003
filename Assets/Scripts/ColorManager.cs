/*
 * Keeps a singleton registry of color-sensitive clients, forwards color activate and deactivate
 * calls to each of them, and swaps the main texture of one registered material. Start launches a
 * coroutine that blends each ordered pair of distinct color textures under each of four masks. The
 * results go into a 6x6x4 array indexed [from, to, mask]. SetTextureColorInBetween reads that
 * array for ratios below one, so it depends on the build having run; myIsTexturesReady turns true
 * once it finishes. Reset drops the material and every client.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class ColorManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so Instance is null until some instance has woken, and each later Awake
	/// replaces it.
	/// </summary>
	private static ColorManager mInstance = null;

	[HideInInspector]
	[SerializeField]
	private List<ColorSensitive> mClientList = new List<ColorSensitive>();

	[SerializeField]
	[HideInInspector]
	private Texture2D[,,] myResultTextures = new Texture2D[6,6,4];//[m,n] it's the texture when you go from m to n
	public Texture2D[] myCameleonTextures = new Texture2D[6];
	public Texture2D[] myCameleonMasks = new Texture2D[4];
	/// <summary>
	/// Counter iterations allowed between yields; because the check is a strict greater-than, a
	/// value of 5 yields once every 6 inner iterations, including the skipped equal pairs.
	/// </summary>
	public int myTextureBuildByCoroutineIteration = 5;
	public bool myIsTexturesReady;
	[HideInInspector]
	[SerializeField]
	private float mTextureBuildTime;
	[HideInInspector]
	[SerializeField]
	private int mTextureBuildThisIteration;

	[SerializeField]
	[HideInInspector]
	private Material mMaterialToApplyColor;

	
	public void	Awake()
	{
		mInstance = this;	
	}
	
	public void	Start()
	{
		myIsTexturesReady = false;
		mTextureBuildTime = Time.realtimeSinceStartup;
		StartCoroutine("BuildTexturesASynch");
	}

	public void SetPlayerMaterial(Material Mat)
	{
		mMaterialToApplyColor = Mat;
	}



	public static ColorManager Instance
	{
		get{ return mInstance; }
	}

    public void Reset()
    {
        mMaterialToApplyColor = null;
        mClientList.Clear();
    }


	public void AddClient(ColorSensitive Client)
	{
		// Adding a client that is already listed does nothing, so each client receives every
		// broadcast only once.
		if(!mClientList.Contains(Client))
		{
			mClientList.Add(Client);
		}
	}

	public void RemoveClient(ColorSensitive Client)
	{
		if(mClientList.Contains(Client))
		{
			mClientList.Remove(Client);
		}
	}
	
	public void ActiveElementsOfColor(CameleonColor NewColor)
	{
		foreach(ColorSensitive client in mClientList)
		{
			client.ActiveElementsOfColor(NewColor);
		}
	}
	public void DesactiveElementsOfNotColor(CameleonColor NewColor)
	{
		foreach(ColorSensitive client in mClientList)
		{
			client.DesactiveElementsOfNotColor(NewColor);
		}
	}

	public void SetTextureColor(CameleonColor Color)
	{
		if(mMaterialToApplyColor != null)
			mMaterialToApplyColor.SetTexture("_MainTex", myCameleonTextures[(int)Color]);
	}

	public void SetTextureColorInBetween(CameleonColor From, CameleonColor To, float ratio)
	{
		if(mMaterialToApplyColor != null)
		{
			if(ratio < 1)
			{
				// Picks the nearest precomputed mask step; with four masks, a ratio of 0.4 gives
				// round(1.2)=1 and 0.9 gives round(2.7)=3.
				int index = Mathf.RoundToInt(ratio*(myCameleonMasks.Length-1));
				mMaterialToApplyColor.SetTexture("_MainTex", myResultTextures[(int)From,(int)To,index]);
			}
			else
			{
				mMaterialToApplyColor.SetTexture("_MainTex", myCameleonTextures[(int)To]);
			}
		}
	}
	public  IEnumerator BuildTexturesASynch()
	{
		Color[][] maskPixels = new Color[4][];
		maskPixels[0] = myCameleonMasks[0].GetPixels();
		maskPixels[1] = myCameleonMasks[1].GetPixels();
		maskPixels[2] = myCameleonMasks[2].GetPixels();
		maskPixels[3] = myCameleonMasks[3].GetPixels();

		//WE GOT *4 OPTIMIZATION HERE SINCE THE MASK IS 1 CHANEL OVER 4X THE SIZE OF THE OTHER TEXTURE YOU WE COULD ACTUALLY DIVIDE BY 2 HERE BUT THIS WOULD
		//ALSO RESULT USING 4 TIMES THE MEMORY. BUT THANKS TO THIS YOU CAN CHANGE THE SIZE OF THE CAMELEON TEXTURES WITHOUT CHANGING THE GAME
		int pixelWidth = myCameleonMasks[0].width >> 2;
		int pixelHeight = myCameleonMasks[0].height >> 2;

		int pixelSize = pixelWidth*pixelHeight;
		Color[][] texturePixels = new Color[6][]; 
		texturePixels[1] = myCameleonTextures[1].GetPixels();
		texturePixels[0] = myCameleonTextures[0].GetPixels();
		texturePixels[2] = myCameleonTextures[2].GetPixels();
		texturePixels[3] = myCameleonTextures[3].GetPixels();
		texturePixels[4] = myCameleonTextures[4].GetPixels();
		texturePixels[5] = myCameleonTextures[5].GetPixels();
		// One buffer is reused for every pair, and it is overwritten only after SetPixels has
		// consumed the previous pair's pixels.
		Color[] resultpixels = new Color[pixelSize];

		for(int maskIndex = 0; maskIndex < 4; ++maskIndex)
		{
			Color[] currentMaskPixels = maskPixels[maskIndex];
			for(int fromIndex = 0; fromIndex < 6 ; ++fromIndex)
			{
				Color[] currentFromPixels = texturePixels[fromIndex];
				for(int toIndex = 0; toIndex < 6 ; ++toIndex)
				{
					if(fromIndex != toIndex)
					{
						myResultTextures[fromIndex,toIndex,maskIndex] = new Texture2D(pixelWidth, pixelHeight, TextureFormat.RGB24,false);
						Color[] currentToPixels = texturePixels[toIndex];
						
						for(int y = 0 ; y < pixelHeight ; ++y)
						{
							for(int x = 0 ; x < pixelWidth ; ++x)
							{
								int resultIndex = x + y*pixelWidth;
								// Maps the result pixel to source pixel (4x, 4y) in rows
								// 4*pixelWidth long, e.g. width 128, x=1, y=1 gives 4+4*512=2052;
								// the color textures must share the mask layout.
								int currentIndex  = (x << 2) + ((y << 2) * (pixelWidth << 2));
								// Mask alpha 1 keeps the from color, and alpha 0 gives the to
								// color.
								resultpixels[resultIndex] = Color.Lerp(currentFromPixels[currentIndex], currentToPixels[currentIndex],1f-(currentMaskPixels[currentIndex].a));
							}
				 		}
						myResultTextures[fromIndex,toIndex,maskIndex].SetPixels(resultpixels);
						myResultTextures[fromIndex,toIndex,maskIndex].Apply();
					}

					mTextureBuildThisIteration++;

					// Outside the editor only, the loop collects garbage and waits a frame; inside
					// the editor, the whole build finishes in one frame.
					if(mTextureBuildThisIteration > myTextureBuildByCoroutineIteration && !Application.isEditor)
					{
						mTextureBuildThisIteration = 0;
						System.GC.Collect();
						yield return null;
					}
				}
			}
		}
		myIsTexturesReady = true;
		if(ProjectConfig.IsDebugActive)
			Debug.Log("Texture build took: "+(Time.realtimeSinceStartup-mTextureBuildTime));
		yield break;
	}

	/// <summary>
	/// Does the same blend at full mask resolution with flat indices and no intermediate yields, so
	/// the color textures must have as many pixels as the masks.
	/// </summary>
	public  IEnumerator BuildTexturesSynch()
	{
		Color[][] maskPixels = new Color[4][];
		maskPixels[0] = myCameleonMasks[0].GetPixels();
		maskPixels[1] = myCameleonMasks[1].GetPixels();
		maskPixels[2] = myCameleonMasks[2].GetPixels();
		maskPixels[3] = myCameleonMasks[3].GetPixels();


		int pixelWidth = myCameleonMasks[0].width;
		int pixelHeight = myCameleonMasks[0].height;
		int pixelSize = pixelWidth*pixelHeight;
		Color[][] texturePixels = new Color[6][];
		texturePixels[1] = myCameleonTextures[1].GetPixels();
		texturePixels[0] = myCameleonTextures[0].GetPixels();
		texturePixels[2] = myCameleonTextures[2].GetPixels();
		texturePixels[3] = myCameleonTextures[3].GetPixels();
		texturePixels[4] = myCameleonTextures[4].GetPixels();
		texturePixels[5] = myCameleonTextures[5].GetPixels();
		Color[] resultpixels = new Color[pixelSize];

		for(int maskIndex = 0; maskIndex < 4; ++maskIndex)
		{
			Color[] currentMaskPixels = maskPixels[maskIndex];
			for(int fromIndex = 0; fromIndex < 6 ; ++fromIndex)
			{
				Color[] currentFromPixels = texturePixels[fromIndex];
				for(int toIndex = 0; toIndex < 6 ; ++toIndex)
				{
					if(fromIndex == toIndex)
						continue;
					myResultTextures[fromIndex,toIndex,maskIndex] = new Texture2D(pixelWidth, pixelHeight, TextureFormat.RGB24,false);
					Color[] currentToPixels = texturePixels[toIndex];
					
					for( int i = 0 ; i < pixelSize ; ++i )
					{
						resultpixels[i] = Color.Lerp(currentFromPixels[i], currentToPixels[i],1f-currentMaskPixels[i].a);
					}
					myResultTextures[fromIndex,toIndex,maskIndex].SetPixels(resultpixels);
					myResultTextures[fromIndex,toIndex,maskIndex].Apply();
				}
			}
		}
		
		myIsTexturesReady = true;
		// The only yield comes after all textures are built and the ready flag is set.
		yield return null;
	}
}
