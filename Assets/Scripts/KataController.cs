/*
 * Runs a short cutscene: one of three player animations is picked at random and played in front of
 * its own cameras, then control goes back to the score screen. InitKata pauses the player, saves
 * the bandana transforms and enters Intro. Update then moves Intro to Kata on the next frame, to
 * Outro when the clip stops, and into SkipKata, which restores everything, shows the score box and
 * sets the state to None. The sound-event arrays and the spot flags are indexed by the chosen Kata
 * value.
 */
using System;
using UnityEngine;
using AnimationOrTween;

public class KataController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, and the last instance to wake wins.
	/// </summary>
	public static KataController Instance = null;
	
	#region Public fields
	
	public Camera myKataCamera;
	public Camera myKataCamera2D;
	public Camera myKataMenuCamera;
	public Camera myScoreCamera;
	
	public Transform myDummyTransform;
	
	public MeshRenderer myKataBG1;
	public MeshRenderer myKataBG2;
	public MeshRenderer myKataBG3;
	public MeshRenderer myKataBG4;
	public MeshRenderer myKataBG_Bonus;
	
	public CinematicPlaneController myCinematicPlaneController;
	
	public Renderer myMaskPlane;
	
	public GameObject mySkipButton;
	#endregion
	
	#region Private fields
	private bool mRenderersAreOn;
	
	private float mTimer;
	
	private Kata mCurrentKata;
	
	private Animation mPlayerAnimation;
	private PlayerController mPlayer;
	
	private float mAnimationDuration;
	
	private int mCurrentSoundIndex;
	
	/// <summary>
	/// None makes Update do nothing. InitKata leaves None, and SkipKata returns to it.
	/// </summary>
	public KataState myCurrentState = KataState.None;
	
	/// <summary>
	/// Both arrays hold one entry per kata, since the kata index drawn in InitKata is 0 to 2.
	/// </summary>
	public bool[] myKataSpotFollowPlayer = new bool[3];
	public KataSoundEvents[] myKataSoundEvent = new KataSoundEvents[3];	
	
	/// <summary>
	/// Bandana rotations and position saved in the Intro state and restored in SkipKata.
	/// </summary>
	private Quaternion mBandennaPreviousLocalRotation = Quaternion.identity;
	private Quaternion mBandennaMasterPreviousLocalRotation = Quaternion.identity;
	private Vector3 mBandennaMasterPreviousLocalPosition = Vector3.zero;
	
	private Vector3 mPreviousPlayerPosition = Vector3.zero;
	private Vector3 mPreviousCamPosition = Vector3.zero;
	#endregion
	
	#region Monobehaviour methods
	void Awake ()
	{
		KataController.Instance = this;
	}
	
	void Start ()
	{
		mySkipButton.GetComponent<SpriteButton>().Displayed = false;
		myCurrentState = KataState.None;
		// The cutscene objects stay inactive until InitKata reactivates them.
		gameObject.SetActiveRecursively(false);
		mySkipButton.GetComponent<UnityTween>().Start();
	}
	#endregion
	
	#region Kata
	public void InitKata()
	{
		myCinematicPlaneController.StartActive();
		
		SoundManager.Instance.StartTemporaryFadeAllAudio(0.5f,0.5f);
		mCurrentSoundIndex = 0;
		// The integer overload of Random.Range excludes the upper bound, so the kata is 0, 1 or 2.
		Kata kata = (Kata)UnityEngine.Random.Range(0,3);
		gameObject.SetActiveRecursively(true);
		mRenderersAreOn = false;
		
		mPlayer = GameController.Instance.Player;
		mPreviousPlayerPosition = mPlayer.transform.position;
		mPreviousCamPosition = GameController.Instance.GameCamera.transform.position;
		
		myKataCamera.enabled = true;
		myKataCamera2D.enabled = true;
		myKataMenuCamera.enabled = true;
		myScoreCamera.enabled = false;

		mCurrentKata = kata;
		mPlayerAnimation = mPlayer.GetController<PlayerAnimationController>(PlayerControllerList.Animation).AnimationContainer;
		
		// AlwaysAnimate lets the clip advance even while the player's renderers are hidden during
		// Intro. SkipKata sets it back to BasedOnRenderers.
		mPlayerAnimation.cullingType = AnimationCullingType.AlwaysAnimate;
		
		mPlayer.OnGamePause(true);
		
		mySkipButton.GetComponent<SpriteButton>().Displayed = false;
		
		ChooseBackground();
		InitState(KataState.Intro);
	}

	private void ChooseBackground()
	{
		ParamsObject paramsObj = DataLoader.GetOrCreateParamObject();
		// Each case enables exactly one of the five backgrounds. Chapters not listed use
		// background 3.
		switch((ChapterID)paramsObj.CurrentChapter)
		{
		case ChapterID.MinimunValue:
			myKataBG1.enabled = false;
			myKataBG2.enabled = false;
			myKataBG3.enabled = false;
			myKataBG4.enabled = false;
			myKataBG_Bonus.enabled = true;
			break;
		case ChapterID.Chapter3:
			myKataBG1.enabled = false;
			myKataBG2.enabled = false;
			myKataBG3.enabled = false;
			myKataBG4.enabled = true;
			myKataBG_Bonus.enabled = false;
			break;
		case ChapterID.Tutorial:
		case ChapterID.Chapter4:
			myKataBG1.enabled = true;
			myKataBG2.enabled = false;
			myKataBG3.enabled = false;
			myKataBG4.enabled = false;
			myKataBG_Bonus.enabled = false;
			break;
		case ChapterID.Chapter1:
		case ChapterID.Count:
			myKataBG1.enabled = false;
			myKataBG2.enabled = true;
			myKataBG3.enabled = false;
			myKataBG4.enabled = false;
			myKataBG_Bonus.enabled = false;
			break;
		default:
			myKataBG1.enabled = false;
			myKataBG2.enabled = false;
			myKataBG3.enabled = true;
			myKataBG4.enabled = false;
			myKataBG_Bonus.enabled = false;
			break;
		}	
	}

	private void InitState(KataState NewState)
	{
		myCurrentState = NewState;
		
		mTimer = 0f;
		switch(myCurrentState)
		{
		case KataState.Intro:
			myMaskPlane.enabled = false;
			foreach(SkinnedMeshRenderer renderer in mPlayer.myPikeRenderers)
			{
				renderer.material.shader = Shader.Find("Mobile/Diffuse");
			}
			mPlayer.mySkinnedRenderer.material.shader = Shader.Find("Mobile/Diffuse");
			mPlayer.myBandennaRenderer.material.shader = Shader.Find("Mobile/Diffuse");
			mPlayer.SetPlayerVisible(false);
			if(Profile.Instance.GetGameMode() == GameMode.Expert)
			{
				mPlayer.myBigBugInMouth.gameObject.SetActiveRecursively(false);
			}
			mPlayerAnimation.Stop();
            mPlayer.myBandennaTransform.localScale = Vector3.one;
			// Each bandana transform is saved and then zeroed so the kata clip starts from a
			// neutral pose. SkipKata puts the saved values back.
			mBandennaPreviousLocalRotation = mPlayer.myBandennaTransform.GetChild(0).localRotation;
			mPlayer.myBandennaTransform.GetChild(0).localRotation = Quaternion.identity;
			mBandennaMasterPreviousLocalRotation = mPlayer.myBandennaTransform.localRotation;
			mPlayer.myBandennaTransform.localRotation = Quaternion.identity;
			mBandennaMasterPreviousLocalPosition = mPlayer.myBandennaTransform.localPosition;
			mPlayer.myBandennaTransform.localPosition = Vector3.zero;
			mPlayer.SetPlayerPosition(myDummyTransform.transform.position);
			mPlayer.SetPlayerRotation(myDummyTransform.transform.rotation);
			break;
		case KataState.Kata:
			mySkipButton.GetComponent<SpriteButton>().Displayed = true;
			mPlayerAnimation.Play(mCurrentKata.ToString());
			mPlayer.myBandennaTransform.GetChild(0).gameObject.animation.Play(mCurrentKata.ToString());
			mAnimationDuration = mPlayerAnimation[mCurrentKata.ToString()].length;
			break;
		case KataState.Outro:
			myMaskPlane.material.color = new Color(0.0f,0.0f,0.0f,0.0f);
			myMaskPlane.enabled = true;
			break;
		}
	}
	
	private void LateUpdate()
	{
		myCinematicPlaneController.LateUpdateCinematicPlane();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(myCurrentState == KataState.None)
		{
			return;
		}
		
		mTimer += Time.deltaTime;
		// The player is pinned to the dummy transform every frame while the cutscene runs.
		mPlayer.transform.position = myDummyTransform.transform.position;
		
		switch(myCurrentState)
		{
		case KataState.Intro:
			// Intro lasts one frame: InitState ran its setup, and this call starts the clip.
			InitState(KataState.Kata);
			break;
		case KataState.Kata:
			// The player is made visible only on the first Kata frame, after the clip has started.
			if(!mRenderersAreOn)
			{
				mRenderersAreOn = true;
				mPlayer.SetPlayerVisible(true);
			}
			UpdateSounds();
			// When the clip stops playing, Outro is entered, and the following frame calls
			// SkipKata.
			if(!mPlayerAnimation.IsPlaying(mCurrentKata.ToString()))
			{
                InitState(KataState.Outro);
			}
			break;
		case KataState.Outro:
            SkipKata();
			break;
		}
	}
	
	private void UpdateSounds()
	{
		// Plays, in order, every pending cue whose time has been reached, then stops at the first
		// one still in the future. With times {0.5, 1.2} and a frame landing at 1.3, both cues
		// play in that frame. The times must be in ascending order, and mySoundName needs an entry
		// for each time.
		while(mCurrentSoundIndex < myKataSoundEvent[(int)mCurrentKata].mySoundTime.Length)
		{
			float time = mPlayerAnimation[mCurrentKata.ToString()].time;
			if(time >= myKataSoundEvent[(int)mCurrentKata].mySoundTime[mCurrentSoundIndex])
			{
				SoundManager.Instance.PlaySound2D(myKataSoundEvent[(int)mCurrentKata].mySoundName[mCurrentSoundIndex], false, false, 0.0f, 1.0f);
			}
			else
			{
				break;
			}
			++mCurrentSoundIndex;
		}
	}
	
	/// <summary>
	/// Also reached from the Outro state in Update. Setting the state to None at the end stops
	/// Update from running it again.
	/// </summary>
	public void SkipKata() 
	{
		myCinematicPlaneController.StartOutro(false);
		SoundManager.Instance.StartTemporaryFadeAllAudio(0.5f,1.0f);
		mPlayerAnimation.cullingType = AnimationCullingType.BasedOnRenderers;
		myScoreCamera.enabled = true;
		mySkipButton.GetComponent<SpriteButton>().Displayed = false;
		
		// Puts back the bandana pose saved in the Intro state.
		mPlayer.myBandennaTransform.GetChild(0).localRotation = mBandennaPreviousLocalRotation;
		mPlayer.myBandennaTransform.localRotation = mBandennaMasterPreviousLocalRotation;
		mPlayer.myBandennaTransform.localPosition = mBandennaMasterPreviousLocalPosition;
		
		mPlayerAnimation.Stop();
		mPlayer.OnGamePause(false);
		mPlayer.SetPlayerVisible(false);
		
		ScreenManager.Instance.GetCurrentScreen().GetComponent<ScoreScreen>().DisplayScoreBox();
		
		myCurrentState = KataState.None;
	}
	#endregion
}
