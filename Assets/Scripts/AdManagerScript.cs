/*
 * Keeps one scene-persistent object that shows, hides and refreshes an AdMob banner on Android,
 * and the static ShowAd, HideAd and RefreshAd forward to that object. Awake keeps the first
 * instance, starts the plugin with the Android publisher ID and test devices, reads the screen
 * density and may show a banner at once. ShowAdImpl picks a banner size from the screen size and
 * places the banner using the two position enums plus an offset. IsBannerActive lets a resume
 * create the banner again. The static calls need Awake to have set the instance first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AdManagerScript : MonoBehaviour, DebugGUI.Element
{
	static AdManagerScript _instance;

	bool IsBannerActive;
	
	public bool showAdOnLoad = true;
	
	public string AndroidPublisherID;
	public AdMobAndroidAd androidTabletBannerType = AdMobAndroidAd.tablet300x250;
	
	public string iPhonePublisherID;
	public string iPadPublisherID;
	public AdMobBannerType iPadBannerType = AdMobBannerType.iPad_728x90;

	public List<string> androidTestDevices;

	public VerticalPosition verticalPosition;
	public enum VerticalPosition
	{
		Top,
		Center,
		Bottom
	}
	public HorizontalPosition horizontalPosition = HorizontalPosition.Center;
	public enum HorizontalPosition
	{
		Left,
		Center,
		Right
	}
	public Vector2 adOffset = Vector2.zero;
	
	private float screenDensity;
	
	/// <summary>
	/// Banner sizes by type, which ShowAdImpl multiplies by screenDensity; a tablet type missing
	/// from this table makes the lookup there throw.
	/// </summary>
	static readonly IDictionary<AdMobAndroidAd, Vector2> androidBannerSize;
	static AdManagerScript()
	{
		var d = new Dictionary<AdMobAndroidAd, Vector2>();
		
		d.Add( AdMobAndroidAd.phone320x50, new Vector2(320, 50) );
		d.Add( AdMobAndroidAd.tablet300x250, new Vector2(300, 250) );
		d.Add( AdMobAndroidAd.tablet468x60, new Vector2(468, 60) );
		d.Add( AdMobAndroidAd.tablet728x90, new Vector2(728, 90) );

		androidBannerSize = d;
	}

	public string PublisherID {
		get { return AndroidPublisherID; }
	}

	public void Awake ()
	{
		// The scene loaded again brings a copy: the first instance stays.
		if( _instance != null && _instance != this )
		{
			Destroy( gameObject );
			return;
		}

		DontDestroyOnLoad( gameObject );

		_instance = this;

		AdMobAndroid.init( PublisherID );
		AdMobAndroid.setTestDevices( androidTestDevices.ToArray() );
		screenDensity = AdMobAndroid.getScreenDensity();

		if( showAdOnLoad )
			ShowAd();
	}
	
	/// <summary>
	/// Only on resume, and only if the last call was a show rather than a hide, the banner is
	/// created again.
	/// </summary>
	void OnApplicationPause( bool isPaused )
	{
		if( !isPaused && IsBannerActive )
			ShowAdImpl();
	}

	public static void ShowAd()
	{
		_instance.ShowAdImpl();
	}

	public static void HideAd()
	{
		_instance.HideAdImpl();
	}
	
	public static void RefreshAd()
	{
		_instance.RefreshAdImpl();
	}
	
	private void ShowAdImpl()
	{
		var adType = IsTablet ? androidTabletBannerType : AdMobAndroidAd.phone320x50;
		
		// The enum value times 0.5 gives 0, 0.5 or 1 of the free space. With width 1080, a
		// 320-wide banner and density 2, Center gives (1080 - 640) * 0.5 = 220, Left gives 0 and
		// Right gives 440, before the offset is added.
		var x = (Screen.width - androidBannerSize[adType].x*screenDensity) * (int)horizontalPosition*0.5f + adOffset.x;
		var y = (Screen.height - androidBannerSize[adType].y*screenDensity) * (int)verticalPosition*0.5f + adOffset.y;
		
		AdMobAndroid.createBanner( adType, x, y ); 
		IsBannerActive = true;
	}
	
	private void HideAdImpl()
	{
		AdMobAndroid.destroyBanner();
		IsBannerActive = false;
	}

	private void RefreshAdImpl()
	{
		AdMobAndroid.refreshAd();
	}
	
	/// <summary>
	/// Either side at 1000 pixels or more counts, so 1024 by 768 is a tablet and 800 by 480 is a
	/// phone.
	/// </summary>
	private bool IsTablet {
		get {
			if (Screen.width >= 1000 || Screen.height >= 1000)
				return true;
			else
				return false;
		}
	}
	
	#region DebugGUI.Element implementation
	
	public void DisplayGUI (bool inMenu)
	{
		if (inMenu == false)
			return;

		if (GUILayout.Button("Show Ad"))
			ShowAd();
		
		if (GUILayout.Button("Hide Ad"))
			HideAd();
		
		if (GUILayout.Button("Refresh Ad"))
			RefreshAd();

		GUILayout.BeginHorizontal();
		// Each position button hides first so that the banner is built again at the new
		// coordinates.
		if (GUILayout.Button("H - Left"))
		{
			HideAd();
			horizontalPosition = HorizontalPosition.Left;
			ShowAd();
		}
		if (GUILayout.Button("H - Center"))
		{
			HideAd();
			horizontalPosition = HorizontalPosition.Center;
			ShowAd();
		}
		if (GUILayout.Button("H - Right"))
		{
			HideAd();
			horizontalPosition = HorizontalPosition.Right;
			ShowAd();
		}
		GUILayout.EndHorizontal();
		
		GUILayout.BeginVertical();
		if (GUILayout.Button("V - Top"))
		{
			HideAd();
			verticalPosition = VerticalPosition.Top;
			ShowAd();
		}
		if (GUILayout.Button("V - Center"))
		{
			HideAd();
			verticalPosition = VerticalPosition.Center;
			ShowAd();
		}
		if (GUILayout.Button("V - Bottom"))
		{
			HideAd();
			verticalPosition = VerticalPosition.Bottom;
			ShowAd();
		}
		GUILayout.EndVertical();
	}
	
	#endregion

	#region DebugGUI.Element implementation

	public int Order ()
	{
		return 90;
	}

	#endregion	
}
