/*
 * A tutorial hint sprite that bobs next to an on-screen button (release-bug or pendulum). It shows
 * while the player is inside this element's trigger, the linked element's active state matches the
 * needed status, and the player's behaviour is one of two enabled ones. mIsConditionOK works as a
 * latch. It is cleared while the linked element's state is wrong and set again when the player
 * enters the resetting behaviour. OnTriggerEnter and OnTriggerExit track the player,
 * LateUpdateElement decides visibility, and UpdateRelativeSpritePosition maps the button's
 * position from the menu camera into the game camera.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

using UnityEngine;

public class TutoButtonElement : TutoBaseElement {

	public float myDisplacementDuration = 1.0f;
	public float myDisplacementLength= 50.0f;
	public BoxCollider myCollider;

	public BehaviorList myEnabledBehavior1 = BehaviorList.None;
	public BehaviorList myEnabledBehavior2 = BehaviorList.None;
	public BehaviorList myResetingBehavior = BehaviorList.InAir;

	public ButtonType myButtonType;
	public LinkedElementActiveStatus myLinkedElementNeededStatus;
	public Vector2 myButtonOffset = new Vector2(100.0f,100.0f);

	private float mTimer;
	private bool mSpritesHidden;
	private bool mIsPlayerInside;
	private bool mIsLeftHandedButton;

	public override void Start(){
		// The cached handedness sets the sprite's flip and rotation in SetupSprites and the
		// bobbing direction. The button offset re-reads the profile every frame.
		mIsLeftHandedButton = Profile.Instance.GetLeftHandedOption();
	
		base.Start();
		// mSpritesHidden starts false, so this first call really deactivates the sprite.
		HideSprites();
	}
	
	public override void Initialize(){
		base.Initialize();
		// This puts the element at the player's depth so its trigger box sits in the player's z
		// plane.
		mTransform.position = new Vector3(mTransform.position.x,mTransform.position.y, PlayerController.myZOrder);
	}
	
	public void OnDestroy(){
		GameController.Instance.ClearElementController(gameObject.GetInstanceID());
		Destroy(mySprite);
	}
	
	public override bool IsLateUpdatable(){
		return true;
	}

	public override bool IsUpdatable(){
		return false;
	}

	#region xml

	/// <summary>
	/// The line order must match DeserializeComponentData: one opening line, the button type, three
	/// behaviours, collider centre x y z, size x y z, then one closing line. The invariant culture
	/// keeps the decimal point the same on every locale.
	/// </summary>
	public override void SerializeComponentData(TextWriter writer){
		base.SerializeComponentData(writer);
		writer.WriteLine("<TutoTapElement>");
		writer.WriteLine(myButtonType.ToString());
		writer.WriteLine(myEnabledBehavior1.ToString());
		writer.WriteLine(myEnabledBehavior2.ToString());
		writer.WriteLine(myResetingBehavior.ToString());
		writer.WriteLine(myCollider.center.x.ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(myCollider.center.y.ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(myCollider.center.z.ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(myCollider.size.x.ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(myCollider.size.y.ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(myCollider.size.z.ToString(CultureInfo.InvariantCulture));
		writer.WriteLine("</TutoTapElement>");
	}
	
	public override void DeserializeComponentData(TextReader reader){
		base.DeserializeComponentData(reader);
		ParamsObject ParamObject = DataLoader.GetOrCreateParamObject();
		// Levels older than version 10 have no such block, so the fields keep their inspector
		// values. The first ReadLine skips the opening line, and Enum.Parse throws on an unknown
		// name.
		if(ParamObject.mCurrentLevelVersion >= 10){
			reader.ReadLine();
			myButtonType = (ButtonType) Enum.Parse(typeof(ButtonType),reader.ReadLine());
			myEnabledBehavior1 = (BehaviorList) Enum.Parse(typeof(BehaviorList),reader.ReadLine());
			myEnabledBehavior2= (BehaviorList) Enum.Parse(typeof(BehaviorList),reader.ReadLine());
			myResetingBehavior= (BehaviorList) Enum.Parse(typeof(BehaviorList),reader.ReadLine());
			float X = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
			float Y = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
			float Z = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
			myCollider.center = new Vector3(X,Y,Z);
			
			X = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
			Y = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
			Z = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
			myCollider.size = new Vector3(X,Y,Z);
			reader.ReadLine();
		}
	}

	#endregion

	protected override void SetupSprites(){
		base.SetupSprites();
		mySprite.spriteContainer = OT.ContainerByName("Big_Bug");
		mySprite.depth = -11;
		// The flip and the diagonal up axes match the bobbing directions used in
		// UpdateRelativeSpritePosition, so the sprite moves along the way it points.
		if(mIsLeftHandedButton){
			mySprite.mySpriteFlippedHorizontally = true;
			Quaternion Rot = Quaternion.identity;
			Rot.SetLookRotation(Vector3.forward,new Vector3(0.7f,-0.7f,0));
			mySprite.transform.rotation = Rot;
		}else{
			mySprite.mySpriteFlippedHorizontally = false;
			Quaternion Rot = Quaternion.identity;
			Rot.SetLookRotation(-Vector3.forward,new Vector3(-0.7f,-0.7f,0));
			mySprite.transform.rotation = Rot;
		}
	}

	public override void Reset(){
		base.Reset();
		HideSprites();
		// The timer is cleared so the next show starts the bob from zero displacement.
		mTimer = 0.0f;
		mIsPlayerInside = false;
	}

	public override void LateUpdateElement(){
		base.UpdateElement();
		
		// With no linked element nothing runs, and the sprite keeps whatever state it had.
		if(myTutorialLinkedElement != null){
			if((myLinkedElementNeededStatus == LinkedElementActiveStatus.Active && !myTutorialLinkedElement.gameObject.active)
		   || (myLinkedElementNeededStatus == LinkedElementActiveStatus.Inactive && myTutorialLinkedElement.gameObject.active)
		  ){
				mIsConditionOK = false;
			}else if (GameController.Instance.Player.myCurrentBehavior == myResetingBehavior){
				mIsConditionOK = true;
			}

			// The hint shows only while the matching button is both enabled and available.
			// Otherwise it is hidden whatever the trigger says.
			if ((myButtonType == ButtonType.ReleaseBug && ReleaseBugButton.Instance.enabled && ReleaseBugButton.Instance.IsAvailable)
			    || (myButtonType == ButtonType.PendulumSwing && PendulumHelper.Instance.enabled && PendulumHelper.Instance.IsAvailable)){
				if(mIsPlayerInside && mIsConditionOK){
					if(GameController.Instance.Player.myCurrentBehavior == myEnabledBehavior1
					   || GameController.Instance.Player.myCurrentBehavior == myEnabledBehavior2){
						ShowSprites();
						UpdateRelativeSpritePosition();
					}else{
						HideSprites();
					}
				}else{
					HideSprites();
				}
			}else{
				HideSprites();
			}
		}
	}
	
	private void UpdateRelativeSpritePosition(){
		// The timer wraps by subtraction. For example, with a duration of 1 and a timer of 1.02,
		// it becomes 0.02. sin(pi*t/d) then rises from 0 to the peak at half the duration (50 with
		// the defaults) and falls back to 0.
		mTimer += Time.deltaTime;
		if(mTimer > myDisplacementDuration){
			mTimer -= myDisplacementDuration;
		}
		float Displacement = (float) Math.Sin(Math.PI * mTimer / myDisplacementDuration) * myDisplacementLength;
		
		Vector3 Pos =  Vector3.zero;
		Vector3 ButtonPos = Vector3.zero;
		if(myButtonType == ButtonType.ReleaseBug){
			if(Profile.Instance.GetLeftHandedOption()){
				// For left-handed players the x offset is mirrored, to follow the button's
				// mirrored side.
				ButtonPos = ReleaseBugButton.Instance.gameObject.transform.position + new Vector3(-myButtonOffset.x, myButtonOffset.y,0);
			}else{
				ButtonPos = ReleaseBugButton.Instance.gameObject.transform.position + new Vector3(myButtonOffset.x, myButtonOffset.y,0);
			}
		}else{
			if(Profile.Instance.GetLeftHandedOption()){
				ButtonPos = PendulumHelper.Instance.gameObject.transform.position + new Vector3(-myButtonOffset.x, myButtonOffset.y,0);
			}else{
				ButtonPos = PendulumHelper.Instance.gameObject.transform.position + new Vector3(myButtonOffset.x, myButtonOffset.y,0);
			}
		}
		
		// The point is projected through the menu camera to viewport coordinates, then back out
		// through the game camera at its near clip plane. This lands the sprite over the button as
		// seen on screen.
		Vector3 RelativePos = GameObject.Find("InGameMenuCamera").camera.WorldToViewportPoint(ButtonPos);
		RelativePos.z = GameController.Instance.Camera.nearClipPlane;
		Pos = GameController.Instance.Camera.ViewportToWorldPoint(RelativePos);
		if(mIsLeftHandedButton){
			Pos += Displacement * new Vector3(0.7f,-0.7f,0);
		}else{
			Pos += Displacement * new Vector3(-0.7f,-0.7f,0);
		}
		mySprite.SetLogicalPosition(false,Pos);
	}

	private void HideSprites(){
		// The flag avoids toggling activation every frame. Hiding also resets the bob timer.
		if(!mSpritesHidden){
			mTimer = 0.0f;
			mSpritesHidden = true;
			mySprite.gameObject.active = false;
		}
	}

	private void ShowSprites(){
		if(mSpritesHidden){
			mSpritesHidden = false;
			mySprite.gameObject.active = true;
		}
	}

	#region Events
	
	/// <summary>
	/// Only colliders tagged "Player" change the inside flag.
	/// </summary>
	public void OnTriggerEnter(Collider Other){
		if(Other.tag == "Player"){
			mIsPlayerInside = true;
		}
	}
	
	public void OnTriggerExit(Collider Other){
		if(Other.tag == "Player"){
			mIsPlayerInside = false;
		}
	}
	#endregion
}
