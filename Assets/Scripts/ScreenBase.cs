/*
 * Base for menu screens and popups. Start records the GameObject as the screen root and registers
 * with ScreenManager, and OnDestroy unregisters. OnActivate, OnDeactivate and RefreshScreen are
 * empty hooks for subclasses to override. Subclasses that override Start must call base.Start to
 * be registered.
 */
using UnityEngine;

public class ScreenBase : MonoBehaviour 
{
	/// <summary>
	/// Values come in blocks of 100, and each BaseIndex equals its block's first member, so an
	/// offset picks the entry: RewardUnlockChapterBaseIndex + 2 is 202, RewardUnlockChapter1.
	/// </summary>
	public enum ScreenLayout
	{
		None							= 0,
		
		RewardFacebookFirstLogin		= 1,
		
		
		RewardFacebookPostBaseIndex  	= 100,
		
		RewardFacebookPostBonus  		= 100,
		RewardFacebookPostTutorial  	= 101,
		RewardFacebookPostChapter1		= 102,
		RewardFacebookPostChapter2		= 103,
		RewardFacebookPostChapter3		= 104,
		RewardFacebookPostChapter4		= 105,
		RewardFacebookPostChapter5		= 106,
		
		RewardUnlockChapterBaseIndex	= 200,
		
		RewardUnlockBonus       		= 200,
		RewardUnlockTutorial    		= 201,
		RewardUnlockChapter1  			= 202,
		RewardUnlockChapter2    		= 203,
		RewardUnlockChapter3    		= 204,
		RewardUnlockChapter4    		= 205,
		RewardUnlockChapter5    		= 206,
		
		RewardUnlockExpertMode			= 300,
		
		InfoLogin               		= 400,
		InfoLogout               		= 401,
		InfoFacebookPost        		= 402,
		InfoLoginForPost        		= 403,
		InfoFacebookPostExpert        	= 404,
		InfoLoginForPostExpert  		= 405,
		InfoBuyChapter         		 	= 406,
		InfoUnlockExpertMode    		= 407,
		InfoSubscribeEmail    			= 408,
		InfoAlreadySubscribed   		= 409,
		InfoNoNetwork           		= 410,
		InfoNewPricePolicy   			= 411,
		
		
		InfoUnlockChapterBaseIndex		= 500,
		
		InfoUnlockBonusLevelBaseIndex   = 600,
		

			InfoUnlockBonusChapter  		= 500,
			InfoUnlockTutorialChapter   	= 501,
			InfoUnlockChapter1    			= 502,
			InfoUnlockChapter2    			= 503,
			InfoUnlockChapter3    			= 504,
			InfoUnlockChapter4    			= 505,
			InfoUnlockChapter5    			= 506,
			
			InfoUnlockBonusLevel1			= 600,
			InfoUnlockBonusLevel2			= 601,
			InfoUnlockBonusLevel3			= 602,
			InfoUnlockBonusLevel4			= 603,
			InfoUnlockBonusLevel5			= 604,
	};

	protected GameObject mScreenRoot;
	/// <summary>
	/// Static, so all screens share one menu music id.
	/// </summary>
	protected static int mMenuMusicID = 0;
	
	public virtual void OnActivate()
	{
	}
	
	public virtual void OnDeactivate()
	{	
	}
	
	public virtual void RefreshScreen()
	{	
	}
	
	public GameObject ScreenRoot
	{
		get {return mScreenRoot;}
	}
	
	
	protected void PlayMusicIfNeeded()
	{
		int musicID = 0;
		// Stops in-game music at once if it is playing, then starts looping menu music unless it
		// is already playing; the check writes the running id into mMenuMusicID.
		if(SoundManager.Instance.IsMusicPlaying("InGame", out musicID))
		{
			SoundManager.Instance.StopMusicWithCallback(musicID, 0.0f, null, string.Empty);
		}	
			
		if(!SoundManager.Instance.IsMusicPlaying("Menu", out mMenuMusicID))
		{
			mMenuMusicID = SoundManager.Instance.PlayMusic("Menu", true, true, 1.0f, 1.0f);
		}
	}
	
	public virtual void Start()
	{
		mScreenRoot = gameObject;
		
		// Without a ScreenManager the screen is simply left unregistered.
		if(ScreenManager.Instance != null)
		{
			ScreenManager.Instance.RegisterScreen(this);
		}
	}
	
	void OnDestroy()
	{
		if(ScreenManager.Instance != null)
		{
			ScreenManager.Instance.UnregisterScreen(this);
		}
	}
	
	void Update()
	{
	}
}
