/*
 * Drives the legacy Animation component on the player model. Start configures layers, blend modes
 * and weights for its clips once. After that, callers cross-fade body clips either by name or by
 * an enum type plus a facing direction, and either path updates IsLookingLeft, which the tongue,
 * spit and rebound selectors read later. AddTongueAnimation and AddSpitAnimation only arm a state
 * and a clip. Update then ramps their overlay weights each frame until the owner's level outro
 * starts, and the tongue ramps report mouth open and close to the tongue controller.
 */
using UnityEngine;
using System.Collections;

/*! \brief Chameleon player animation controller.
 * 
 * Handles the animations of the Chameleon player.
 * 
 */
public class PlayerAnimationController : MonoBehaviour
{
    /// <summary>
    /// Transform of the owning player, not of this object; Start copies it from myOwner, and
    /// SetNormalizedAngle measures tongue directions against its right and up axes.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private Transform mTransform;
    
    /// <summary>
    /// Animation component taken from myAnimationModel in Start; every clip lookup, cross-fade and
    /// query in this class goes through it, so the setup in Start must run before any of them.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private Animation mAnimation;
    
    /// <summary>
    /// Seconds elapsed in the current tongue ramp; set to 0 when a ramp starts, and preset by
    /// ReleaseTongueAnimation so a closing ramp resumes from the weight already reached.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private float mTongueAdditiveAnimationTimer;
    
    /// <summary>
    /// Seconds elapsed in the current half of the spit ramp; set back to 0 on entering the
    /// decreasing half, so each half lasts mySpitHalfDuration.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private float mSpitAdditiveAnimationTimer;
    
    /// <summary>
    /// Phase of the tongue overlay: Off means no tongue clip is held, Activating and Desactivating
    /// ramp the weight over myMouthOpeningDuration, and Stable holds it at 1.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private TongueAnimationState mCurrentTongueAnimationState = TongueAnimationState.Off;
    /// <summary>
    /// Phase of the spit overlay; Increasing then Decreasing make up one spit, and Off is reached
    /// once the weight drops back to 0 and the clip is released.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private SpitAnimationState mCurrentSpitAnimationState = SpitAnimationState.Off;
    
    /// <summary>
    /// Receives MouthIsNowOpen when the opening ramp completes and MouthIsNowClose when the closing
    /// ramp completes, and both in turn from every StopTongueAnimation call.
    /// </summary>
    public TongueController myTongueController;
    
    /// <summary>
    /// Object whose Animation component is read in Start and holds every clip named in this class.
    /// </summary>
    public GameObject myAnimationModel;
    
    /// <summary>
    /// Multiplier applied to the opening ramp's weight only, so the clip reaches full weight before
    /// the mouth-open notice: with a 0.2 s opening and 1.25, the weight hits 1 at 0.16 s while the
    /// notice waits until 0.2 s.
    /// </summary>
    public float myAdditiveTongueAnimationSpeedUpRatio = 1.25f;
    /// <summary>
    /// Seconds for a tongue overlay to ramp from 0 to 1 or back; also used to convert a partial
    /// weight back into elapsed time when the tongue is released early.
    /// </summary>
    public float myMouthOpeningDuration = 0.2f;
    /// <summary>
    /// Seconds for each half of the spit overlay, so a full spit lasts twice this value, 0.2 s with
    /// the default.
    /// </summary>
    public float mySpitHalfDuration = 0.1f;
    
    /// <summary>
    /// Player whose transform, level outro flag, rebound sequence value and rebound direction this
    /// class reads; playback requests and overlay updates stop once its outro has started.
    /// </summary>
    public PlayerController myOwner;
    /// <summary>
    /// Bone passed to AddMixingTransform for the 180 tongue clips, so those clips drive only this
    /// bone and the bones below it.
    /// </summary>
    public Transform myRootNeck;
    /// <summary>
    /// Bone that limits the mouth and spit clips to the head and its children.
    /// </summary>
    public Transform myRootHead;

    /// <summary>
    /// Clip currently used as the tongue overlay, or null when none is active;
    /// IsPlayingAdditiveTongueAnimation and ReleaseTongueAnimation both test it for null.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private AnimationState mCurrentTongueAnimation = null;
	/// <summary>
	/// Clip currently used as the spit overlay, or null when no spit is in progress;
	/// UpdateSpitAnimation drives its weight.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private AnimationState mCurrentSpitAnimation = null;
    
    /// <summary>
    /// Position within the tongue clip from 0 to 1, derived from the tongue direction by
    /// SetNormalizedAngle and written into the clip every frame, so the clip holds the pose for
    /// that angle instead of advancing with time.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private float mNormalizedTimeTongueAnimation;

    /*! \brief Indicate if the player is facing left.
     * 
     */
    public bool IsLookingLeft = false;
    
    /*! \brief Get the animation component.
     * 
     */
    public Animation AnimationContainer
    {
        // Hands out the same Animation instance this class manages, so outside changes to its
        // clips also change the layers, weights and states set up here.
        get
        {
            return mAnimation;
        }
    }
    
    /*! \brief Start.
     * 
     */
    void Start() 
    {
        // Takes the owner's transform rather than this object's, so tongue angles in
        // SetNormalizedAngle are measured in the player's frame.
        mTransform = myOwner.transform;
        // Starts with idle overlays and facing right, whatever values were serialized into these
        // fields.
        mCurrentTongueAnimationState = TongueAnimationState.Off;
        mCurrentSpitAnimationState = SpitAnimationState.Off;
        IsLookingLeft = false;

        // The model must carry an Animation component holding every clip named in SetAnimations,
        // because the setup there indexes each of them by name.
        mAnimation = myAnimationModel.animation;

        // Must follow the assignment above, since clip setup reads mAnimation and both root bones.
        SetAnimations();
    }
    
    /*! \brief Reset.
     * 
     */
    public void Reset()
    {
        // Facing goes back to right before the tongue overlay is cleared.
        IsLookingLeft = false;
        
        //Set to the initial state
        StopTongueAnimation();
        
        //Reset the animation component if necessary
        mAnimation.Stop();
        
        // Timers are cleared after the stop so the next tongue or spit ramp measures from zero;
        // the StopTongueAnimation call above also sends the tongue controller an open and then a
        // close notice.
        mTongueAdditiveAnimationTimer = 0f;
        mSpitAdditiveAnimationTimer = 0f;
    }
    
    /*! \brief Init the animations.
     * 
     *  Crutial step when the animation blending is used.
     * 
     */
    void SetAnimations()
    {
        //Pendulum
        mAnimation["PendulumLeft"].layer = 1;
        // Pendulum clips sit on low layers with zero weight. In the legacy Animation system,
        // higher layers take their share of weight first, so these clips show only where upper
        // layers leave weight unused.
        mAnimation["PendulumLeft"].blendMode = AnimationBlendMode.Blend;
        mAnimation["PendulumLeft"].weight = 0.0f;       
        mAnimation["PendulumRight"].layer = 1;
        mAnimation["PendulumRight"].blendMode = AnimationBlendMode.Blend;
        mAnimation["PendulumRight"].weight = 0.0f;  
        // Fast variants use layer 2, one above the normal pendulum clips, so while both have
        // weight the fast ones are served first.
        mAnimation["PendulumLeftFast"].layer = 2;
        mAnimation["PendulumLeftFast"].blendMode = AnimationBlendMode.Blend;
        mAnimation["PendulumLeftFast"].weight = 0.0f;       
        mAnimation["PendulumRightFast"].layer = 2;
        mAnimation["PendulumRightFast"].blendMode = AnimationBlendMode.Blend;
        mAnimation["PendulumRightFast"].weight = 0.0f;  
        
         //Special pendulum
        mAnimation["PendulumLeftBoost"].layer = 5;
        // Boost clips are additive: they add their motion on top of what the lower layers produce
        // instead of competing for weight, and no starting weight is set for them here.
        mAnimation["PendulumLeftBoost"].blendMode = AnimationBlendMode.Additive;
        mAnimation["PendulumLeftFastBoost"].layer = 5;
        mAnimation["PendulumLeftFastBoost"].blendMode = AnimationBlendMode.Additive;
        mAnimation["PendulumRightBoost"].layer = 5;
        mAnimation["PendulumRightBoost"].blendMode = AnimationBlendMode.Additive;
        mAnimation["PendulumRightFastBoost"].layer = 5;
        mAnimation["PendulumRightFastBoost"].blendMode = AnimationBlendMode.Additive;
        
        //Transition pendulum animation
        mAnimation["PendulumSwitch"].layer = 6;
        // PendulumSwitch sits on layer 6, above the boosts and the pendulum layers, so it takes
        // weight first whenever it plays.
        mAnimation["PendulumSwitch"].blendMode = AnimationBlendMode.Blend;
        
        //Special rebound animation management -LayerMaxMax
        mAnimation["Rebound0Fall"].layer = 9;
        // Every rebound clip is put on layer 9, disabled and at weight 0, so it contributes
        // nothing until a cross-fade enables it; WrapMode.Default defers to the wrap mode of the
        // Animation component.
        mAnimation["Rebound0Fall"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound0Fall"].wrapMode = WrapMode.Default;
        mAnimation["Rebound0Fall"].weight = 0.0f;   
        mAnimation["Rebound0Fall"].enabled = false;   
        
        // Each angle has Left and Right momentum clips plus a variant with a 1 suffix;
        // PlayReboundSequenceAnimation appends the rebound sequence value to pick the variant, so
        // a value of 1 gives names such as Rebound90MomentumLeft1.
        mAnimation["Rebound0MomentumLeft"].layer = 9;
        mAnimation["Rebound0MomentumLeft"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound0MomentumLeft"].wrapMode = WrapMode.Default;
        mAnimation["Rebound0MomentumLeft"].weight = 0.0f;   
        mAnimation["Rebound0MomentumLeft"].enabled = false;   
        mAnimation["Rebound0MomentumLeft1"].layer = 9;
        mAnimation["Rebound0MomentumLeft1"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound0MomentumLeft1"].wrapMode = WrapMode.Default;
        mAnimation["Rebound0MomentumLeft1"].weight = 0.0f;   
        mAnimation["Rebound0MomentumLeft1"].enabled = false;   
        
        mAnimation["Rebound0MomentumRight"].layer = 9;
        mAnimation["Rebound0MomentumRight"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound0MomentumRight"].wrapMode = WrapMode.Default;
        mAnimation["Rebound0MomentumRight"].weight = 0.0f;   
        mAnimation["Rebound0MomentumRight"].enabled = false;   
        mAnimation["Rebound0MomentumRight1"].layer = 9;
        mAnimation["Rebound0MomentumRight1"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound0MomentumRight1"].wrapMode = WrapMode.Default;
        mAnimation["Rebound0MomentumRight1"].weight = 0.0f;   
        mAnimation["Rebound0MomentumRight1"].enabled = false;   
    
        mAnimation["Rebound45Fall"].layer = 9;
        mAnimation["Rebound45Fall"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound45Fall"].wrapMode = WrapMode.Default;
        mAnimation["Rebound45Fall"].weight = 0.0f;   
        mAnimation["Rebound45Fall"].enabled = false;   
        
        // Only the 45, 90 and 135 groups include Stretch clips; the other angle groups have just
        // Fall and Momentum clips.
        mAnimation["Rebound45StretchLeft"].layer = 9;
        mAnimation["Rebound45StretchLeft"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound45StretchLeft"].wrapMode = WrapMode.Default;
        mAnimation["Rebound45StretchLeft"].weight = 0.0f;   
        mAnimation["Rebound45StretchLeft"].enabled = false;   
        mAnimation["Rebound45StretchRight"].layer = 9;
        mAnimation["Rebound45StretchRight"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound45StretchRight"].wrapMode = WrapMode.Default;
        mAnimation["Rebound45StretchRight"].weight = 0.0f;   
        mAnimation["Rebound45StretchRight"].enabled = false;   
        
        mAnimation["Rebound45MomentumLeft"].layer = 9;
        mAnimation["Rebound45MomentumLeft"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound45MomentumLeft"].wrapMode = WrapMode.Default;
        mAnimation["Rebound45MomentumLeft"].weight = 0.0f;   
        mAnimation["Rebound45MomentumLeft"].enabled = false;   
        mAnimation["Rebound45MomentumLeft1"].layer = 9;
        mAnimation["Rebound45MomentumLeft1"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound45MomentumLeft1"].wrapMode = WrapMode.Default;
        mAnimation["Rebound45MomentumLeft1"].weight = 0.0f;   
        mAnimation["Rebound45MomentumLeft1"].enabled = false;   
        
        mAnimation["Rebound45MomentumRight"].layer = 9;
        mAnimation["Rebound45MomentumRight"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound45MomentumRight"].wrapMode = WrapMode.Default;
        mAnimation["Rebound45MomentumRight"].weight = 0.0f;   
        mAnimation["Rebound45MomentumRight"].enabled = false;   
        mAnimation["Rebound45MomentumRight1"].layer = 9;
        mAnimation["Rebound45MomentumRight1"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound45MomentumRight1"].wrapMode = WrapMode.Default;
        mAnimation["Rebound45MomentumRight1"].weight = 0.0f;   
        mAnimation["Rebound45MomentumRight1"].enabled = false;  
        
        // The 90 group repeats the same layer 9, zero-weight, disabled setup with its own Fall,
        // Stretch and Momentum clips.
        mAnimation["Rebound90Fall"].layer = 9;
        mAnimation["Rebound90Fall"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound90Fall"].wrapMode = WrapMode.Default;
        mAnimation["Rebound90Fall"].weight = 0.0f;   
        mAnimation["Rebound90Fall"].enabled = false;   
        
        mAnimation["Rebound90StretchLeft"].layer = 9;
        mAnimation["Rebound90StretchLeft"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound90StretchLeft"].wrapMode = WrapMode.Default;
        mAnimation["Rebound90StretchLeft"].weight = 0.0f;   
        mAnimation["Rebound90StretchLeft"].enabled = false;  
        mAnimation["Rebound90StretchRight"].layer = 9;
        mAnimation["Rebound90StretchRight"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound90StretchRight"].wrapMode = WrapMode.Default;
        mAnimation["Rebound90StretchRight"].weight = 0.0f;   
        mAnimation["Rebound90StretchRight"].enabled = false;   
        
        mAnimation["Rebound90MomentumLeft"].layer = 9;
        mAnimation["Rebound90MomentumLeft"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound90MomentumLeft"].wrapMode = WrapMode.Default;
        mAnimation["Rebound90MomentumLeft"].weight = 0.0f;   
        mAnimation["Rebound90MomentumLeft"].enabled = false;   
        mAnimation["Rebound90MomentumLeft1"].layer = 9;
        mAnimation["Rebound90MomentumLeft1"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound90MomentumLeft1"].wrapMode = WrapMode.Default;
        mAnimation["Rebound90MomentumLeft1"].weight = 0.0f;   
        mAnimation["Rebound90MomentumLeft1"].enabled = false;   
        
        mAnimation["Rebound90MomentumRight"].layer = 9;
        mAnimation["Rebound90MomentumRight"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound90MomentumRight"].wrapMode = WrapMode.Default;
        mAnimation["Rebound90MomentumRight"].weight = 0.0f;   
        mAnimation["Rebound90MomentumRight"].enabled = false;   
        mAnimation["Rebound90MomentumRight1"].layer = 9;
        mAnimation["Rebound90MomentumRight1"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound90MomentumRight1"].wrapMode = WrapMode.Default;
        mAnimation["Rebound90MomentumRight1"].weight = 0.0f;   
        mAnimation["Rebound90MomentumRight1"].enabled = false;   
        
        
        mAnimation["Rebound135Fall"].layer = 9;
        mAnimation["Rebound135Fall"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound135Fall"].wrapMode = WrapMode.Default;
        mAnimation["Rebound135Fall"].weight = 0.0f;   
        mAnimation["Rebound135Fall"].enabled = false;   
        
        mAnimation["Rebound135StretchLeft"].layer = 9;
        mAnimation["Rebound135StretchLeft"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound135StretchLeft"].wrapMode = WrapMode.Default;
        mAnimation["Rebound135StretchLeft"].weight = 0.0f;   
        mAnimation["Rebound135StretchLeft"].enabled = false; 
        mAnimation["Rebound135StretchRight"].layer = 9;
        mAnimation["Rebound135StretchRight"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound135StretchRight"].wrapMode = WrapMode.Default;
        mAnimation["Rebound135StretchRight"].weight = 0.0f;   
        mAnimation["Rebound135StretchRight"].enabled = false;   
        
        mAnimation["Rebound135MomentumLeft"].layer = 9;
        mAnimation["Rebound135MomentumLeft"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound135MomentumLeft"].wrapMode = WrapMode.Default;
        mAnimation["Rebound135MomentumLeft"].weight = 0.0f;   
        mAnimation["Rebound135MomentumLeft"].enabled = false;   
        mAnimation["Rebound135MomentumLeft"].layer = 9;
        mAnimation["Rebound135MomentumLeft"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound135MomentumLeft"].wrapMode = WrapMode.Default;
        mAnimation["Rebound135MomentumLeft"].weight = 0.0f;   
        mAnimation["Rebound135MomentumLeft"].enabled = false; 
        mAnimation["Rebound135MomentumLeft1"].layer = 9;
        mAnimation["Rebound135MomentumLeft1"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound135MomentumLeft1"].wrapMode = WrapMode.Default;
        mAnimation["Rebound135MomentumLeft1"].weight = 0.0f;   
        mAnimation["Rebound135MomentumLeft1"].enabled = false; 
        
        mAnimation["Rebound135MomentumRight"].layer = 9;
        mAnimation["Rebound135MomentumRight"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound135MomentumRight"].wrapMode = WrapMode.Default;
        mAnimation["Rebound135MomentumRight"].weight = 0.0f;   
        mAnimation["Rebound135MomentumRight"].enabled = false;  
        mAnimation["Rebound135MomentumRight1"].layer = 9;
        mAnimation["Rebound135MomentumRight1"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound135MomentumRight1"].wrapMode = WrapMode.Default;
        mAnimation["Rebound135MomentumRight1"].weight = 0.0f;   
        mAnimation["Rebound135MomentumRight1"].enabled = false; 
        
        // From this group on, each angle again has only Fall and Momentum clips.
        mAnimation["Rebound180Fall"].layer = 9;
        mAnimation["Rebound180Fall"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound180Fall"].wrapMode = WrapMode.Default;
        mAnimation["Rebound180Fall"].weight = 0.0f;   
        mAnimation["Rebound180Fall"].enabled = false; 
        
        mAnimation["Rebound180MomentumLeft"].layer = 9;
        mAnimation["Rebound180MomentumLeft"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound180MomentumLeft"].wrapMode = WrapMode.Default;
        mAnimation["Rebound180MomentumLeft"].weight = 0.0f;   
        mAnimation["Rebound180MomentumLeft"].enabled = false;   
        mAnimation["Rebound180MomentumLeft1"].layer = 9;
        mAnimation["Rebound180MomentumLeft1"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound180MomentumLeft1"].wrapMode = WrapMode.Default;
        mAnimation["Rebound180MomentumLeft1"].weight = 0.0f;   
        mAnimation["Rebound180MomentumLeft1"].enabled = false; 
        
        mAnimation["Rebound180MomentumRight"].layer = 9;
        mAnimation["Rebound180MomentumRight"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound180MomentumRight"].wrapMode = WrapMode.Default;
        mAnimation["Rebound180MomentumRight"].weight = 0.0f;   
        mAnimation["Rebound180MomentumRight"].enabled = false; 
        mAnimation["Rebound180MomentumRight1"].layer = 9;
        mAnimation["Rebound180MomentumRight1"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound180MomentumRight1"].wrapMode = WrapMode.Default;
        mAnimation["Rebound180MomentumRight1"].weight = 0.0f;   
        mAnimation["Rebound180MomentumRight1"].enabled = false;   
        
        mAnimation["Rebound225Fall"].layer = 9;
        mAnimation["Rebound225Fall"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound225Fall"].wrapMode = WrapMode.Default;
        mAnimation["Rebound225Fall"].weight = 0.0f;   
        mAnimation["Rebound225Fall"].enabled = false; 
        
        mAnimation["Rebound225MomentumLeft"].layer = 9;
        mAnimation["Rebound225MomentumLeft"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound225MomentumLeft"].wrapMode = WrapMode.Default;
        mAnimation["Rebound225MomentumLeft"].weight = 0.0f;   
        mAnimation["Rebound225MomentumLeft"].enabled = false;  
        mAnimation["Rebound225MomentumLeft1"].layer = 9;
        mAnimation["Rebound225MomentumLeft1"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound225MomentumLeft1"].wrapMode = WrapMode.Default;
        mAnimation["Rebound225MomentumLeft1"].weight = 0.0f;   
        mAnimation["Rebound225MomentumLeft1"].enabled = false; 
        
        mAnimation["Rebound225MomentumRight"].layer = 9;
        mAnimation["Rebound225MomentumRight"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound225MomentumRight"].wrapMode = WrapMode.Default;
        mAnimation["Rebound225MomentumRight"].weight = 0.0f;   
        mAnimation["Rebound225MomentumRight"].enabled = false;  
        mAnimation["Rebound225MomentumRight1"].layer = 9;
        mAnimation["Rebound225MomentumRight1"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound225MomentumRight1"].wrapMode = WrapMode.Default;
        mAnimation["Rebound225MomentumRight1"].weight = 0.0f;   
        mAnimation["Rebound225MomentumRight1"].enabled = false;   
        
        mAnimation["Rebound270Fall"].layer = 9;
        mAnimation["Rebound270Fall"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound270Fall"].wrapMode = WrapMode.Default;
        mAnimation["Rebound270Fall"].weight = 0.0f;   
        mAnimation["Rebound270Fall"].enabled = false; 
        
        mAnimation["Rebound270MomentumLeft"].layer = 9;
        mAnimation["Rebound270MomentumLeft"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound270MomentumLeft"].wrapMode = WrapMode.Default;
        mAnimation["Rebound270MomentumLeft"].weight = 0.0f;   
        mAnimation["Rebound270MomentumLeft"].enabled = false; 
        mAnimation["Rebound270MomentumLeft1"].layer = 9;
        mAnimation["Rebound270MomentumLeft1"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound270MomentumLeft1"].wrapMode = WrapMode.Default;
        mAnimation["Rebound270MomentumLeft1"].weight = 0.0f;   
        mAnimation["Rebound270MomentumLeft1"].enabled = false; 
        
        mAnimation["Rebound270MomentumRight"].layer = 9;
        mAnimation["Rebound270MomentumRight"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound270MomentumRight"].wrapMode = WrapMode.Default;
        mAnimation["Rebound270MomentumRight"].weight = 0.0f;   
        mAnimation["Rebound270MomentumRight"].enabled = false;   
        mAnimation["Rebound270MomentumRight1"].layer = 9;
        mAnimation["Rebound270MomentumRight1"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound270MomentumRight1"].wrapMode = WrapMode.Default;
        mAnimation["Rebound270MomentumRight1"].weight = 0.0f;   
        mAnimation["Rebound270MomentumRight1"].enabled = false;   
        
        mAnimation["Rebound315Fall"].layer = 9;
        mAnimation["Rebound315Fall"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound315Fall"].wrapMode = WrapMode.Default;
        mAnimation["Rebound315Fall"].weight = 0.0f;   
        mAnimation["Rebound315Fall"].enabled = false;   
        
        mAnimation["Rebound315MomentumLeft"].layer = 9;
        mAnimation["Rebound315MomentumLeft"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound315MomentumLeft"].wrapMode = WrapMode.Default;
        mAnimation["Rebound315MomentumLeft"].weight = 0.0f;   
        mAnimation["Rebound315MomentumLeft"].enabled = false;   
        mAnimation["Rebound315MomentumLeft1"].layer = 9;
        mAnimation["Rebound315MomentumLeft1"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound315MomentumLeft1"].wrapMode = WrapMode.Default;
        mAnimation["Rebound315MomentumLeft1"].weight = 0.0f;   
        mAnimation["Rebound315MomentumLeft1"].enabled = false;   
        
        mAnimation["Rebound315MomentumRight"].layer = 9;
        mAnimation["Rebound315MomentumRight"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound315MomentumRight"].wrapMode = WrapMode.Default;
        mAnimation["Rebound315MomentumRight"].weight = 0.0f;   
        mAnimation["Rebound315MomentumRight"].enabled = false;
        mAnimation["Rebound315MomentumRight1"].layer = 9;
        mAnimation["Rebound315MomentumRight1"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Rebound315MomentumRight1"].wrapMode = WrapMode.Default;
        mAnimation["Rebound315MomentumRight1"].weight = 0.0f;   
        mAnimation["Rebound315MomentumRight1"].enabled = false;   
        
         //Facing opposited animations
        mAnimation["IdleGroundRight180"].layer = 10;
        // The facing-opposite clips are the tongue overlays, on layer 10 above the rebound layer;
        // AddTongueAnimation enables one and drives its weight and normalized time.
        mAnimation["IdleGroundRight180"].blendMode = AnimationBlendMode.Blend;
        mAnimation["IdleGroundRight180"].wrapMode = WrapMode.Default;
        mAnimation["IdleGroundRight180"].weight = 0.0f;
        // The mixing transform restricts this clip to the neck bone and its children, leaving the
        // rest of the body to lower layers.
        mAnimation["IdleGroundRight180"].AddMixingTransform(myRootNeck);
        mAnimation["IdleGroundRight180"].enabled = false;   
        
        mAnimation["IdleGroundLeft180"].layer = 10;
        mAnimation["IdleGroundLeft180"].blendMode = AnimationBlendMode.Blend;
        mAnimation["IdleGroundLeft180"].wrapMode = WrapMode.Default;
        mAnimation["IdleGroundLeft180"].weight = 0.0f;
        mAnimation["IdleGroundLeft180"].AddMixingTransform(myRootNeck);
        mAnimation["IdleGroundLeft180"].enabled = false;   
        
        mAnimation["IdleCeilingRight180"].layer = 10;
        mAnimation["IdleCeilingRight180"].blendMode = AnimationBlendMode.Blend;
        mAnimation["IdleCeilingRight180"].wrapMode = WrapMode.Default;
        mAnimation["IdleCeilingRight180"].weight = 0.0f;
        mAnimation["IdleCeilingRight180"].AddMixingTransform(myRootNeck);
        mAnimation["IdleCeilingRight180"].enabled = false; 
        
        mAnimation["IdleCeilingLeft180"].layer = 10;
        mAnimation["IdleCeilingLeft180"].blendMode = AnimationBlendMode.Blend;
        mAnimation["IdleCeilingLeft180"].wrapMode = WrapMode.Default;
        mAnimation["IdleCeilingLeft180"].weight = 0.0f;
        mAnimation["IdleCeilingLeft180"].AddMixingTransform(myRootNeck);
        mAnimation["IdleCeilingLeft180"].enabled = false; 
        
        mAnimation["IdleWallRightUp180"].layer = 10;
        mAnimation["IdleWallRightUp180"].blendMode = AnimationBlendMode.Blend;
        mAnimation["IdleWallRightUp180"].wrapMode = WrapMode.Default;
        mAnimation["IdleWallRightUp180"].weight = 0.0f;
        mAnimation["IdleWallRightUp180"].AddMixingTransform(myRootNeck);
        mAnimation["IdleWallRightUp180"].enabled = false; 
        
        mAnimation["IdleWallLeftUp180"].layer = 10;
        mAnimation["IdleWallLeftUp180"].blendMode = AnimationBlendMode.Blend;
        mAnimation["IdleWallLeftUp180"].wrapMode = WrapMode.Default;
        mAnimation["IdleWallLeftUp180"].weight = 0.0f;
        mAnimation["IdleWallLeftUp180"].AddMixingTransform(myRootNeck);
        mAnimation["IdleWallLeftUp180"].enabled = false; 
        
        mAnimation["SlideRight180"].layer = 10;
        mAnimation["SlideRight180"].blendMode = AnimationBlendMode.Blend;
        mAnimation["SlideRight180"].wrapMode = WrapMode.Default;
        mAnimation["SlideRight180"].weight = 0.0f;
        mAnimation["SlideRight180"].AddMixingTransform(myRootNeck);
        mAnimation["SlideRight180"].enabled = false; 
        
        mAnimation["SlideLeft180"].layer = 10;
        mAnimation["SlideLeft180"].blendMode = AnimationBlendMode.Blend;
        mAnimation["SlideLeft180"].wrapMode = WrapMode.Default;
        mAnimation["SlideLeft180"].weight = 0.0f;
        mAnimation["SlideLeft180"].AddMixingTransform(myRootNeck);
        mAnimation["SlideLeft180"].enabled = false; 
        
        // The 360 clips get no mixing transform, so as tongue overlays they act on the whole
        // skeleton, unlike the 180 clips limited to the neck.
        mAnimation["StretchLeft360"].layer = 10;
        mAnimation["StretchLeft360"].blendMode = AnimationBlendMode.Blend;
        mAnimation["StretchLeft360"].wrapMode = WrapMode.Default;
        mAnimation["StretchLeft360"].weight = 0.0f; 
        mAnimation["StretchLeft360"].enabled = false;   
        
        mAnimation["StretchRight360"].layer = 10;
        mAnimation["StretchRight360"].blendMode = AnimationBlendMode.Blend;
        mAnimation["StretchRight360"].wrapMode = WrapMode.Default;
        mAnimation["StretchRight360"].weight = 0.0f; 
        mAnimation["StretchRight360"].enabled = false;   
        
        mAnimation["MomentumLeft360"].layer = 10;
        mAnimation["MomentumLeft360"].blendMode = AnimationBlendMode.Blend;
        mAnimation["MomentumLeft360"].wrapMode = WrapMode.Default;
        mAnimation["MomentumLeft360"].weight = 0.0f;
        mAnimation["MomentumLeft360"].enabled = false;   
        
        mAnimation["MomentumRight360"].layer = 10;
        mAnimation["MomentumRight360"].blendMode = AnimationBlendMode.Blend;
        mAnimation["MomentumRight360"].wrapMode = WrapMode.Default;
        mAnimation["MomentumRight360"].weight = 0.0f;
        mAnimation["MomentumRight360"].enabled = false;   
        
        mAnimation["Fall360"].layer = 10;
        mAnimation["Fall360"].blendMode = AnimationBlendMode.Blend;
        mAnimation["Fall360"].wrapMode = WrapMode.Default;
        mAnimation["Fall360"].weight = 0.0f;
        mAnimation["Fall360"].enabled = false;   
        
        
        //Tongue animation -Can be used in various case (standard animation when it is straight, and 360 when the player is facing the opposit direction)       
        mAnimation["MouthFull"].layer = 5;
        // MouthFull shares layer 5 with the boost clips but is restricted to the head bone, and no
        // starting weight is set for it.
        mAnimation["MouthFull"].blendMode = AnimationBlendMode.Blend;
        mAnimation["MouthFull"].AddMixingTransform(myRootHead);
        
        //Spit
        mAnimation["SpitFront"].layer = 15;
        // Spit clips use layer 15, the highest here, so at full weight they take the head bones
        // from every layer below; UpdateSpitAnimation ramps that weight.
        mAnimation["SpitFront"].blendMode = AnimationBlendMode.Blend;
        mAnimation["SpitFront"].AddMixingTransform(myRootHead);
        
        mAnimation["SpitLeft"].layer = 15;
        mAnimation["SpitLeft"].blendMode = AnimationBlendMode.Blend;
        mAnimation["SpitLeft"].AddMixingTransform(myRootHead);
        
        mAnimation["SpitRight"].layer = 15;
        mAnimation["SpitRight"].blendMode = AnimationBlendMode.Blend;
        mAnimation["SpitRight"].AddMixingTransform(myRootHead);        
    }
    
    /*! \brief Indicate if an additive animation is currently played.
     * 
     */
     public bool IsPlayingAdditiveTongueAnimation()
     {
        // True from AddTongueAnimation until the closing ramp ends or StopTongueAnimation runs,
        // including while the weight is still ramping up or down.
        return mCurrentTongueAnimation != null;
     }
    
    /*! \brief Update.
     * 
     */
    void Update() 
    {
        // Overlay ramps freeze once the owner's level outro starts: weights and timers keep their
        // last values and no mouth notices are sent.
        if (false == myOwner.IsLevelOutroStarted)
        {
            UpdateTongueAnimation();
            UpdateSpitAnimation();
        }
    }
    
    /*! \brief Get a playing animation weight.
     * 
     * \param Animation The animation name to read.
     * 
     * \return The animation weight. Return 0 if not played.
     * 
     */
    public float GetAnimationWeight(string Animation)
    {
        // Reads the weight straight from the clip's state, so a clip that is fading out reports
        // its current, partial weight.
        return mAnimation[Animation].weight;
    }
    
    /*! \brief Update the spit additive animation.
     * 
     */
    void UpdateSpitAnimation()
    {
        // Off needs no work; the other two states rely on mCurrentSpitAnimation having been set by
        // AddSpitAnimation.
        switch (mCurrentSpitAnimationState)
        {
        case SpitAnimationState.Increasing:
            mSpitAdditiveAnimationTimer += Time.deltaTime;
            // Weight rises linearly with elapsed time: with a 0.1 s half duration, 0.05 s gives
            // 0.5, and at 0.1 s it reaches 1.
            float lWeight = Mathf.Clamp01(mSpitAdditiveAnimationTimer / mySpitHalfDuration);
            mCurrentSpitAnimation.weight = lWeight;
            if (lWeight >= 1.0f)
            {
                // The timer restarts so the decreasing half also measures from zero.
                mSpitAdditiveAnimationTimer = 0.0f;
                mCurrentSpitAnimationState = SpitAnimationState.Decreasing;
            }
            break;
        case SpitAnimationState.Decreasing:
            mSpitAdditiveAnimationTimer += Time.deltaTime;
            // Mirror of the rise: 0.05 s into this half gives a weight of 0.5, and it reaches 0 at
            // the half duration.
            lWeight = 1.0f - Mathf.Clamp01(mSpitAdditiveAnimationTimer / mySpitHalfDuration);
            mCurrentSpitAnimation.weight = lWeight;
            if (lWeight <= 0.0f)
            {
                // Disables the clip and drops the reference, so the next AddSpitAnimation finds
                // nothing to cut off and the Off case does nothing meanwhile.
                mCurrentSpitAnimation.enabled = false;
                mCurrentSpitAnimation.weight = 0.0f;
                mCurrentSpitAnimation = null;
                mCurrentSpitAnimationState = SpitAnimationState.Off;
            }
            break;
        }        
    }
    
    /*! \brief Update the tongue additive animation.
     * 
     */
    void UpdateTongueAnimation()
    {
        // Advanced once per frame from Update; the Off state does nothing, and the other states
        // rely on the clip set by AddTongueAnimation.
        switch (mCurrentTongueAnimationState)
        {
        case TongueAnimationState.Activating:
            mTongueAdditiveAnimationTimer += Time.deltaTime;
            // lWeight is the ramp progress, and the applied weight is that progress times the
            // speed-up ratio, clamped; at 0.1 s of a 0.2 s ramp with ratio 1.25, progress is 0.5
            // and weight 0.625.
            float lWeight = Mathf.Clamp01(mTongueAdditiveAnimationTimer / myMouthOpeningDuration);
            mCurrentTongueAnimation.weight = Mathf.Clamp01(lWeight * myAdditiveTongueAnimationSpeedUpRatio);
            // Rewritten every frame so the clip stays on the pose chosen from the tongue direction
            // rather than playing forward.
            mCurrentTongueAnimation.normalizedTime = mNormalizedTimeTongueAnimation;
            // The state change waits for the unscaled progress, not the applied weight, to reach
            // 1, so the mouth-open notice comes after the full opening duration.
            if (lWeight >= 1.0f)
            {
                //Notify the tongue controller
                myTongueController.MouthIsNowOpen();
                
                //Next step
                mCurrentTongueAnimationState = TongueAnimationState.Stable;
            }
            break;
        case TongueAnimationState.Stable:
            // Weight is forced to 1 every frame while stable, so no other write to this clip's
            // weight lasts beyond a frame.
            mCurrentTongueAnimation.weight = 1.0f;
            mCurrentTongueAnimation.normalizedTime = mNormalizedTimeTongueAnimation;
            break;
        case TongueAnimationState.Desactivating:
            mTongueAdditiveAnimationTimer += Time.deltaTime;
            // The closing ramp is not scaled by the speed-up ratio; it continues from the timer
            // preset by ReleaseTongueAnimation, which matches the weight the clip had at release.
            lWeight = 1.0f - Mathf.Clamp01(mTongueAdditiveAnimationTimer / myMouthOpeningDuration);
            mCurrentTongueAnimation.weight = lWeight;
            mCurrentTongueAnimation.normalizedTime = mNormalizedTimeTongueAnimation;
            if (lWeight <= 0.0f)
            {
                // The clip is reset and released before the controller hears that the mouth is
                // closed, so IsPlayingAdditiveTongueAnimation already returns false during that
                // notice.
                mCurrentTongueAnimation.enabled = false;
                mCurrentTongueAnimation.normalizedTime = 0f;
                mCurrentTongueAnimation.weight = 0f;
                mCurrentTongueAnimation = null;
                mCurrentTongueAnimationState = TongueAnimationState.Off;
                
                //Notify the tongue controller
                myTongueController.MouthIsNowClose();
            }
            break;
        }
    }
    
    /*! \brief Set the normalized angle in the tongue animation.
     * 
     *  \param Is360 If the animation is a 360 animation.
     *  \param Direction 360 Direction
     * 
     */
    void SetNormalizedAngle(bool Is360, Vector3 Direction)
    {
        // Angles are measured from the player's left axis, the negated right of the owner
        // transform; Vector3.Angle gives an unsigned value from 0 to 180 degrees.
        float lAngle = 0.0f;
        if (true == Is360)
        {
            lAngle = Vector3.Angle(-mTransform.right, Direction);
            // For directions on the player's downward side, the angle is mirrored to 360 minus it,
            // giving a full turn: left 0, up 90, right 180, down 270.
            if (Vector3.Dot(Direction, mTransform.up) < 0.0f)
            {
                lAngle = 360.0f - lAngle;
            }
            
            // Divided by a full turn, so straight down gives 270 / 360 = 0.75 as the clip's
            // normalized time.
            mNormalizedTimeTongueAnimation = Mathf.Clamp01(lAngle / 360.0f);
        }
        else
        {
            // Half-turn clips use only the unsigned angle, so up and down map to the same value:
            // left 0, up or down 0.5, right 1.
            lAngle = Vector3.Angle(-mTransform.right, Direction);
            mNormalizedTimeTongueAnimation = Mathf.Clamp01(lAngle / 180.0f);
        }
    }
    
    /*! \brief Add the spit animation.
     * 
     */
    public void AddSpitAnimation()
    {
        //Stop any current spit animation
        if (mCurrentSpitAnimation != null)
        {
            // A spit started while another is running cuts the old one off at once instead of
            // letting it fade.
            mCurrentSpitAnimation.enabled = false;
            mCurrentSpitAnimation.weight = 0.0f;
            mCurrentSpitAnimation = null;
        }

        mCurrentSpitAnimationState = SpitAnimationState.Increasing;
        
        // While falling, the front spit clip is used. Otherwise the side follows IsLookingLeft as
        // last set by a play call.
        if (true == IsPlayingAnimationsType(AnimationType.Fall, false))
        {
            mCurrentSpitAnimation = mAnimation["SpitFront"];
        }
        else
        {
            if (true == IsLookingLeft)
            {
                mCurrentSpitAnimation = mAnimation["SpitLeft"];
            }
            else
            {
                mCurrentSpitAnimation = mAnimation["SpitRight"];
            }
        }
        
        mSpitAdditiveAnimationTimer = 0.0f;
        
        mCurrentSpitAnimationState = SpitAnimationState.Increasing;
        // Enabled at zero weight so it fades in from the first UpdateSpitAnimation call rather
        // than appearing at full strength.
        mCurrentSpitAnimation.weight = 0.0f;
        mCurrentSpitAnimation.enabled = true;
    }
    
    /*! \brief Add the tongue animation.
     * 
     *  \param Direction The tongue 360 normalized angle.
     * 
     */
    public void AddTongueAnimation(Vector3 Direction)
    {
        // Clears any previous tongue overlay first; this also sends the controller an open and
        // then a close notice, even when no overlay was active.
        StopTongueAnimation();
        
        // The tongue clip is chosen from the body clip playing now, using the priority order of
        // GetPlayingAnimationType, together with the current facing.
        switch (GetPlayingAnimationType())
        {
            case AnimationType.IdleWall:
                if (true == IsLookingLeft)
                {
                    mCurrentTongueAnimation = mAnimation["IdleWallLeftUp180"];
                }
                else
                {
                    mCurrentTongueAnimation = mAnimation["IdleWallRightUp180"];
                }
                // Wall, ground, ceiling and slide clips are 180-degree clips, so their angle is
                // mapped over a half turn.
                SetNormalizedAngle(false, Direction);
                break;
            case AnimationType.Sleep:
            case AnimationType.IdleGround:
            case AnimationType.WakeUp:
                if (true == IsLookingLeft)
                {
                    mCurrentTongueAnimation = mAnimation["IdleGroundLeft180"];
                }
                else
                {
                    mCurrentTongueAnimation = mAnimation["IdleGroundRight180"];
                }
                SetNormalizedAngle(false, Direction);
                break;
            case AnimationType.IdleCeiling:
                if (true == IsLookingLeft)
                {
                    mCurrentTongueAnimation = mAnimation["IdleCeilingLeft180"];
                }
                else
                {
                    mCurrentTongueAnimation = mAnimation["IdleCeilingRight180"];
                }
                SetNormalizedAngle(false, Direction);
                break;
            // Pendulum and stretch both use the stretch 360 clips with a full-turn angle.
            case AnimationType.Pendulum:
            case AnimationType.Stretch:
                if (true == IsLookingLeft)
                {
                    mCurrentTongueAnimation = mAnimation["StretchLeft360"];
                }
                else
                {
                    mCurrentTongueAnimation = mAnimation["StretchRight360"];
                }
                SetNormalizedAngle(true, Direction);
                break;
            case AnimationType.Momentum:
                if (true == IsLookingLeft)
                {
                    mCurrentTongueAnimation = mAnimation["MomentumLeft360"];
                }
                else
                {
                    mCurrentTongueAnimation = mAnimation["MomentumRight360"];
                }
                SetNormalizedAngle(true, Direction);
                break;
            case AnimationType.Fall:
                // Fall has one clip for both sides, so IsLookingLeft is not consulted.
                mCurrentTongueAnimation = mAnimation["Fall360"];
                SetNormalizedAngle(true, Direction);
                break;
            case AnimationType.Slide:
                if (true == IsLookingLeft)
                {
                    mCurrentTongueAnimation = mAnimation["SlideLeft180"];
                }
                else
                {
                    mCurrentTongueAnimation = mAnimation["SlideRight180"];
                }
                SetNormalizedAngle(false, Direction);
                break;
            // Any other result, including None when no listed body clip is playing, falls back to
            // the momentum 360 clips.
            default:
                if (true == IsLookingLeft)
                {
                    mCurrentTongueAnimation = mAnimation["MomentumLeft360"];
                }
                else
                {
                    mCurrentTongueAnimation = mAnimation["MomentumRight360"];
                }
                SetNormalizedAngle(true, Direction);
                break;
        }

        // The overlay is armed only when a clip was found for the chosen name.
        if (mCurrentTongueAnimation != null)
        {
            mCurrentTongueAnimation.enabled = true;
            mCurrentTongueAnimation.normalizedTime = mNormalizedTimeTongueAnimation;
            mCurrentTongueAnimation.weight = 0.0f;
            // Forced onto layer 10 here as well as in SetAnimations, so the overlay stays above
            // the rebound layer.
            mCurrentTongueAnimation.layer = 10;
            
            //Next step
            mCurrentTongueAnimationState = TongueAnimationState.Activating;
            // The timer starts at 0 so the opening ramp runs its full myMouthOpeningDuration.
            mTongueAdditiveAnimationTimer = 0.0f;
        }
    }
    
    /*! \brief Release the tongue animation.
     * 
     */
    public void ReleaseTongueAnimation()
    {
        // Works from any tongue state, including mid-opening; with no clip held it does nothing
        // and sends no close notice.
        if (mCurrentTongueAnimation != null)
        {
            if (mCurrentTongueAnimation.weight < 1.0f)
            {
                // Presets elapsed time so the closing formula 1 - timer / duration starts at the
                // current weight: weight 0.6 with 0.2 s gives 0.08 s, and 1 - 0.08 / 0.2 = 0.6.
                mTongueAdditiveAnimationTimer = (1.0f - mCurrentTongueAnimation.weight) * myMouthOpeningDuration;
            }
            else
            {
                // At full weight the close starts from zero elapsed time and takes the full
                // duration.
                mTongueAdditiveAnimationTimer = 0.0f;
            }
            
            //Next step
            mCurrentTongueAnimationState = TongueAnimationState.Desactivating;
        }
    }
    
    /*! \brief Stop the tongue animation.
     * 
     */
    public void StopTongueAnimation()
    {
        // Unlike ReleaseTongueAnimation, this removes the overlay immediately, with no fade.
        if (mCurrentTongueAnimation != null)
        {
            mCurrentTongueAnimation.enabled = false;
            mCurrentTongueAnimation.normalizedTime = 0f;
            mCurrentTongueAnimation.weight = 0f;
            mCurrentTongueAnimation = null;
            mCurrentTongueAnimationState = TongueAnimationState.Off;
        }
       
        // Both notices are sent whether or not a clip was active, open first, so the close notice
        // is always the last one the controller receives from this call.
        myTongueController.MouthIsNowOpen();
        myTongueController.MouthIsNowClose();
    }
    
    /*! \brief Get the current animation type.
     * 
     * \return The current animation type. If not used by this class, AnimationType.None is returned. 
     * 
     */
    public AnimationType GetPlayingAnimationType()
    {
        // Types are tested in a fixed order and the first match wins. During a cross-fade where an
        // idle ground clip and a momentum clip both play, IdleGround is returned.
        if (IsPlayingAnimationsType(AnimationType.IdleGround, true))
        {
            return AnimationType.IdleGround;
        }
        else if (IsPlayingAnimationsType(AnimationType.IdleWall, true))
        {
            return AnimationType.IdleWall;
        }
        else if (IsPlayingAnimationsType(AnimationType.IdleCeiling, true))
        {
            return AnimationType.IdleCeiling;
        }
        else if (IsPlayingAnimationsType(AnimationType.Momentum, true))
        {
            return AnimationType.Momentum;
        }
        else if (IsPlayingAnimationsType(AnimationType.Pendulum, true))
        {
            return AnimationType.Pendulum;
        }
        else if (IsPlayingAnimationsType(AnimationType.Stretch, true))
        {
            return AnimationType.Stretch;
        }
        else if (IsPlayingAnimationsType(AnimationType.Fall, true))
        {
            return AnimationType.Fall;
        }
        else if (IsPlayingAnimationsType(AnimationType.Slingshot, true))
        {
            return AnimationType.Slingshot;
        }
        else if (IsPlayingAnimationsType(AnimationType.ReboundMomentum, true))
        {
            return AnimationType.ReboundMomentum;
        }
        else if (IsPlayingAnimationsType(AnimationType.ReboundFall, true))
        {
            return AnimationType.ReboundFall;
        }
        else if (IsPlayingAnimationsType(AnimationType.Slide, true))
        {
            return AnimationType.Slide;
        }
        else if (IsPlayingAnimationsType(AnimationType.WakeUp, true))
        {
            return AnimationType.WakeUp;
        }
        
       
        // Sleep and Ending are not tested here, so while only those play the result is None.
        return AnimationType.None;
    }
    
    /*! \brief Is one of the playing animations of a given type.
     * 
     * \param Type
     * 
     * \return True if yes, false if not.
     * 
     */
    public bool IsPlayingAnimationsType(AnimationType Type, bool Debug = false)
    {
        // Each type maps to the set of clip names that count as it, and the result is true if any
        // one of them is playing.
        switch (Type)
        {
        case AnimationType.Ending:
            // Ending checks a single clip when the profile's game mode is Easy, and six
            // surface-specific ending clips in every other mode.
            if (Profile.Instance.GetGameMode() == GameMode.Easy)
            {
                return IsPlayingSpecificAnimation("EndingEasyRight", Debug);
            }
            else
            {
                return IsPlayingSpecificAnimation("EndingGroundLeft", Debug) || IsPlayingSpecificAnimation("EndingGroundRight", Debug) || IsPlayingSpecificAnimation("EndingCeilingLeft", Debug) || IsPlayingSpecificAnimation("EndingCeilingRight", Debug) || IsPlayingSpecificAnimation("EndingWallLeftUp", Debug) || IsPlayingSpecificAnimation("EndingWallRightUp", Debug); 
            }
        case AnimationType.Sleep:
            return IsPlayingSpecificAnimation("SleepIdleLeft", Debug) || IsPlayingSpecificAnimation("SleepIdleRight", Debug) || IsPlayingSpecificAnimation("SleepIdleCeilingLeft", Debug) || IsPlayingSpecificAnimation("SleepIdleCeilingRight", Debug) || IsPlayingSpecificAnimation("SleepIdleWallLeftUp", Debug) || IsPlayingSpecificAnimation("SleepIdleWallRightUp", Debug); 
        case AnimationType.IdleGround:
            return IsPlayingSpecificAnimation("IdleGroundLeft", Debug) || IsPlayingSpecificAnimation("IdleGroundRight", Debug); 
        case AnimationType.IdleWall:
            return IsPlayingSpecificAnimation("IdleWallLeftUp", Debug) || IsPlayingSpecificAnimation("IdleWallRightUp", Debug); 
        case AnimationType.IdleCeiling:
            return IsPlayingSpecificAnimation("IdleCeilingLeft", Debug) || IsPlayingSpecificAnimation("IdleCeilingRight", Debug); 
        case AnimationType.Momentum:
            return IsPlayingSpecificAnimation("MomentumLeft", Debug) || IsPlayingSpecificAnimation("MomentumRight", Debug); 
        case AnimationType.Pendulum:
            // The switch and exit clips count as pendulum too, so transitions in and out of the
            // swing still report Pendulum.
            return IsPlayingSpecificAnimation("PendulumLeft", Debug) || IsPlayingSpecificAnimation("PendulumRight", Debug) || IsPlayingSpecificAnimation("PendulumLeftFast", Debug) || IsPlayingSpecificAnimation("PendulumRightFast", Debug) || IsPlayingSpecificAnimation("PendulumSwitch", Debug) || IsPlayingSpecificAnimation("PendulumLeftExit", Debug) || IsPlayingSpecificAnimation("PendulumRightExit", Debug); 
        case AnimationType.Slide:
            return IsPlayingSpecificAnimation("SlideLeft", Debug) || IsPlayingSpecificAnimation("SlideRight", Debug); 
        case AnimationType.Stretch:
            return IsPlayingSpecificAnimation("StretchLeft", Debug) || IsPlayingSpecificAnimation("StretchRight", Debug); 
        case AnimationType.Fall:
            // Fall includes the momentum-to-fall transitions, with and without the 1 suffix, so
            // AddSpitAnimation and the rebound selector treat them as falling.
            return IsPlayingSpecificAnimation("Fall", Debug) || IsPlayingSpecificAnimation("MomentumLeft2Fall", Debug) || IsPlayingSpecificAnimation("MomentumRight2Fall", Debug) 
                    || IsPlayingSpecificAnimation("MomentumLeft2Fall1", Debug) || IsPlayingSpecificAnimation("MomentumRight2Fall1", Debug); 
            //Rebounds
        case AnimationType.ReboundFall:
            // Covers the eight angle-specific rebound fall clips, which have no side.
            return IsPlayingSpecificAnimation("Rebound0Fall", Debug) || IsPlayingSpecificAnimation("Rebound45Fall", Debug) || IsPlayingSpecificAnimation("Rebound90Fall", Debug) || IsPlayingSpecificAnimation("Rebound135Fall", Debug) || IsPlayingSpecificAnimation("Rebound180Fall", Debug) || 
                   IsPlayingSpecificAnimation("Rebound225Fall", Debug) || IsPlayingSpecificAnimation("Rebound270Fall", Debug) || IsPlayingSpecificAnimation("Rebound315Fall", Debug); 
        case AnimationType.ReboundMomentum:
            // Covers all 32 momentum rebound clips: eight angles, two sides, with and without the
            // 1 suffix.
            return IsPlayingSpecificAnimation("Rebound0MomentumLeft", Debug) || IsPlayingSpecificAnimation("Rebound45MomentumLeft", Debug) || IsPlayingSpecificAnimation("Rebound90MomentumLeft", Debug) || IsPlayingSpecificAnimation("Rebound135MomentumLeft", Debug) || IsPlayingSpecificAnimation("Rebound180MomentumLeft", Debug) || 
                   IsPlayingSpecificAnimation("Rebound225MomentumLeft", Debug) || IsPlayingSpecificAnimation("Rebound270MomentumLeft", Debug) || IsPlayingSpecificAnimation("Rebound315MomentumLeft", Debug) || IsPlayingSpecificAnimation("Rebound0MomentumRight", Debug) || IsPlayingSpecificAnimation("Rebound45MomentumRight", Debug) || IsPlayingSpecificAnimation("Rebound90MomentumRight", Debug) || 
                   IsPlayingSpecificAnimation("Rebound135MomentumRight", Debug) || IsPlayingSpecificAnimation("Rebound180MomentumRight", Debug) || IsPlayingSpecificAnimation("Rebound225MomentumRight", Debug) || IsPlayingSpecificAnimation("Rebound270MomentumRight", Debug) || IsPlayingSpecificAnimation("Rebound315MomentumRight", Debug) || 
                   IsPlayingSpecificAnimation("Rebound0MomentumLeft1", Debug) || IsPlayingSpecificAnimation("Rebound45MomentumLeft1", Debug) || IsPlayingSpecificAnimation("Rebound90MomentumLeft1", Debug) || IsPlayingSpecificAnimation("Rebound135MomentumLeft1", Debug) || IsPlayingSpecificAnimation("Rebound180MomentumLeft1", Debug) || 
                   IsPlayingSpecificAnimation("Rebound225MomentumLeft1", Debug) || IsPlayingSpecificAnimation("Rebound270MomentumLeft1", Debug) || IsPlayingSpecificAnimation("Rebound315MomentumLeft1", Debug) || IsPlayingSpecificAnimation("Rebound0MomentumRight1", Debug) || IsPlayingSpecificAnimation("Rebound45MomentumRight1", Debug) || IsPlayingSpecificAnimation("Rebound90MomentumRight1", Debug) || 
                   IsPlayingSpecificAnimation("Rebound135MomentumRight1", Debug) || IsPlayingSpecificAnimation("Rebound180MomentumRight1", Debug) || IsPlayingSpecificAnimation("Rebound225MomentumRight1", Debug) || IsPlayingSpecificAnimation("Rebound270MomentumRight1", Debug) || 
                   IsPlayingSpecificAnimation("Rebound315MomentumRight1", Debug); 
        case AnimationType.Slingshot:
            return IsPlayingSpecificAnimation("SlingshotLeft", Debug) || IsPlayingSpecificAnimation("SlingshotRight", Debug);
        case AnimationType.WakeUp:
            return IsPlayingSpecificAnimation("WakeUpLeft", Debug) || IsPlayingSpecificAnimation("WakeUpRight", Debug);
        }
        
        
        // Types with no case above, such as None, Landing or Rebound, report false.
        return false;
    }
    
    /*! \brief Is the given animation playing.
     * 
     * \param AnimationName The animation to test.
     * \param IsDebug Print debug or not.
     * 
     * \return True if yes, false if not.
     * 
     */
    public bool IsPlayingSpecificAnimation(string AnimationName, bool IsDebug = false)
    {
        // Delegates to the Animation component's IsPlaying for the named clip.
        return mAnimation.IsPlaying(AnimationName);
    }
    
    /*! \brief Stop the given animation.
     * 
     * Use carefully! It can have side effect on the rest of the animation system.
     * 
     * \param AnimationName The animation to stop.
     * 
     */
    public void StopAnimation(string AnimationName)
    {
        // Stops only the named clip, removing its contribution at once instead of fading it out.
        mAnimation.Stop(AnimationName);
    }
    
    /*! \brief Play an animation depending the the current animation in the animation queue.
     * 
     *  \param Anim The animation type.
     *  \param Direction The direction that indicates if the player is looking left.
     *  \param BlendDuration The blending duration between the current animation and the next animation.
     *  
     *  \return The animation name played. Otherwise, empty if none are played.
     * 
     */
    public string PlayReboundSequenceAnimation(AnimationType Anim, Vector3 Direction, float BlendDuration)
    {
        // During the outro, an empty name is returned, so callers can see that no clip was chosen.
        if (myOwner.IsLevelOutroStarted)
        {
            return string.Empty;
        }
        
        //Init.
        string lAnimationName = string.Empty;
        // Optional clip to queue after the main one; only the fall branches set it.
        string lAnimationQueue = string.Empty;
        
        // A sequence value of zero or less selects the base clip names; a positive value is
        // appended to them, so 1 turns MomentumLeft into MomentumLeft1.
        if (myOwner.myReboundSequenceValue <= 0)
        {
            switch (Anim)
            {
            case AnimationType.Momentum:              
                // Momentum refreshes facing from Direction, while the fall branch below keeps the
                // facing already stored.
                IsLookingLeft = IsLeftTypeAnimation(Anim, Direction);
                if (true == IsLookingLeft)
                {
                    lAnimationName = "MomentumLeft";
                }
                else
                {
                    lAnimationName = "MomentumRight";
                }   
                break;
            case AnimationType.Fall:
                if (true == IsLookingLeft)
                {
                    lAnimationName = "MomentumLeft2Fall";
                }
                else
                {
                    lAnimationName = "MomentumRight2Fall";
                }   
                // The transition clip plays first and the Fall clip is queued behind it.
                lAnimationQueue = "Fall";
                break;
            case AnimationType.Rebound:  
                IsLookingLeft = IsLeftTypeAnimation(Anim, Direction);
                // Already falling means a side-less clip for the rebound direction, so direction
                // Bottom gives Rebound270Fall.
                if (true == IsPlayingAnimationsType(AnimationType.Fall, false))
                {
                    lAnimationName = "Rebound" + GetDirectionToString(myOwner.myReboundDirection) + "Fall";
                }
                else
                {
                    if (true == IsPlayingAnimationsType(AnimationType.Stretch, false))
                    { 
                        // Stretch rebound clips exist only for the 45, 90 and 135 groups set up in
                        // SetAnimations.
                        IsLookingLeft = IsLeftTypeAnimation(Anim, Direction);
                        if (true == IsLookingLeft)
                        {
                            lAnimationName = "Rebound" + GetDirectionToString(myOwner.myReboundDirection) + "StretchLeft";
                        }
                        else
                        {
                            lAnimationName = "Rebound" + GetDirectionToString(myOwner.myReboundDirection) + "StretchRight";
                        } 
                    }
                    else
                    {
                        if (true == IsLookingLeft)
                        {
                            // Direction TopLeft with a left facing gives Rebound45MomentumLeft.
                            lAnimationName = "Rebound" + GetDirectionToString(myOwner.myReboundDirection) + "MomentumLeft";
                        }
                        else
                        {
                            lAnimationName = "Rebound" + GetDirectionToString(myOwner.myReboundDirection) + "MomentumRight";
                        }  
                    }
                }                
                break;
            default:
                // Other types produce no name, so nothing is played and an empty string is
                // returned.
                Debug.LogWarning("No Rebound animation ? For: " + Anim);
                break;
            }
        }
        else
        {
            switch (Anim)
            {
            case AnimationType.Momentum:
                IsLookingLeft = IsLeftTypeAnimation(Anim, Direction);
                if (true == IsLookingLeft)
                {
                    lAnimationName = "MomentumLeft" + myOwner.myReboundSequenceValue;
                }
                else
                {
                    lAnimationName = "MomentumRight" + myOwner.myReboundSequenceValue;
                }
                break;
            case AnimationType.Fall:
                if (true == IsLookingLeft)
                {
                    lAnimationName = "MomentumLeft2Fall" + myOwner.myReboundSequenceValue;
                }
                else
                {
                    lAnimationName = "MomentumRight2Fall" + myOwner.myReboundSequenceValue;
                }   
                lAnimationQueue = "Fall";
                break;
            case AnimationType.Rebound:
                IsLookingLeft = IsLeftTypeAnimation(Anim, Direction);
                if (true == IsPlayingAnimationsType(AnimationType.Fall, false))
                {
                    lAnimationName = "Rebound" + GetDirectionToString(myOwner.myReboundDirection) + "Fall";
                }
                else
                {
                    if (true == IsLookingLeft)
                    {
                        // Sequence rebounds skip the stretch variants and append the sequence
                        // value; TopRight, facing right, with value 1 gives
                        // Rebound135MomentumRight1.
                        lAnimationName = "Rebound" + GetDirectionToString(myOwner.myReboundDirection) + "MomentumLeft" + myOwner.myReboundSequenceValue;
                    }
                    else
                    {
                        lAnimationName = "Rebound" + GetDirectionToString(myOwner.myReboundDirection) + "MomentumRight" + myOwner.myReboundSequenceValue;
                    }  
                }
                break;
            default:
                // Other types produce no name, so nothing is played and an empty string is
                // returned.
                Debug.LogWarning("No Rebound animation ? For: " + Anim);
                break;
            }
        }
        
        //Check if something is going on
        if (lAnimationName.Length > 0 && Anim != AnimationType.Rebound) //Rebound animations are not played here
        {
            //Play the animations
            mAnimation.CrossFade(lAnimationName, BlendDuration);
            
            //Check if there is a queue animation
            if (lAnimationQueue.Length > 0)
            {
                // CrossFadeQueued starts the queued clip once the clips playing before it finish,
                // blending over the same duration.
                mAnimation.CrossFadeQueued(lAnimationQueue, BlendDuration);
            }            
        }

        // Rebound names are returned without being played; for the other types, the name returned
        // is the clip just cross-faded.
        return lAnimationName;
    }

    /*! \brief Get the local string of the direction.
     * 
     * \param OctogonalDir The octogonal direction to convert.
     * 
     * \return The local string of the direction. If not used, empty string is used.
     * 
     */
    string GetDirectionToString(OctogonalDirection OctogonalDir)
    {
        // Switches on the owner's rebound direction, which every caller in this class also passes
        // as the argument.
        switch (myOwner.myReboundDirection)
        {
        case OctogonalDirection.Bottom:
            // Mapping: Left 0, TopLeft 45, Top 90, TopRight 135, Right 180, BottomRight 225,
            // Bottom 270, BottomLeft 315, matching the angle part of the rebound clip names
            // configured in SetAnimations.
            return "270";

        case OctogonalDirection.BottomLeft:
            return "315";

        case OctogonalDirection.BottomRight:
            return "225";

        case OctogonalDirection.Left:
            return "0";

        case OctogonalDirection.Right:
            return "180";

        case OctogonalDirection.Top:
            return "90";

        case OctogonalDirection.TopLeft:
            return "45";

        case OctogonalDirection.TopRight:
            return "135";
        }
        
        // Any other direction value yields an empty string after a warning.
        Debug.LogWarning("PlayerAnimationController.GetDirectionToString() : Unsupported direction : " + OctogonalDir.ToString());
        return string.Empty;
    }
  
    /*! \brief Play an animation from its name.
     * 
     *  \param AnimationName The animation name.
     * 
     */
    public void PlayAnimation(string AnimationName, float BlendDuration)
    {
        // Plays the named clip with no transition, so the 0 duration goes unused; facing then
        // comes from the name, or stays unchanged if the name shows no single side.
        PlayAnimation(string.Empty, AnimationName, 0.0f, BlendDuration);
    }
    
    /*! \brief Play an animation from its name.
     * 
     *  \param AnimationName The animation name.
     * 
     */
    public AnimationState PlayAnimation(string TransitionAnimationName, string AnimationName, float TransitionBlendDuration, float BlendDuration)
    {
        // Stays null unless a transition is given, since only the queued main clip's state is
        // returned.
        AnimationState lQueuedAnimation = null;
        
        // During the outro nothing is played and null is returned.
        if (myOwner.IsLevelOutroStarted)
        {
            return null;
        }
                
        //Update the left property if needed
        if ((true == AnimationName.Contains("Left")) && (false == AnimationName.Contains("Right")))
        {
            // A name with Left and no Right, such as IdleGroundLeft, means facing left.
            IsLookingLeft = true;
        }
        else if ((false == AnimationName.Contains("Left")) && (true == AnimationName.Contains("Right")))
        {
            // A name with Right and no Left means facing right.
            IsLookingLeft = false;
        }
        else if (AnimationName.Length > 0)
        {
            //Guess with the transition animation name
            //We take into account the case where both side features an animation, so no need to warn the player
            if ((true == TransitionAnimationName.Contains("Left")) && (false == TransitionAnimationName.Contains("Right")))
            {
                // When the main name shows neither side or both, such as Fall, the transition name
                // decides; if that is also neutral, facing is left as it was.
                IsLookingLeft = true;
            }
            else if ((false == TransitionAnimationName.Contains("Left")) && (true == TransitionAnimationName.Contains("Right")))
            {
                IsLookingLeft = false;
            }
        }
        else
        {
            // Reached only when the main name is empty.
            Debug.LogWarning("PlayerAnimationController.PlayAnimation() : Oh oh! Unsupported case!");
        }
        
        //Play the animation
        if (TransitionAnimationName.Length > 0)
        {
            // The transition clip fades in now and the main clip is queued to follow it; the
            // queued state is what the caller receives.
            mAnimation.CrossFade(TransitionAnimationName, TransitionBlendDuration);
            lQueuedAnimation = mAnimation.CrossFadeQueued(AnimationName, BlendDuration);
        }
        else
        {
            // Without a transition, the main clip cross-fades in directly and null is returned.
            mAnimation.CrossFade(AnimationName, BlendDuration);
        }
        
        return lQueuedAnimation;
    }
    
    /*! \brief Play an animation depending the the current animation in the animation queue.
     * 
     *  \param AnimationType The animation type.
     *  \param Direction The direction that indicates if the player is looking left.
     *  \param BlendDuration The blending duration between the current animation and the next animation.
     * 
     */
    public void PlayAnimation(AnimationType AnimationType, Vector3 Direction, float BlendDuration)
    {
        // Forwards with no transition type and direction use on, so the clip name gets a Left or
        // Right suffix.
        PlayAnimation(global::AnimationType.None, AnimationType, Direction, 0.0f, BlendDuration);
    }
    
    public void PlayAnimation(AnimationType AnimationType, Vector3 Direction, float BlendDuration, bool IsAnimationUseDirection)
    {
        // Forwards with no transition type, leaving the caller to decide whether the name gets a
        // side suffix.
        PlayAnimation(global::AnimationType.None, AnimationType, Direction, 0.0f, BlendDuration, IsAnimationUseDirection);
    }
    
    /*! \brief Play an animation depending the the current animation in the animation queue.
     * 
     *  \param TransitionFromAnimationType The current animation.
     *  \param AnimationToType The animation type to play.
     *  \param Direction The direction that indicates if the player is looking left.
     *  \param TransitionBlendDuration The blending duration between the first and second animation.
     *  \param BlendDuration The blending duration between the current animation and the next animation.
     *  \param IsAnimationUseDirection If the animation use direction.
     * 
     * 
     */
    public void PlayAnimation(AnimationType TransitionFromAnimationType, AnimationType AnimationToType, Vector3 Direction, float TransitionBlendDuration, float BlendDuration)
    {
        // Defaults to using direction, so the clip name gets a Left or Right suffix.
        PlayAnimation(TransitionFromAnimationType, AnimationToType, Direction, TransitionBlendDuration, BlendDuration, true);
    }
    
    public void PlayAnimation(AnimationType TransitionFromAnimationType, AnimationType AnimationToType, Vector3 Direction, float TransitionBlendDuration, float BlendDuration, bool IsAnimationUseDirection)
    {
        // During the outro, play requests are ignored.
        if (myOwner.IsLevelOutroStarted)
        {
            return;
        }
        
        //Init
        string lAnimationToName = AnimationToType.ToString();
        
        //Check if one of the animation are left or right orientated
        IsLookingLeft = IsLeftTypeAnimation(AnimationToType, Direction);
        // Names are built from the enum name, with Left or Right appended only when direction is
        // used; facing is updated from Direction either way.
        if (true == IsAnimationUseDirection)
        {
            if (true == IsLookingLeft)
            {
                lAnimationToName += "Left";
            }
            else
            {
                lAnimationToName += "Right";
            }
        }
        
        //specific
        if (true == lAnimationToName.Contains("Wall"))
        {
            // Wall clips carry an Up suffix, so IdleWall facing left becomes IdleWallLeftUp, and
            // IdleWall without direction becomes IdleWallUp.
            lAnimationToName += "Up";
        }
        
        // With a from-type, a matching transition clip is looked up; with None, the main clip is
        // played directly.
        if (TransitionFromAnimationType != AnimationType.None)
        {
            //Do we have a transition animation ?
            string lTransitionAnimationName = GetTransitionAnimationName(TransitionFromAnimationType, AnimationToType, IsLookingLeft);
            // Landing to IdleGround facing right cross-fades LandingGroundRight, then queues
            // IdleGroundRight behind it.
            if (lTransitionAnimationName.Length > 0)
            {
                //We do have a transition animation
                mAnimation.CrossFade(lTransitionAnimationName, TransitionBlendDuration);
                
                //Queue the main animation
                mAnimation.CrossFadeQueued(lAnimationToName, BlendDuration);
            }
            else
            {
                //We do not have a transition animation
                mAnimation.CrossFade(lAnimationToName, BlendDuration);            
            }
        }
        else
        {
            //Play the animation
            mAnimation.CrossFade(lAnimationToName, BlendDuration);      
        }
    }
    
    /*! \brief Get the transition animation name.
     * 
     *  \param TransitionFromAnimationType The animation to transition from.
     *  \param AnimationToType The animation to transition to.
     *  \return If there is no transition animation, return is empty.
     * 
     */
    string GetTransitionAnimationName(AnimationType TransitionFromAnimationType, AnimationType AnimationToType, 
        bool IsLeft)
    {
        // Only four from-types have transitions: Landing to the three idles, Pendulum to Momentum,
        // Stretch to Pendulum or Momentum, and Momentum to Fall.
        switch (TransitionFromAnimationType)
        {
            case AnimationType.Landing:
            switch (AnimationToType)
            {
                case AnimationType.IdleCeiling:     
                    if (IsLeft)
                    {
                        return "LandingCeilingLeft";
                    }
                    else
                    {
                        return "LandingCeilingRight";
                    }

                case AnimationType.IdleGround:     
                    if (IsLeft)
                    {
                        return "LandingGroundLeft";
                    }
                    else
                    {
                        return "LandingGroundRight";
                    }

                case AnimationType.IdleWall:     
                    if (IsLeft)
                    {
                        return "LandingWallLeftUp";
                    }
                    else
                    {
                        return "LandingWallRightUp";
                    }
            }
            // Landing to any other type falls through to the error below.
            break;

            case AnimationType.Pendulum:

                switch (AnimationToType)
                {
                    case AnimationType.Momentum:
                    if (IsLeft)
                    {
                        return "PendulumLeftExit";
                    }
                    else
                    {
                        return "PendulumRightExit";
                    }
                }
                // Pendulum to anything but Momentum falls through to the error below.
                break;

            case AnimationType.Stretch:

                switch (AnimationToType)
                {
                    case AnimationType.Pendulum:
                    if (IsLeft)
                    {
                        return "StretchLeft2PendulumLeft";
                    }
                    else
                    {
                        return "StretchRight2PendulumRight";
                    }

                    case AnimationType.Momentum:
                    if (IsLeft)
                    {
                        // Stretch to Momentum goes through the slingshot clip, which
                        // GetPlayingAnimationType reports as Slingshot while it plays.
                        return "SlingshotLeft";
                    }
                    else
                    {
                        return "SlingshotRight";
                    }
                }
                break;

            case AnimationType.Momentum:
                switch (AnimationToType)
                {
                    case AnimationType.Fall:
                    if (IsLeft)
                    {
                        return "MomentumLeft2Fall";
                    }
                    else
                    {
                        return "MomentumRight2Fall";
                    }
                }
                // Momentum to anything but Fall falls through to the error below.
                break;
        }

        // Any pair without a transition logs an error and returns empty, and PlayAnimation then
        // cross-fades the main clip directly.
        Debug.LogError("PlayerAnimationController.GetTransitionAnimationName() : Unsupported transition!");
        return string.Empty;
    }
    
    /*! \brief Return if the animation feature a left looking animation.
     * 
     *  \param AnimationType The animation type.
     *  \param Direction The player orientation in 3d.
     *  
     * 
     */
    bool IsLeftTypeAnimation(global::AnimationType AnimationType, Vector3 Direction)
    {
        // Each listed type and every other type get the same answer from IsLeftStandardAnimation,
        // so the type does not change the result.
        switch (AnimationType)
        {
            case global::AnimationType.IdleGround:
            case global::AnimationType.IdleWall:
            case global::AnimationType.IdleCeiling:
            case global::AnimationType.Landing:
            case global::AnimationType.Stretch:    
            case global::AnimationType.Slingshot:
            case global::AnimationType.Pendulum:
            case global::AnimationType.Momentum:
            case global::AnimationType.Fall:
            case global::AnimationType.Rebound:
                    return IsLeftStandardAnimation(Direction);
        }
        
        return IsLeftStandardAnimation(Direction);
    }
    
    /*! \brief Is the animation has a 'left' or 'right' version.
     * 
     *  \param Direction The directional vector that indicates the orientation of the player.
     * 
     */
    bool IsLeftStandardAnimation(Vector3 Direction)
    {
        // Uses the world right axis, not the player's: a positive x component means facing right,
        // and zero or negative, including straight up, counts as left.
        if (Vector3.Dot(Vector3.right, Direction) > 0.0f)
        {
            return false;
        }
        
        return true;
    }
    
    /*! \brief Is the animation has a 'left' or 'right' version, based on the ground.
     * 
     *  \param Direction The directional vector that indicates the orientation of the player.
     * 
     */
    bool IsLeftGroundAnimation(Vector3 Direction)
    {
        // Same test against the player's own right axis, so a rotated player is judged in its
        // local frame.
        if (Vector3.Dot(mTransform.right, Direction) > 0.0f)
        {
            return false;
        }

        return true;
    }

    /*! \brief Tongue animation internal state.
     * 
     */
    enum TongueAnimationState
    {
        /// <summary>
        /// Activating follows AddTongueAnimation, Stable follows a completed opening, Desactivating
        /// follows ReleaseTongueAnimation, and Off follows a completed closing or a stop.
        /// </summary>
        Activating,
        Stable,
        Desactivating,
        Off
    }

    /*! \brief Spit animation internal state.
     * 
     */
    enum SpitAnimationState
    {
        /// <summary>
        /// Increasing follows AddSpitAnimation, Decreasing follows the weight reaching 1, and Off
        /// follows its return to 0.
        /// </summary>
        Increasing,
        Decreasing,
        Off
    }
}
