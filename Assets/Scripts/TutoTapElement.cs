/*
 * A tutorial "Tap" animation that plays while the player is inside this element's trigger, the
 * linked element is active, and the player's behaviour is one of two enabled ones. Like the button
 * hint, mIsConditionOK latches. It is cleared while the linked element is inactive and set again
 * once the player enters the resetting behaviour. When shown, the sprite can be pinned every frame
 * to a fixed viewport spot of the game camera. Collider centre and size and the three behaviours
 * go through the level text format, with the behaviours present only from level version 13.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

using UnityEngine;

public class TutoTapElement : TutoBaseElement {
	
	public BoxCollider myCollider;
	public Vector2 myViewportPos = new Vector2(0.5f,0.7f);
	public bool myIsUsingViewportPos;

	public BehaviorList myEnabledBehavior1 = BehaviorList.None;
	public BehaviorList myEnabledBehavior2 = BehaviorList.None;
	public BehaviorList myResetingBehavior = BehaviorList.InAir;

	private bool mSpritesHidden;
	private bool mIsPlayerInside;

	public override void Start(){
		base.Start();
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
	
	#region xml

	/// <summary>
	/// The order is collider centre, then size, then the three behaviours. DeserializeComponentData
	/// reads them back in the same order, inside opening and closing lines.
	/// </summary>
	public override void SerializeComponentData(TextWriter writer){
		base.SerializeComponentData(writer);
		writer.WriteLine("<TutoTapElement>");
		writer.WriteLine(myCollider.center.x.ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(myCollider.center.y.ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(myCollider.center.z.ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(myCollider.size.x.ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(myCollider.size.y.ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(myCollider.size.z.ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(myEnabledBehavior1.ToString());
		writer.WriteLine(myEnabledBehavior2.ToString());
		writer.WriteLine(myResetingBehavior.ToString());
		writer.WriteLine("</TutoTapElement>");
	}

	public override void DeserializeComponentData(TextReader reader){
		base.DeserializeComponentData(reader);
		ParamsObject ParamObject = DataLoader.GetOrCreateParamObject();
		// Below version 10 nothing is read. Between 10 and 12 the block holds only the six floats,
		// so the behaviours keep their defaults. For example, a version 12 block is the opening
		// line, six floats and the closing line.
		if(ParamObject.mCurrentLevelVersion >= 10){
			reader.ReadLine();
			float X = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
			float Y = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
			float Z = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
			myCollider.center = new Vector3(X,Y,Z);
			X = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
			Y = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
			Z = float.Parse(reader.ReadLine(), CultureInfo.InvariantCulture);
			myCollider.size = new Vector3(X,Y,Z);
			if(ParamObject.mCurrentLevelVersion >= 13){
				myEnabledBehavior1 = (BehaviorList) Enum.Parse(typeof(BehaviorList),reader.ReadLine());
				myEnabledBehavior2= (BehaviorList) Enum.Parse(typeof(BehaviorList),reader.ReadLine());
				myResetingBehavior= (BehaviorList) Enum.Parse(typeof(BehaviorList),reader.ReadLine());
			}
			// This consumes the closing line, so the next component's data starts on the right
			// line.
			reader.ReadLine();
		}
	}
	
	#endregion
	
	protected override void SetupSprites(){
		// mySprite must be an OTAnimatingSprite. Otherwise the as-casts below give null and the
		// calls throw.
		mySprite.spriteContainer = OT.ContainerByName("Big_Bug");
		(mySprite as OTAnimatingSprite).animation = OT.AnimationByName("Tuto");
		(mySprite as OTAnimatingSprite).PlayLoop("Tap");
		mySprite.depth = -11;
	}
	
	public override void Reset(){
		base.Reset();
		HideSprites();
		mIsPlayerInside = false;
	}

	public override void UpdateElement(){
		base.UpdateElement();
		
		if(myTutorialLinkedElement != null){
			// Unlike the button hint, only "linked element active" is required here.
			if(!myTutorialLinkedElement.gameObject.active){
				mIsConditionOK = false;
			}else if (GameController.Instance.Player.myCurrentBehavior == myResetingBehavior){
				mIsConditionOK = true;
			}
			if(mIsPlayerInside && mIsConditionOK){
				if(GameController.Instance.Player.myCurrentBehavior == myEnabledBehavior1
				   || GameController.Instance.Player.myCurrentBehavior == myEnabledBehavior2){
					ShowSprites();
				}else{
					HideSprites();
				}
			}else{
				HideSprites();
			}
		}
	}
	
	private void HideSprites(){
		if(!mSpritesHidden){
			mSpritesHidden = true;
			mySprite.gameObject.active = false;
		}
	}
	
	private void ShowSprites(){
		if(mSpritesHidden){
			mSpritesHidden = false;
			mySprite.gameObject.active = true;
		}
		// With the defaults (0.5, 0.7), the sprite sits horizontally centred and 70% of the way up
		// the screen, on the game camera's near plane. Without the flag, the sprite keeps its
		// position.
		if(myIsUsingViewportPos){
			mySprite.SetLogicalPosition(false,GameController.Instance.Camera.ViewportToWorldPoint(new Vector3(myViewportPos.x,myViewportPos.y, GameController.Instance.Camera.nearClipPlane)));
		}
	}

	#region Events
	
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
