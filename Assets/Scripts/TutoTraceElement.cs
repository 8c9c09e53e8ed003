/*
 * Guides a swipe from the player to a linked hook point or platform. A row of dots runs along the
 * line, and a hand sprite slides along it, fading near both ends. After passing the last dot, the
 * hand disappears for myNoHandWaitDuration and restarts at the first dot. Range to the target is
 * fixed in Initialize. A repeating invoke of UpdatePlayerRange refreshes the in-range flag.
 * UpdateElement latches mIsConditionOK, computes the player-to-target direction and length, and
 * hands off to UpdateTrace, which lays out the dots and moves the hand.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;

public class TutoTraceElement : TutoBaseElement {


	public OTSprite[] myDotList;
	public BehaviorList myResetingBehavior;
	public float myFadeDistance= 0.5f;
	public float myNoHandWaitDuration = 0.5f;
	public float myDotSpacing = 50.0f;
	public float myHandSwipeSpeed = 20.0f;
	public float myHandToDotOffset = 0.5f;
	public float myPlayerDistanceRefreshDuration = 0.5f;

	private Vector3 mTraceVec = Vector3.zero;
	private bool mIsNoHandActive;
	private float mTimer;
	private bool mSpritesHidden;
	private bool mIsPlayerInRange;
	/// <summary>
	/// This stays infinite until Initialize finds a linked element.
	/// </summary>
	private float mElementRange = Mathf.Infinity;
	private float mTraceLength;
	private int mLastActiveDot;

	public override void Start(){
		base.Start();
		HideSprites();
	}

	public override void Initialize(){
		base.Initialize();
		if(myTutorialLinkedElement != null){
			HookPointElement HPElement = myTutorialLinkedElement as HookPointElement;
			if(HPElement != null){
				// For example, a hook sphere radius of 1 and a tongue length of 5 give a range of
				// 6. Other targets use the tongue length plus 0.75.
				mElementRange = (HPElement.collider as SphereCollider).radius + GameController.Instance.Player.myTongueLength;
			}else{
				mElementRange = GameController.Instance.Player.myTongueLength + 0.75f;
			}
			// This starts at once and repeats every refresh period, so mIsPlayerInRange can lag
			// the player by up to that long.
			InvokeRepeating("UpdatePlayerRange",0.0f, myPlayerDistanceRefreshDuration);
		}
	}

	public void OnDestroy(){
		GameController.Instance.ClearElementController(gameObject.GetInstanceID());
		foreach(OTSprite Sprite in myDotList){
			Destroy(Sprite);
		}
		Destroy(mySprite);
	}

	protected override void SetupSprites(){
		base.SetupSprites();
		foreach(OTSprite Sprite in myDotList){
			Sprite.spriteContainer = OT.ContainerByName("Big_Bug");
			Sprite.depth = 9;
		}
		mySprite.spriteContainer = OT.ContainerByName("Big_Bug");
		mySprite.depth = -11;
	}

	public override void Reset(){
		base.Reset();
		mIsPlayerInRange = false;
		HideSprites();
	}

	public override void SetLinkedElement (BaseElement Element)
	{
		base.SetLinkedElement (Element);
		// The element is moved onto its target so it sits at the trace's end point.
		mTransform.position = Element.gameObject.transform.position;
	}

	public override void UpdateElement(){
		base.UpdateElement();
		
		if(myTutorialLinkedElement != null){
			// The latch clears when the target is inactive or out of range. It also clears when
			// the player is moving to a surface of a platform or of a slingshotable hook point, or
			// is going to a pendulum on a non-slingshotable hook point.
			if(!myTutorialLinkedElement.gameObject.active
				|| !mIsPlayerInRange
				|| ((myTutorialLinkedElement is PlatformBaseElement) && GameController.Instance.Player.myCurrentBehavior == BehaviorList.ToSurface)
				|| ((myTutorialLinkedElement is HookPointElement) && GameController.Instance.Player.myCurrentBehavior == BehaviorList.ToSurface && (myTutorialLinkedElement as HookPointElement).IsSlingShotable())
				|| (myTutorialLinkedElement is HookPointElement && GameController.Instance.Player.myCurrentBehavior == BehaviorList.ToPendulum && !((myTutorialLinkedElement as HookPointElement).IsSlingShotable()))
			){
				mIsConditionOK = false;
			}else if (GameController.Instance.Player.myCurrentBehavior == myResetingBehavior){
				mIsConditionOK = true;
			}
			if(mIsPlayerInRange && mIsConditionOK){
				// The length is taken before normalizing, because UpdateTrace needs both the unit
				// direction and the full length.
				mTraceVec = myTutorialLinkedElement.transform.position - GameController.Instance.Player.GetPlayerPosition();
				mTraceLength = mTraceVec.magnitude;
				mTraceVec.Normalize();
				UpdateTrace();

			}else{
				HideSprites();
			}
		}
	}

	public void UpdatePlayerRange(){
		if(myTutorialLinkedElement != null){
			// Distance is measured in XY only, because the Vector2 casts drop z.
			if(((Vector2)myTutorialLinkedElement.transform.position - (Vector2)GameController.Instance.Player.GetPlayerPosition()).magnitude <= mElementRange){
				mIsPlayerInRange = true;
			}else{
				mIsPlayerInRange = false;
			}
		}
	}

	private void HideSprites(){
		if(!mSpritesHidden){
			mSpritesHidden = true;
			foreach(OTSprite Sprite in myDotList){
				Sprite.gameObject.active = false;
			}
			mySprite.gameObject.active = false;
		}
	}

	private void UpdateTrace(){
		if(mIsConditionOK){
			mySprite.gameObject.active = true;
			int SpriteIndex = 0;
			// For example, a length of 230 with a spacing of 50 gives (180/50) = 3.6, truncated to
			// 3. The dots then sit at 50, 100 and 150 from the player. A trace no longer than one
			// spacing activates no dots.
			int ActiveSprites = (int) ((mTraceLength - myDotSpacing) / myDotSpacing);
			// Clamped to the dots there are: the first is the line end when no dots are active, the
			// last when the trace is longer than the list (the player taken away, as by the kata).
			mLastActiveDot = Mathf.Clamp(ActiveSprites - 1, 0, myDotList.Length - 1);
			Quaternion Rot = Quaternion.identity;
			Rot.SetLookRotation(Vector3.forward,mTraceVec);
			foreach(OTSprite Sprite in myDotList){
				if(SpriteIndex < ActiveSprites){
					Sprite.gameObject.active = true;
					Vector3 DestPoint = GameController.Instance.Player.GetPlayerPosition() + mTraceVec * (myDotSpacing + myDotSpacing*SpriteIndex);
					Sprite.SetLogicalPosition(false,DestPoint);
					Sprite.transform.rotation = Rot;
				}else{
					Sprite.gameObject.active = false;
				}
				SpriteIndex ++;
			}
			Vector3 HandOrtho;
			// Flipping the cross product on the sign of x keeps the perpendicular pointing upward
			// for horizontal traces. Both (1,0,0) and (-1,0,0) give (0,1,0), so the hand stays
			// above the line.
			if(mTraceVec.x > 0){
				HandOrtho = Vector3.Cross(mTraceVec,-Vector3.forward);
			}else{
				HandOrtho = Vector3.Cross(mTraceVec,Vector3.forward);
			}
			Quaternion SpriteRot = Quaternion.identity;
			SpriteRot.SetLookRotation(Vector3.forward,HandOrtho);
			mySprite.transform.rotation = SpriteRot;

			Vector3 HandPos = myTutorialLinkedElement.transform.position;
			Vector3 DotPos = HandPos;

			// The hand advances by speed times deltaTime along the trace. It is then snapped with
			// Mathfx.NearestPoint against the player-to-last-dot line before the offset is added.
			if(!mSpritesHidden){
				HandPos = mySprite.GetLogicalPosition() + (Vector2)mTraceVec* myHandSwipeSpeed * Time.deltaTime;
				Vector3 LineDest = myDotList[mLastActiveDot].GetLogicalPosition();
				LineDest.z = PlayerController.myZOrder;
				HandPos = Mathfx.NearestPoint(GameController.Instance.Player.GetPlayerPosition(),LineDest,HandPos);
				DotPos = HandPos;

				Vector3 Direction = LineDest - DotPos;
				Direction.z = 0;
				Direction.Normalize();
				// A negative dot means the hand has passed the last dot. It is hidden, and the
				// wait timer starts.
				if(Vector3.Dot(Direction,mTraceVec) < 0.0f){
					mIsNoHandActive = true;
					if(mySprite.gameObject.active){
						mySprite.gameObject.active = false;
					}
				}else{
					DotPos += HandOrtho * myHandToDotOffset;
					mySprite.SetLogicalPosition(false,DotPos);
				}

				if(mIsNoHandActive){
					mTimer += Time.deltaTime;
					if(mTimer > myNoHandWaitDuration){
						mTimer = 0.0f;
						mIsNoHandActive = false;
						// After the wait, the hand reappears one spacing from the player, where
						// the first dot is.
						DotPos = GameController.Instance.Player.GetPlayerPosition()+ mTraceVec*myDotSpacing + HandOrtho * myHandToDotOffset;
						mySprite.gameObject.active = true;
						mySprite.SetLogicalPosition(false,DotPos);	
					}
				}else{
					float DotToHand = Vector3.Distance(HandPos,myDotList[0].GetLogicalPosition());
					float HandToDest = Vector3.Distance(HandPos,LineDest);
					float Alpha = 1.0f;
					// Alpha follows the distance to the nearer end. For example, with a fade
					// distance of 0.5, a hand 0.2 from the last dot and 2 from the first gives an
					// alpha of 0.4.
					if(DotToHand > HandToDest){
						Alpha = Mathf.Clamp01(HandToDest / myFadeDistance);
					}else{
						Alpha = Mathf.Clamp01(DotToHand / myFadeDistance);
					}
					mySprite.alpha = Alpha;
				}
			}else{
				// This is the first frame after hiding. The hand starts at the first dot and the
				// cycle state is cleared. mSpritesHidden is cleared here rather than in a show
				// method.
				DotPos = myDotList[0].GetLogicalPosition();

				mSpritesHidden = false;
				mIsNoHandActive = false;
				mTimer = 0.0f;
				mySprite.SetLogicalPosition(false,DotPos);
			}
			
		}else{
			HideSprites();
		}
	}
}
