/*
 * Shows the current chapter title and level number, sizes the collider to the rendered text and
 * re-docks it. Start must run before UpdateLevelText.
 */
using UnityEngine;

public class LevelIndicator : MonoBehaviour {

	private Dock mDockcomponent;
	private TextMesh mTextMeshComponent;

	void Start () 
	{
		mDockcomponent = GetComponent<Dock>();
		mTextMeshComponent = gameObject.GetComponent(typeof(TextMesh)) as TextMesh;
	}

	public void UpdateLevelText()
	{
		ParamsObject Params = DataLoader.GetOrCreateParamObject();
		bool wasActive = mTextMeshComponent.gameObject.active;
		
		mTextMeshComponent.offsetZ = -1;
		mTextMeshComponent.text = TagManager.instance.Get(TagHelper.GetChapterTitle(Params.CurrentChapter)) + " #" + Params.CurrentLevel;

		// The object is switched on briefly so the renderer reports real bounds for the collider
		// and docking. Its earlier active state is restored afterwards.
		mTextMeshComponent.gameObject.active = true;
		
		(collider as BoxCollider).size = mTextMeshComponent.renderer.bounds.size;
		mDockcomponent.UpdatePosition();
		
		mTextMeshComponent.gameObject.active = wasActive;
	}
}
