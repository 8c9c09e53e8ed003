/*
 * Starts the AdMob binding, creates a smart banner at the origin for the chosen orientation, then
 * destroys its own game object.
 */
using UnityEngine;

public class AdMobAdapter : MonoBehaviour
{
	public bool isLandscape = true;
	
	public string publisherId = "YOUR_ADMOB_PUBLISHER_ID";
	
	void Start()
	{
		AdMobBinding.init( publisherId );
		
		if( isLandscape )
			AdMobBinding.createBanner( AdMobBannerType.SmartBannerLandscape, 0.0f, 0.0f );			
		else
			AdMobBinding.createBanner( AdMobBannerType.SmartBannerPortrait, 0.0f, 0.0f );
		
		Destroy( gameObject );
	}

}
