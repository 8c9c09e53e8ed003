/*
 * Animates a character's tongue as a state machine held in myCurrentTongueState. LaunchTongue
 * picks a target with three parallel raycasts and waits for the mouth animation. MouthIsNowOpen
 * then starts the extension, and Update moves the line end and the detached glans object toward
 * the anchor over the distance divided by the owner's tongue speed. On arrival the tongue either
 * attaches and hands the transition to the owner, or retracts. Retraction delivers any tracked bug
 * and may start a target queued by a launch made while busy. ReleaseTongue and MouthIsNowClose
 * drive the other transitions, all sharing mTimer, mTongueActionDuration and the two anchors.
 */
using UnityEngine;
using System.Collections.Generic;


public class TongueController : MonoBehaviour
{
	/// <summary>
	/// Sideways offset of the two outer rays from the central one in TongueTriRayCast; with 0.2 the
	/// three rays span 0.4 units across the aim direction.
	/// </summary>
	public float myTongueRayWidth = 0.2f;


	// Fields
	public TongueState myCurrentTongueState;
	public LineRenderer myLineRenderer;
	/// <summary>
	/// Set when LaunchTongue is called while the tongue is busy; Update consumes it at the end of a
	/// retraction, and only when no juicy bug is in the mouth.
	/// </summary>
	public bool IsQueuedTarget = false;
	/// <summary>
	/// Anchor that the current extension, attachment or retraction is measured against; Update
	/// re-reads its position every frame, so a moving mouth keeps the tongue aimed at it.
	/// </summary>
	public AnchorData mTargetAnchor = new AnchorData();

	/// <summary>
	/// Used only while attached to a non-hook surface: the line end is pulled back along the glans
	/// up axis by myLineRendererWallOffset, and the glans is pushed off the surface along the
	/// normal by myTongueGlansWallOffset.
	/// </summary>
	public float myLineRendererWallOffset = 0.3f;
	public float myTongueGlansWallOffset = 0.1f;

	// Privates
	[HideInInspector][SerializeField] private AnchorData mQueuedAnchor = new AnchorData();
	/// <summary>
	/// Bugs that the queued cast passed over; replaced by the list TongueTriRayCast returns, and
	/// told to avoid the tongue only when the queued target actually launches.
	/// </summary>
	[SerializeField][HideInInspector] private List<BugElement> mQueuedAvoidingBugList = new List<BugElement>();

	/// <summary>
	/// Seconds the current extension or retraction lasts, always computed as a distance divided by
	/// myOwner.myTongueSpeed; mTimer counts up to it.
	/// </summary>
	[HideInInspector][SerializeField] private float mTongueActionDuration = 0.0f;
	[HideInInspector][SerializeField] private float mTimer = 0.0f;

	/// <summary>
	/// Current 2D position of the tongue tip; ReleaseTongue uses it to time a retraction that
	/// starts before the tip reached its anchor.
	/// </summary>
	[HideInInspector][SerializeField] private Vector2 mCurrentTongueExtremityPosition = Vector2.zero;
	// Tracked bug
	[HideInInspector][SerializeField] private BugElement mTrackedBug = null;


	// Links
	public PlayerController myOwner = null;
	/// <summary>
	/// Mouth point: every tongue vector, duration and line start in this class is measured from its
	/// position.
	/// </summary>
	public Transform myTongueTransform = null;
	/// <summary>
	/// Tip object; Awake detaches it from its parent so it can be placed in world space each frame,
	/// which is why OnDestroy destroys it separately.
	/// </summary>
	public Transform myTongueGlansTransform = null;
	public Renderer myTongueGlansRenderer = null;
	/// <summary>
	/// Normal material while extending or retracting without a bug, wall material when attached to
	/// a surface, hook material when attached to a hook.
	/// </summary>
	public Material myTongueGlansNormalMat = null;
	public Material myTongueGlansWallMat = null;
	public Material myTongueGlansHookMat = null;

	// Methods
	private void Awake()
	{
		// Starts with the line and glans at the mouth but hidden; the glans keeps z -10 in every
		// free-flight position this class gives it.
		myLineRenderer.SetPosition(0, myTongueTransform.position);
		myTongueGlansTransform.position = new Vector3(myTongueTransform.position.x, myTongueTransform.position.y, -10);
    	myLineRenderer.SetPosition(1, Vector3.zero);
		mCurrentTongueExtremityPosition = Vector2.zero;

		myLineRenderer.enabled = false;
		myTongueGlansRenderer.enabled = false;

		// Once unparented, the glans no longer follows this object or gets destroyed with it, so
		// OnDestroy has to handle its destruction.
		myTongueGlansTransform.parent = null;
	}


	public void OnDestroy()
	{
		// The null check also covers a glans already destroyed elsewhere, since Unity's overloaded
		// comparison treats a destroyed object as null.
		if(myTongueGlansTransform != null)
		{
			Destroy(myTongueGlansTransform.gameObject);
		}
		myTongueGlansTransform = null;
	}


	/// <summary>
	/// Full reset: ClearTongue hides the tongue and sets Inactive, then the tracked bug, the queued
	/// target and its bug list are dropped so nothing from the previous use is delivered or
	/// launched later. Unity also calls a MonoBehaviour method with this name in the editor when
	/// the component is added or reset.
	/// </summary>
	public void Reset()
	{
		ClearTongue();

		mTrackedBug = null;

		mQueuedAvoidingBugList.Clear();
		mQueuedAnchor.ResetData();
		mTargetAnchor.ResetData();
		IsQueuedTarget = false;
	}


	/// <summary>
	/// Snaps the tongue back without animation: the line collapses, the tip moves to the world
	/// origin at z -10 and both renderers hide. Unlike Reset, it keeps the tracked bug and any
	/// queued target, and it leaves mTimer untouched.
	/// </summary>
	public void ClearTongue()
	{
		myLineRenderer.SetPosition(0, myTongueTransform.position);
    	myLineRenderer.SetPosition(1, Vector3.zero);
		mCurrentTongueExtremityPosition = Vector3.zero;
		myTongueGlansTransform.position = new Vector3(mCurrentTongueExtremityPosition.x, mCurrentTongueExtremityPosition.y, -10.0f);

		myLineRenderer.enabled = false;
		myTongueGlansRenderer.enabled = false;

		myCurrentTongueState = TongueState.Inactive;
	}


    private void Update()
    {
        // Once the owner's level outro has started, no state advances here, so the tongue freezes
        // where it is.
        if(!myOwner.IsLevelOutroStarted)
        {
            if(myCurrentTongueState == TongueState.IncreasingLength || myCurrentTongueState == TongueState.DecreasingLength)
            {
                mTimer += Time.deltaTime;
                // Fraction of the current phase, clamped to 0..1. Example: an anchor 6 units away
                // at speed 12 gives a duration of 0.5 s, and after 0.25 s the fraction is 0.5.
                // With a positive frame time, a zero duration gives an infinite ratio that clamps
                // to 1 and finishes the phase in one frame.
                float tLerpVal = Mathf.Clamp01(mTimer / mTongueActionDuration);

                // Direction and full length are recomputed from the mouth every frame, so the
                // tongue stays aimed at the anchor while the character moves.
                Vector3 tTongueVec = (mTargetAnchor.GetAnchorPosition(false) - myTongueTransform.position).normalized;
                float tDistance = (mTargetAnchor.GetAnchorPosition(false) - myTongueTransform.position).magnitude;

                myLineRenderer.SetPosition(0, myTongueTransform.position);
                Vector3 tHeadPos = transform.position;

                // Update transform & renderer glans infos
                // Set rotation to right direction
                if(myCurrentTongueState == TongueState.DecreasingLength)
                {
			    	// start normal when retracting
			    	if(mTrackedBug == null && myTongueGlansRenderer.sharedMaterial != myTongueGlansNormalMat)
			    	{
			    		// Switched only when no bug is carried and the material differs, so a
			    		// carried bug keeps whatever material the tip already had during
			    		// retraction.
			    		myTongueGlansRenderer.material = myTongueGlansNormalMat;
			    	}

                    Quaternion tTargetRotation = Quaternion.identity;
                    // SetLookRotation keeps the tip facing +Z and turns its up axis back toward
                    // the mouth while retracting, or toward the anchor while extending.
                    tTargetRotation.SetLookRotation(Vector3.forward, -tTongueVec);
                    myTongueGlansTransform.rotation = tTargetRotation;

                    // Retraction shrinks from the full anchor distance: at fraction 0.25 on a
                    // 6-unit tongue, the tip sits 4.5 units out.
                    tHeadPos = myTongueTransform.position + (tTongueVec * tDistance * (1.0f - tLerpVal));
                }
                else
                {
                    Quaternion tTargetRotation = Quaternion.identity;
                    tTargetRotation.SetLookRotation(Vector3.forward, tTongueVec);
                    myTongueGlansTransform.rotation = tTargetRotation;

                    // Extension grows from the mouth: at fraction 0.25 on a 6-unit tongue, the tip
                    // sits 1.5 units out.
                    tHeadPos = myTongueTransform.position + (tTongueVec * tDistance * tLerpVal);
                }

                myLineRenderer.SetPosition(1, tHeadPos);
                mCurrentTongueExtremityPosition = tHeadPos;
                myTongueGlansTransform.position = new Vector3(mCurrentTongueExtremityPosition.x, mCurrentTongueExtremityPosition.y, -10.0f);

                // If there is a tracked bug, it follows the tongue
                if(mTrackedBug != null)
                {
                    // A tracked bug is carried on the tip in both directions until the retraction
                    // ends.
                    mTrackedBug.transform.position = tHeadPos;
                }


                // Finished lerp
                if(tLerpVal >= 1.0f)
                {
                    if(myCurrentTongueState == TongueState.IncreasingLength)	// Increasing
                    {
                        // Reset before the next phase so the retraction, or a later extension,
                        // starts timing from zero.
                        mTimer = 0.0f;

                        // A target that is a Normal surface without Ceiling or Wall decoration, or
                        // a star when the owner's tongue hits stars, sends the tongue straight
                        // back; every other valid target is attached to.
                        if(mTargetAnchor.IsValidTarget)
                        {
                            // Catch wall
                            if((mTargetAnchor.GetSurfaceType() == PlatformSurfaceType.Normal && (mTargetAnchor.GetDecoration() != PlatformDecoration.Ceiling && mTargetAnchor.GetDecoration() != PlatformDecoration.Wall)) || (mTargetAnchor.ObjectTag == "Star" && myOwner.myTongueHitStars))
                            {
                                myCurrentTongueState = TongueState.DecreasingLength;
                            }
                            else		// Catch a valid target
                            {
                                // Attaching hands the target tag and surface normal to the owner
                                // and releases the tongue animation; the tongue then stays Active
                                // until ReleaseTongue.
                                myOwner.ApplyTongueTransition(mTargetAnchor.ObjectTag, mTargetAnchor.TargetNormal);
                                myOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).ReleaseTongueAnimation();
                                myCurrentTongueState = TongueState.Active;

                                // Set Glans rotation to right normal and different texture if it's a hook
                                if(mTargetAnchor.GetHook() != null)
                                {
					            	// On a hook the tip points along the tongue; on a surface its
					            	// up axis points into the surface, opposite the normal.
					            	Quaternion tTargetRotation = Quaternion.identity;
					            	tTargetRotation.SetLookRotation(Vector3.forward, tTongueVec);
					            	myTongueGlansTransform.rotation = tTargetRotation;

					            	myTongueGlansRenderer.material = myTongueGlansHookMat;
                                }
                                else
                                {
					            	Quaternion tTargetRotation = Quaternion.identity;
					            	tTargetRotation.SetLookRotation(Vector3.forward, -mTargetAnchor.TargetNormal);
					            	myTongueGlansTransform.rotation = tTargetRotation;

					            	myTongueGlansRenderer.material = myTongueGlansWallMat;
                                }
                            }
                        }
                        else		// Full size & no target, need to reset
                        {
                            // The rays found nothing, so the anchor is the point at full tongue
                            // length, and reaching it just starts the retraction.
                            myCurrentTongueState = TongueState.DecreasingLength;
                        }
                    }
                    else			// Decreasing
                    {
                        // If there is a trapped bug, update next steps
                        if(mTrackedBug != null)
                        {
                            // The carried bug is delivered once: juicy bugs go through
                            // TrapJuicyBug and others through TrapBug, and the reference is
                            // cleared so a later retraction cannot deliver it again.
                            if(mTrackedBug is BigJuicyBugElement)
                            {
                                myOwner.TrapJuicyBug(mTrackedBug as BigJuicyBugElement);
                            }
                            else
                            {
                                myOwner.TrapBug(mTrackedBug);
                            }
                            mTrackedBug = null;
                        }

                        mTimer = 0.0f;

                        // A queued launch fires only when no juicy bug is in the mouth; otherwise
                        // IsQueuedTarget stays set and the tongue goes to rest through the else
                        // branch.
                        if(IsQueuedTarget && myOwner.IsJuicyBugInMouth() == false)
                        {
                            IsQueuedTarget = false;
                            // The queued anchor becomes the target, and the queue is reset ready
                            // for the next busy launch.
                            mTargetAnchor = mQueuedAnchor.Clone();
                            mQueuedAnchor.ResetData();

                            Vector3 tTongueVector = mTargetAnchor.GetAnchorPosition(false) - myTongueTransform.position;
                            // The duration uses the unflattened 3D distance; z is zeroed only
                            // afterwards, for the direction handed to the bugs and the animation.
                            mTongueActionDuration = tTongueVector.magnitude / myOwner.myTongueSpeed;

                            // Queued avoid tongue
                            tTongueVector.z = 0.0f;
                            tTongueVector.Normalize();
                            foreach(BugElement tBug in mQueuedAvoidingBugList)
                            {
                                float tBugDistance = Vector3.Distance(tBug.transform.position, myTongueTransform.position);
                                // Each bug gets the tongue direction and the time the tip needs to
                                // cover its distance: a bug 3 units away at speed 12 gets 0.25 s.
                                tBug.AvoidTongue(tTongueVector, tBugDistance / myOwner.myTongueSpeed);
                            }
                            mQueuedAvoidingBugList.Clear();

                            myLineRenderer.enabled = false;
                            myTongueGlansRenderer.enabled = false;

                            // If the tongue animation is still on, it is released and the state
                            // waits for the mouth to close, where MouthIsNowClose re-adds the
                            // animation toward this target. Otherwise the animation is added now,
                            // and MouthIsNowOpen starts the extension.
                            if(myOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).IsPlayingAdditiveTongueAnimation())
                            {
                                myOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).ReleaseTongueAnimation();
                                myCurrentTongueState = TongueState.WaitingForReopeningMouth ;
                            }
                            else
                            {
                                myOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).AddTongueAnimation(tTongueVector);
                                myCurrentTongueState = TongueState.WaitingOpeningMouth;
                            }
                        }
                        else
                        {
                            // If we are playing the tongue animation
                            if(myOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).IsPlayingAdditiveTongueAnimation())
                            {
                                // With the animation still on, MouthIsNowClose later finishes the
                                // move to Inactive; the release call below is made in both cases.
                                myCurrentTongueState = TongueState.WaitingClosingMouth;
                            }
                            else
                            {
                                myCurrentTongueState = TongueState.Inactive;
                            }
                            myLineRenderer.enabled = false;
                            myTongueGlansRenderer.enabled = false;
                            myOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).ReleaseTongueAnimation();
                        }
                    }
                }
            }
            // Need to extend Glans & LineRenderer around wall/cube
            else if(myCurrentTongueState == TongueState.Active)
            {
                // Attached: the line start follows the mouth and the tip position is re-read from
                // the anchor every frame.
                myLineRenderer.SetPosition(0, myTongueTransform.position);

                mCurrentTongueExtremityPosition = mTargetAnchor.GetAnchorPosition(true);
                if(mTargetAnchor.GetHook() != null)
                {
                    // On a hook the glans sits on the anchor at z -10 and the line ends there,
                    // with the tip turned to point along the tongue.
                    myTongueGlansTransform.position = new Vector3(mCurrentTongueExtremityPosition.x, mCurrentTongueExtremityPosition.y, -10.0f);
                    myLineRenderer.SetPosition(1, mCurrentTongueExtremityPosition);

                    Vector3 tTongueVector = mCurrentTongueExtremityPosition - (Vector2)myTongueTransform.position;
                    tTongueVector = tTongueVector.normalized;

                    Quaternion tTargetRotation = Quaternion.identity;
                    tTargetRotation.SetLookRotation(Vector3.forward, tTongueVector);
                    myTongueGlansTransform.rotation = tTargetRotation;
                }
                else 
                {
                    // On a surface the glans is placed at z 1 and pushed out along the normal;
                    // with normal (0,1,0) and an offset of 0.1, it sits 0.1 above the contact
                    // point.
                    Vector3 tGlansTargetPos = new Vector3(mCurrentTongueExtremityPosition.x, mCurrentTongueExtremityPosition.y, 1.0f);
                    // Distance btw Glans & contact point due to glans 3d model
                    tGlansTargetPos += myTongueGlansWallOffset * mTargetAnchor.TargetNormal;
                    myTongueGlansTransform.position = tGlansTargetPos;

                    // Need to use object up to get right position due to different glansTransform orientation when on trash/tri
                    myLineRenderer.SetPosition(1, (Vector3)mCurrentTongueExtremityPosition - myTongueGlansTransform.up * myLineRendererWallOffset);

                    // This rotation sets the glans up axis opposite the normal, and the line end
                    // above steps back along that axis as set on the previous frame or at
                    // attachment. For a normal in the XY plane and an offset of 0.3, the line
                    // stops 0.3 units out from the contact along the normal.
                    Quaternion tTargetRotation = Quaternion.identity;
                    tTargetRotation.SetLookRotation(Vector3.forward, -mTargetAnchor.TargetNormal);
                    myTongueGlansTransform.rotation = tTargetRotation;
                }
            }
        }
    }


    public void MouthIsNowOpen()
    {
        // Acts only while waiting for the mouth. The extension starts from zero length at the
        // mouth with the normal tip material, timed against the duration already set by
        // LaunchTongue or the queued launch. mTimer is expected to be zero here, as left by the
        // end of the previous phase in Update.
        if(myCurrentTongueState == TongueState.WaitingOpeningMouth || myCurrentTongueState == TongueState.WaitingForReopeningMouth)
        {
            SoundManager.Instance.PlaySound2D("Chameleon_Tongue_Throw");

            myCurrentTongueState = TongueState.IncreasingLength;
            myLineRenderer.SetPosition(0, myTongueTransform.position);
            myLineRenderer.SetPosition(1, myTongueTransform.position);
            mCurrentTongueExtremityPosition = myTongueTransform.position;
            myTongueGlansTransform.position = new Vector3(mCurrentTongueExtremityPosition.x, mCurrentTongueExtremityPosition.y, -10.0f);

            myLineRenderer.enabled = true;
            myTongueGlansRenderer.enabled = true;
            myTongueGlansRenderer.material = myTongueGlansNormalMat;
        }
    }


    public void MouthIsNowClose()
    {
        // Closing ends the cycle from WaitingClosingMouth. From WaitingForReopeningMouth without a
        // juicy bug, the tongue animation is added again toward the current target and the state
        // stays put, so the next MouthIsNowOpen extends to it; with a juicy bug the state goes
        // Inactive instead.
        if(myCurrentTongueState == TongueState.WaitingClosingMouth || myCurrentTongueState == TongueState.WaitingForReopeningMouth)
        {
            myLineRenderer.enabled = false;
            myTongueGlansRenderer.enabled = false;
            if(myCurrentTongueState == TongueState.WaitingForReopeningMouth && myOwner.IsJuicyBugInMouth() == false)
            {
                myCurrentTongueState = TongueState.WaitingForReopeningMouth;
                myOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).AddTongueAnimation((mTargetAnchor.GetAnchorPosition(false) - myTongueTransform.position).normalized);
            }
            else
            {
                myCurrentTongueState = TongueState.Inactive;
            }
        }
    }


    public void AddTrackedBug(BugElement Bug)
    {
        // Replaces any earlier tracked bug; the bug then rides on the tip until the retraction
        // ends and is delivered to the owner there.
        mTrackedBug = Bug;
    }


    public void ReleaseTongue()
    {
        // From Active, the retraction is timed over the full anchor distance, flattened to 2D.
        if(myCurrentTongueState == TongueState.Active)  // Tongue was reaching a destination
        {
	        mTongueActionDuration = ((Vector2)mTargetAnchor.GetAnchorPosition(false) - (Vector2)myTongueTransform.position).magnitude / myOwner.myTongueSpeed;
	        myCurrentTongueState = TongueState.DecreasingLength;
        }
        else if(myCurrentTongueState == TongueState.IncreasingLength)   // Was reaching but length hadn't reached the target yet
        {
	        // Mid-extension, the timing uses the current tip length instead: a tip 2 units out at
	        // speed 10 gives 0.2 s.
	        mTongueActionDuration = (mCurrentTongueExtremityPosition - (Vector2)myTongueTransform.position).magnitude / myOwner.myTongueSpeed;
            myCurrentTongueState = TongueState.DecreasingLength;
        }

        // This check runs after the branches above, so it cancels only a tongue still waiting for
        // the mouth to open: the animation is released and the state goes Inactive without
        // extending.
        if(myOwner.IsJuicyBugInMouth() == true)
        {
            if(myCurrentTongueState == TongueState.WaitingOpeningMouth || myCurrentTongueState == TongueState.WaitingForReopeningMouth)
            {
                myOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).ReleaseTongueAnimation();
                myCurrentTongueState = TongueState.Inactive;
            }
        }
    }


    public void LaunchTongue(Vector3 Direction)
    {
		Vector3 tHitNormale;
		Vector3 tHitPoint;
		Transform tHitTransform;


        // Reset poss
        if(myCurrentTongueState == TongueState.Inactive)
        {
            // Set target start infos
            mTargetAnchor.ResetData();

            // Fire raycast
            List<BugElement> tAvoidingBugList = null;
            // On a hit, the anchor takes the transform, normal and point that TongueTriRayCast
            // chose; for a deflecting triangle these can belong to a different object than the one
            // the ray struck.
            if(TongueTriRayCast(Direction, out tHitTransform, out tHitNormale, out tHitPoint, out tAvoidingBugList) == true)
            {
                mTargetAnchor.SetValidInfos(tHitTransform, tHitNormale, tHitPoint);

                // SharpLicker is told Miss for a Normal platform without Ceiling or Wall
                // decoration and nothing for a Normal Ceiling or Wall. It is told Trigger for any
                // other surface type, or for a hit that is neither cube nor triangle; a complete
                // miss below also reports Miss.
                CubeElement tCube = tHitTransform.GetComponent<CubeElement>();
                TriangleElement tTria = tHitTransform.GetComponent<TriangleElement>();
                if(tCube != null || tTria != null)
                {
                    PlatformBaseElement tPlatform = null;
                    if(tCube != null)
                    {
                        tPlatform = tCube;
                    }
                    else
                    {
                        tPlatform = tTria;
                    }

                    PlatformSurfaceType tSurface = tPlatform.mySurfaceType;
                    PlatformDecoration tDeco = tPlatform.myDecoration;

                    if (tSurface == PlatformSurfaceType.Normal)
                    {
                        if (tDeco == PlatformDecoration.Ceiling || 
                            tDeco == PlatformDecoration.Wall)
                        {
                            // Miss collide with driftable plateform
                        }
                        else
                        {
                            AchievementManager.Instance.Get<SharpLicker>("sharplicker").Miss();
                        }
                    }
                    else
                    {
                        AchievementManager.Instance.Get<SharpLicker>("sharplicker").Trigger();
                    }
                }
                else
                {
                    AchievementManager.Instance.Get<SharpLicker>("sharplicker").Trigger();
                }
            }
            else
            {
                AchievementManager.Instance.Get<SharpLicker>("sharplicker").Miss();
                // No hit: the anchor is set at full tongue length along Direction, so a length of
                // 5 aiming at (1,0,0) places it 5 units right of the mouth; the length of
                // Direction itself scales this.
                mTargetAnchor.SetInvalidInfos(myTongueTransform.position + (Direction * myOwner.myTongueLength));
            }
            Vector3 tTongueVector = mTargetAnchor.GetAnchorPosition(false) - myTongueTransform.position;
            tTongueVector.z = 0.0f;
            // Here z is zeroed before taking the magnitude, so the timing is for the 2D distance.
            mTongueActionDuration = tTongueVector.magnitude / myOwner.myTongueSpeed;

            // Avoid tongue
            tTongueVector.Normalize();
            // tAvoidingBugList is never null here, since TongueTriRayCast assigns a new list
            // first.
            foreach(BugElement tBug in tAvoidingBugList)
            {
                float tDist = Vector3.Distance(tBug.transform.position, myTongueTransform.position);
                tBug.AvoidTongue(tTongueVector, tDist / myOwner.myTongueSpeed);
            }
            
            // Extension does not start here; the state waits until MouthIsNowOpen is called once
            // the animation has opened the mouth.
            myCurrentTongueState = TongueState.WaitingOpeningMouth;
            myOwner.GetController<PlayerAnimationController>(PlayerControllerList.Animation).AddTongueAnimation(tTongueVector);
        }
        else	// Other calls are ignored unless queuing with the same direction of POSSIBLE VALID TARGET - otherwise - cancel the extension and retract
        {
            // Set queued target info
            mQueuedAnchor.ResetData();

            // Fire raycast
            if (TongueTriRayCast(Direction, out tHitTransform, out tHitNormale, out tHitPoint, out mQueuedAvoidingBugList) == true)
            {
                mQueuedAnchor.SetValidInfos(tHitTransform, tHitNormale, tHitPoint);
            }
            else
            {
                mQueuedAnchor.SetInvalidInfos(myTongueTransform.position + (Direction * myOwner.myTongueLength));
            }

            // Any launch while not Inactive, including the waiting states, queues a target and
            // forces a retraction; a second call before it fires overwrites the queued anchor and
            // bug list.
            IsQueuedTarget = true;
            myCurrentTongueState = TongueState.DecreasingLength;
            // The retraction is timed over the full distance to the current target, regardless of
            // the tip's actual length.
            mTongueActionDuration = (mTargetAnchor.GetAnchorPosition(false) - myTongueTransform.position).magnitude / myOwner.myTongueSpeed;
        }
    }




	// Interactivity focused check: check on lickability interactivity from closest to farthest element
    private bool TongueTriRayCast(Vector3 Direction, out Transform Transform, out Vector3 Normal, out Vector3 Point, out List<BugElement> AvoidingBugList)
    {
        // Created up front so every return path, including the early ones, hands back a non-null
        // list.
        AvoidingBugList = new List<BugElement>();

        // The outer rays are offset by myTongueRayWidth along tPerpDirection on each side of the
        // head collider position, and all three origins get z PlayerController.myZOrder.
        Vector2 tPerpDirection = BlueberryUtils.RotateVector2d(Direction, 90.0f);
        Vector3 tChamOrigin = myOwner.myHeadCollider.transform.position;
        tChamOrigin.z = PlayerController.myZOrder;
        Ray tUpRay = new Ray(tChamOrigin + ((Vector3)tPerpDirection * myTongueRayWidth), Direction);
        Ray tDownRay = new Ray(tChamOrigin - ((Vector3)tPerpDirection * myTongueRayWidth), Direction);
        Ray tCentralRay = new Ray(tChamOrigin, Direction);

		RaycastHit[] tCentralHits, tUpHits, tDownHits;
        RaycastHit tClosestHit = new RaycastHit();
        bool tDidAnyValidHit = false;

		if (ProjectConfig.IsDebugActive)
		{
			Debug.DrawLine(tUpRay.origin, tUpRay.origin + (Direction * myOwner.myTongueLength), Color.red);
			Debug.DrawLine(tCentralRay.origin, tCentralRay.origin + (Direction * myOwner.myTongueLength), Color.red);
			Debug.DrawLine(tDownRay.origin, tDownRay.origin + (Direction * myOwner.myTongueLength), Color.red);
		}

		// A collider the player is inside and casting toward is decided before any ray. A non-bug
		// object is taken at once, with the reverse of Direction as its normal and its own
		// position as the point, and an active bug not returning home is taken the same way. Any
		// other registered bug is only added to the avoid list, and the rays still run.
		GameObject tColliderGO = GameController.Instance.IsPlayerCastInsideAndTowardCollider(Direction);
		if(tColliderGO != null)
		{
			if(tColliderGO.tag == "Bug")
			{
				BugElement tBug = GameController.Instance.GetElementScript<BugElement>(ElementType.BugElement, tColliderGO.GetInstanceID());
				if(tBug != null)
				{
					if(tBug.IsColorActive == true && tBug.IsReturningHome() == false)
					{
						Transform = tColliderGO.transform;
						Normal = -Direction;
						Point = tColliderGO.transform.position;
						return true;
					}
					else if(tBug != null)
					{
						AvoidingBugList.Add(tBug);
					}
				}
			}
			else
			{
				Transform = tColliderGO.transform;
				Normal = -Direction;
				Point = tColliderGO.transform.position;
				return true;
			}
		}

        // Central ray
        tCentralHits = Physics.RaycastAll(tCentralRay, myOwner.myTongueLength);
		// The central ray is scanned first. Each ray stops at its first accepted hit, and a later
		// ray replaces the choice only with a strictly shorter hit distance.
		if(tCentralHits.Length > 0)
		{
            System.Array.Sort(tCentralHits, BlueberryUtils.RayCastHitComparer.SorHit());
            foreach(RaycastHit tHit in tCentralHits)
            {
				string tTag = tHit.transform.tag;
				int tGameObjectID = tHit.transform.gameObject.GetInstanceID();
				// A platform or star is taken only if its registered PlatformBaseElement accepts
				// the hit point as a valid side; a rejected one does not stop the loop, so farther
				// hits on the same ray are still examined.
				if(tTag == "Groundable" || (tTag == "Star" && myOwner.myTongueHitStars))   // Case Platform or Star
				{
					if(tDidAnyValidHit == false || tClosestHit.distance > tHit.distance)
					{
						// Check if it is valid hit point - useful only for surfaces
						if(tDidAnyValidHit == false || (tDidAnyValidHit == true && tClosestHit.distance > tHit.distance))
						{
							PlatformBaseElement tPF = GameController.Instance.GetElementScript<PlatformBaseElement>(ElementType.PlatformBaseElement, tHit.transform.gameObject.GetInstanceID());
							if(tPF != null && tPF.IsValidSideHit(tHit.point))
							{
								tDidAnyValidHit = true;
								tClosestHit = tHit;
								break;
							}
						}
					}
				}
				else if(tTag == "HookPoint" || tTag == "Bug")	// Hook or valid bug
				{
					// Hook and bug tags are considered only when the object is registered as a
					// HookPointElement; a bug-tagged object without one is skipped.
					HookPointElement tHook = GameController.Instance.GetElementScript<HookPointElement>(ElementType.HookPointElement, tGameObjectID);
					BugElement tBug = GameController.Instance.GetElementScript<BugElement>(ElementType.BugElement, tGameObjectID);
					if(tHook != null)
					{
						// An inactive colour, or a bug heading home, makes the target invalid.
						// Such a bug joins the avoid list even when it lies beyond the chosen
						// target, and since each ray that crosses it adds it again, the list can
						// hold duplicates.
						if(tHook.IsColorActive == true && (tBug == null || (tBug != null && tBug.IsReturningHome() == false)))
						{
							bool tIsValidHook = false;
							// While the player's behaviour is ToSurface, a hook counts only if
							// reaching it takes longer than myMinimalReachDuration: a hook 4 units
							// away at speed 8 takes 0.5 s, and is accepted when that minimum is
							// below 0.5.
							if(GameController.Instance.Player.myCurrentBehavior != BehaviorList.ToSurface)
							{
								tIsValidHook = true;
							}
							else
							{
								float tPlayerSpeed;
								Vector3 tPlayerDirection;
								GameController.Instance.Player.GetCurrentBehavior().GetSpeedAndDirection(out tPlayerDirection, out tPlayerSpeed);
								float tDist = Vector2.Distance(tHook.gameObject.transform.position, GameController.Instance.Player.GetPlayerPosition());
								if(tDist / tPlayerSpeed > GameController.Instance.Player.myMinimalReachDuration)
								{
									tIsValidHook = true;
								}
							}

							if(tIsValidHook == true)
							{
								if(tDidAnyValidHit == false || (tDidAnyValidHit == true && tClosestHit.distance > tHit.distance))
								{
									tDidAnyValidHit = true;
									tClosestHit = tHit;
									break;
								}
							}
						}
						else
						{
							if(tBug != null)
							{
								AvoidingBugList.Add(tBug);
							}
						}
					}
				}

            }
		}

        // Up ray
        tUpHits = Physics.RaycastAll(tUpRay, myOwner.myTongueLength);
		if(tUpHits.Length > 0)
		{
            // Same rules as the central ray; its hits are compared against whatever the central
            // ray chose.
            System.Array.Sort(tUpHits, BlueberryUtils.RayCastHitComparer.SorHit());
			foreach(RaycastHit tHit in tUpHits)
			{
				string tTag = tHit.transform.tag;
				int tGameObjectID = tHit.transform.gameObject.GetInstanceID();
				if(tTag == "Groundable" || (tTag == "Star" && myOwner.myTongueHitStars))   // Case Platform or Star
				{
				if(tDidAnyValidHit == false || tClosestHit.distance > tHit.distance)
					{
						// Check if it is valid hit point - useful only for surfaces
						if(tDidAnyValidHit == false || (tDidAnyValidHit == true && tClosestHit.distance > tHit.distance))
						{
							PlatformBaseElement tPF = GameController.Instance.GetElementScript<PlatformBaseElement>(ElementType.PlatformBaseElement, tHit.transform.gameObject.GetInstanceID());
							if(tPF != null && tPF.IsValidSideHit(tHit.point))
							{
								tDidAnyValidHit = true;
								tClosestHit = tHit;
								break;
							}
						}
					}
				}
				else if(tTag == "HookPoint" || tTag == "Bug")  // Hook or bug
				{
					HookPointElement tHook = GameController.Instance.GetElementScript<HookPointElement>(ElementType.HookPointElement, tGameObjectID);
					BugElement tBug = GameController.Instance.GetElementScript<BugElement>(ElementType.BugElement, tGameObjectID);
					if(tHook != null)
					{
						if(tHook.IsColorActive == true && (tBug == null || (tBug != null && tBug.IsReturningHome() == false)))
						{
							bool tIsValidHook = false;
							if(GameController.Instance.Player.myCurrentBehavior != BehaviorList.ToSurface)
							{
								tIsValidHook = true;
							}
							else
							{
								float tPlayerSpeed;
								Vector3 tPlayerDirection;
								GameController.Instance.Player.GetCurrentBehavior().GetSpeedAndDirection(out tPlayerDirection, out tPlayerSpeed);
								float tDist = Vector2.Distance(tHook.gameObject.transform.position, GameController.Instance.Player.GetPlayerPosition());
								if(tDist / tPlayerSpeed > GameController.Instance.Player.myMinimalReachDuration)
								{
									tIsValidHook = true;
								}
							}

							if(tIsValidHook == true)
							{
								if(tDidAnyValidHit == false || (tDidAnyValidHit == true && tClosestHit.distance > tHit.distance))
								{
									tDidAnyValidHit = true;
									tClosestHit = tHit;
									break;
								}
							}
						}
						else
						{
							if(tBug != null)
							{
								AvoidingBugList.Add(tBug);
							}
						}
					}
				}
			}
        }

        // Down ray
        tDownHits = Physics.RaycastAll(tDownRay, myOwner.myTongueLength);
		if(tDownHits.Length > 0)
		{
            // Same rules again; this ray is scanned last, and because the comparison is strict,
            // earlier rays win on equal distances.
            System.Array.Sort(tDownHits, BlueberryUtils.RayCastHitComparer.SorHit());
			foreach(RaycastHit tHit in tDownHits)
			{
				string tTag = tHit.transform.tag;
				int tGameObjectID = tHit.transform.gameObject.GetInstanceID();
				if(tTag == "Groundable" || (tTag == "Star" && myOwner.myTongueHitStars))   // Case Platform or Star
				{
				if(tDidAnyValidHit == false || tClosestHit.distance > tHit.distance)
					{
						// Check if it is valid hit point - useful only for surfaces
						if(tDidAnyValidHit == false || (tDidAnyValidHit == true && tClosestHit.distance > tHit.distance))
						{
							PlatformBaseElement tPF = GameController.Instance.GetElementScript<PlatformBaseElement>(ElementType.PlatformBaseElement, tHit.transform.gameObject.GetInstanceID());
							if(tPF != null && tPF.IsValidSideHit(tHit.point))
							{
								tDidAnyValidHit = true;
								tClosestHit = tHit;
								break;
							}
						}
					}
				}
				else if(tTag == "HookPoint" || tTag == "Bug")  // Hook or bug
				{
					HookPointElement tHook = GameController.Instance.GetElementScript<HookPointElement>(ElementType.HookPointElement, tGameObjectID);
					BugElement tBug = GameController.Instance.GetElementScript<BugElement>(ElementType.BugElement, tGameObjectID);
					if(tHook != null)
					{
						if(tHook.IsColorActive == true && (tBug == null || (tBug != null && tBug.IsReturningHome() == false)))
						{
							bool tIsValidHook = false;
							if(GameController.Instance.Player.myCurrentBehavior != BehaviorList.ToSurface)
							{
								tIsValidHook = true;
							}
							else
							{
								float tPlayerSpeed;
								Vector3 tPlayerDirection;
								GameController.Instance.Player.GetCurrentBehavior().GetSpeedAndDirection(out tPlayerDirection, out tPlayerSpeed);
								float tDist = Vector2.Distance(tHook.gameObject.transform.position, GameController.Instance.Player.GetPlayerPosition());
								if(tDist / tPlayerSpeed > GameController.Instance.Player.myMinimalReachDuration)
								{
									tIsValidHook = true;
								}
							}

							if(tIsValidHook == true)
							{
								if(tDidAnyValidHit == false || (tDidAnyValidHit == true && tClosestHit.distance > tHit.distance))
								{
									tDidAnyValidHit = true;
									tClosestHit = tHit;
									break;
								}
							}
						}
						else
						{
							if(tBug != null)
							{
								AvoidingBugList.Add(tBug);
							}
						}
					}
				}
			}
        }

        // A triangle hit may be redirected: if GetDeflectedCube succeeds, its transform, normal
        // and point replace those of the raw hit.
        if(tDidAnyValidHit == true)
        {
			TriangleElement tTri = tClosestHit.transform.GetComponent<TriangleElement>();
            Transform tNewTransform;
            Vector3 tNewNormal;
            Vector3 tNewPos;
            if(tTri != null && tTri.GetDeflectedCube(tClosestHit.point, out tNewTransform, out tNewNormal, out tNewPos) == true)
            {
                Transform = tNewTransform;
                Normal = tNewNormal;
                Point = tNewPos;
            }
            else
            {
                Transform = tClosestHit.transform;
                Normal = tClosestHit.normal;
                Point = tClosestHit.point;
            }
		}
		else
		{
			// No hit: the out values are null, up and zero, and the callers use them only when the
			// method returns true.
			Transform = null;
			Normal = Vector3.up;
			Point = Vector3.zero;
		}

        return tDidAnyValidHit;
    }
    // End Methods
}
