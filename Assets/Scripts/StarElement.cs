/*
 * A collectible star that the player picks up on trigger contact. Each pickup reports achievement
 * progress, plays a sound, adds to the score through ScoreManager, shows a "+" feedback and draws
 * the player's star trail. A star placed in a group through SetInAGroupe gets a pulsing scaled
 * parent and a particle emitter. When a grouped star below Layer3 is collected, it does not
 * disappear: it moves to the next layer, drops to 0.25 alpha and disables itself until its group
 * calls SetEnable(true), which starts a fade back to full alpha in UpdateElement. Other stars
 * deactivate and are marked collected.
 */
using UnityEngine;
using System.IO;

public class StarElement : BaseElement
{
	#region Attributes

	/// <summary>
	/// Used both as the length of the re-enable alpha fade and as the minimum time since the last
	/// reset or collection before a trigger entry counts.
	/// </summary>
	private const float STAR_FADE_IN_TIME = 0.5f;						// Time to fade in
	/// <summary>
	/// Alpha given to a grouped star right after a non-final collection; the fade in UpdateElement
	/// climbs from here to 1.
	/// </summary>
	private const float STAR_ALPHA_STARTING_VALUE = 0.25f;				// Starting alpha

	/// <summary>
	/// CollectStar only advances stars that are below Layer3, so collection never moves a star onto
	/// Count.
	/// </summary>
	public enum StarLayer 
	{ 	Layer1,
		Layer2,
		Layer3,
		Count};
	
	public StarLayer myCurrentStarLayer;// Star layer when collected
	
    public OTAnimatingSprite myAnimatedSprite;
	public bool mIsPartOfAGroupe;										// Bool to know if the star is part of a groupe

    [HideInInspector]
    [SerializeField]
    private bool mCollected;

	[SerializeField]
	[HideInInspector]
	private int mUID = -1;												// Unique ID

	[SerializeField]
	[HideInInspector]
	private bool mEnabled = true;

	/// <summary>
	/// Reset and CollectStar set this to zero, so OnTriggerEnter ignores the player for the first
	/// 0.5 s after either one.
	/// </summary>
	private float mTimer;												// Timer for fade in
	private float mAlphaTimer;											// Timer of alpha animation
	
	private bool mIsAlphaAnimStarted;									// Bool to know if the alpha animation is in progress or not

	private GameObject mScalableObject;
	private GameObject mStarParticles;
	
	/// <summary>
	/// Stays true while the player remains inside the trigger, so a re-enabled star is collected as
	/// soon as its fade finishes, with no new trigger event.
	/// </summary>
	private bool mIsTriggerEntered;

	#endregion

    public override void RegisterElement()
    {
        GameController.Instance.RegisterElementScript<StarElement>(ElementType.StarElement, this, gameObject.GetInstanceID());
    }

    public override bool IsUpdatable()
    {
		return true;
    }
	
	public override void SerializeComponentData(System.IO.TextWriter writer)
	{
		base.SerializeComponentData(writer);

		// Writes three lines (open tag, UID, close tag), which DeserializeComponentData reads back
		// in the same order.
		writer.WriteLine("<StarElement>");
		writer.WriteLine(mUID);
		writer.WriteLine("</StarElement>");
	}
	
	public override void DeserializeComponentData(System.IO.TextReader reader)
	{
		base.DeserializeComponentData(reader);

		ParamsObject Pm = DataLoader.GetOrCreateParamObject();

        // Levels older than version 6 have no StarElement block, so nothing is read and mUID keeps
        // its current value.
        if (Pm.mCurrentLevelVersion >= 6)
        {
            // Discard star element
            reader.ReadLine();

            mUID = int.Parse(reader.ReadLine());

            // End star elelement
            reader.ReadLine();
        }
	}
	
	public override void Reset()
	{
		base.Reset();

		myCurrentStarLayer = StarLayer.Layer1;
		SetStarLayerSprite(myCurrentStarLayer);
        mCollected = false;		
		mEnabled = true;
		mTimer = 0;
		mAlphaTimer = 0;
		mIsAlphaAnimStarted = false;
		mIsTriggerEntered = false;
		
		// Reactivates the object and its children, because a final collection deactivated them.
		gameObject.SetActiveRecursively(true);

		// Restores full alpha, since a non-final group collection left it at 0.25.
		SetStarSpriteAlpha(1);   		
	}
	
    public override void Initialize()
    {
        base.Initialize();
        GameController.Instance.GameCamera.SetHookAndStarMaxValue(transform.position);
    }
	
	/// <summary>
	/// Inserts a new "ScalableObject" between the sprite and its original parent, at that parent's
	/// origin, so the scale tween can pulse the sprite without touching the sprite's own transform.
	/// It must run before InitScaleAnimation and InitParticleEmitter, which both use
	/// mScalableObject.
	/// </summary>
	private void AddScalableComponents()
	{
		mScalableObject = new GameObject("ScalableObject");
		mScalableObject.transform.parent = myAnimatedSprite.transform.parent.transform;
		mScalableObject.transform.localPosition = Vector3.zero;
		myAnimatedSprite.transform.parent = mScalableObject.transform;
	}
	
	private void InitScaleAnimation()
	{
		// The loop has two steps: it scales up to 1.25 over 0.5 s with ease-in, then after a 0.5 s
		// delay it scales back to 1 over 0.5 s with ease-out, and loopArray repeats the pair.
		UnityTween Star_Scaling_Anim = mScalableObject.gameObject.AddComponent<UnityTween>();
		float FadingTime = 0.5f;

		Star_Scaling_Anim.scales = new TweenScaleObject[2];
			
		TweenScaleObject FirstPart = new TweenScaleObject();
		
		FirstPart.delay = 0.0F;
		FirstPart.ease = Ease.EaseInSine;
		FirstPart.totalTime = FadingTime;
		FirstPart.tweenValue = new Vector3(1.25f, 1.25f, 1.25f);
		
		Star_Scaling_Anim.scales[0] = FirstPart;
		
		TweenScaleObject SecondPart = new TweenScaleObject();
			
		SecondPart.delay = FadingTime;
		SecondPart.ease = Ease.EaseOutSine;
		SecondPart.totalTime = FadingTime;
		SecondPart.tweenValue = new Vector3(1f, 1f, 1f);
			
		Star_Scaling_Anim.scales[1] = SecondPart;

		Star_Scaling_Anim.loopArray = true;
		Star_Scaling_Anim.Start();
	}
	
	private void InitParticleEmitter()
	{
		mStarParticles = (GameObject)Instantiate(Resources.Load("GameElements/StarParticles"));
		// Parented beside ScalableObject rather than under it, so the particles are not scaled by
		// the pulse.
		mStarParticles.transform.parent = mScalableObject.transform.parent.transform;
		mStarParticles.transform.localPosition = Vector3.zero;
		mStarParticles.particleEmitter.emit = true;
	}

    protected override void SetupSprites()
    {		
        myAnimatedSprite.spriteContainer = OT.ContainerByName("Star");
        myAnimatedSprite.animation = OT.AnimationByName("Star");
		SetStarLayerSprite(StarLayer.Layer1);  
    }
	
	public void SetStarLayerSprite(StarLayer Layer)
	{
		myCurrentStarLayer = Layer;
		// There is no Count case, so Count updates the field and depth but leaves the playing
		// animation unchanged.
		switch(myCurrentStarLayer)
		{
			case StarLayer.Layer1:
			{
				myAnimatedSprite.PlayLoop("L1Star");			
				break;
			}
			case StarLayer.Layer2:
			{
				myAnimatedSprite.PlayLoop("L2Star");			
				break;
			}
			case StarLayer.Layer3:
			{
				myAnimatedSprite.PlayLoop("L3Star");			
				break;
			}
		}
		
		myAnimatedSprite.depth = -2;
	}                               
	
	protected void SetStarSpriteAlpha(float Alpha)
	{
		myAnimatedSprite.alpha = Alpha;
	}

    protected override void SetSpritesPosition(bool AtInit)
    {       
        myAnimatedSprite.SetLogicalPosition(AtInit, mTransform.position);
    }

    public override void UpdateElement()
    {
		mTimer += Time.deltaTime;
		
		if(mIsAlphaAnimStarted)
		{
			mAlphaTimer += Time.deltaTime;
			// The arguments are elapsed time, start 0.25, change 0.75 and duration 0.5, so alpha
			// goes from 0.25 at t=0 toward 1.0 at t=0.5. The flag is cleared once the timer passes
			// 0.5.
			myAnimatedSprite.alpha = Equations.EaseInSine(mAlphaTimer, STAR_ALPHA_STARTING_VALUE, (1.0f - STAR_ALPHA_STARTING_VALUE), STAR_FADE_IN_TIME);
			if(mAlphaTimer >= STAR_FADE_IN_TIME)
			{
				mIsAlphaAnimStarted = false;
			}
		}
		
		// Requiring full alpha means a grouped star that is still fading, or is at 0.25 after
		// collection, cannot be collected. A player who is still inside the trigger collects it as
		// soon as the fade reaches 1.
		if(mIsTriggerEntered && (myAnimatedSprite.alpha >= 1.0f))
		{
			CollectStar();
		}
		
		if(mStarParticles != null)
		{
			// Particles stop emitting while the sprite is out of view and restart once it is
			// visible again.
			if (myAnimatedSprite.outOfView)
			{
				mStarParticles.particleEmitter.emit = false;
			}
			else
			{
				mStarParticles.particleEmitter.emit = true;
			}
		}
    }
	
	public virtual void OnTriggerEnter(Collider other)
	{
		// All five conditions must hold: the other collider is tagged Player, no fade is running,
		// the star is not finally collected, it is enabled, and at least 0.5 s have passed since
		// the last reset or collection.
		if(other.tag == "Player" && !mIsAlphaAnimStarted && !mCollected && mEnabled && (mTimer >= STAR_FADE_IN_TIME))
		{
	        mIsTriggerEntered = true;
			CollectStar();
		}
	}
	
	public virtual void OnTriggerExit(Collider other)
	{
		if(other.tag == "Player")
		{	        
			mIsTriggerEntered = false;
		}
	}

    private void CollectStar()
    {
		// Reports achievement progress on every collection, including each layer of a grouped
		// star.
		MultipleTriggers Achievement = AchievementManager.Instance.Get<MultipleTriggers>("dancingwiththestars");
		Achievement.Trigger();
		Achievement.ReportProgress();	
						
        // Resetting the timer blocks OnTriggerEnter for another 0.5 s.
        mTimer = 0.0f;
        PlaySoundFeedback();
        // AddStar receives the layer before it is advanced, so the score and the sound both match
        // the layer that was collected.
        FeedbackManager.Instance.DisplayFeedback(mTransform.position, "+ " + ScoreManager.Instance.AddStar(myCurrentStarLayer));
		GameController.Instance.Player.DisplayStarTrail();

        // Example: a grouped star on Layer1 becomes Layer2 at 0.25 alpha and is disabled, while a
        // grouped star on Layer3 or any ungrouped star is deactivated.
        if (mIsPartOfAGroupe && myCurrentStarLayer < StarLayer.Layer3)
        {
			ChangeSpriteLayer();
			SetStarSpriteAlpha(STAR_ALPHA_STARTING_VALUE);
			SetEnable(false);
        }
        else
        {
			gameObject.SetActiveRecursively(false);
			mCollected = true;
		}
    }

    private void PlaySoundFeedback()
    {
        switch (myCurrentStarLayer)
        {
            case StarLayer.Layer2:
                SoundManager.Instance.PlaySound2D("Star_Collect_001", false);
                break;
            case StarLayer.Layer3:
                SoundManager.Instance.PlaySound2D("Star_Collect_002", false);
                break;
            default:
                SoundManager.Instance.PlaySound2D("Star_Collect", false);
                break;
        }
    }
	
	public void SetUID(int id)
	{
		mUID = id;
	}
	
	public int GetUID()
	{
		return mUID;
	}
	
	public void ChangeSpriteLayer()
	{
		// Incrementing the enum steps its underlying integer, so Layer1 becomes Layer2 and Layer2
		// becomes Layer3.
		myCurrentStarLayer = ++myCurrentStarLayer;
		SetStarLayerSprite(myCurrentStarLayer);
	}
	
	public StarLayer GetCurrentStarLayer()
	{
		return myCurrentStarLayer;
	}
	
	/// <summary>
	/// The order matters, because AddScalableComponents creates the object that the tween and the
	/// particle emitter depend on.
	/// </summary>
	public void SetInAGroupe()
	{
		mIsPartOfAGroupe = true;
		AddScalableComponents();
		InitScaleAnimation();
		InitParticleEmitter();
	}
	
	public void SetEnable(bool enabled)
	{
		// Acts only on a real change. Enabling restarts the fade from a zero timer; disabling only
		// clears the flag and leaves alpha as it is.
		if(mEnabled != enabled)
		{
			mEnabled = enabled;

			// Activate the alpha animation
			if(mEnabled)
			{
				mAlphaTimer = 0;
				mIsAlphaAnimStarted = true;
			}
		}
	}
}
