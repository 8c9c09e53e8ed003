/*
 * Shows a floating text label that rises and fades out over mEffectLenght seconds. Start builds a
 * child TextMesh and its renderer, which ActivateFeedback and Reset then use. ActivateFeedback
 * places and shows the text. There is no Update here, so the owner must call UpdateFeedback each
 * frame to animate it.
 */
using UnityEngine;

public class ScoreFeedback : MonoBehaviour 
{
	private Transform mTransform;
	private bool mActive = false;
	private TextMesh mTextMesh = null;
	
	public Font Font = null;
	public Material FontMaterial = null;
	public Vector3 FontScale;
	
	private Vector3 mPosition;
	private string mText = string.Empty; 

	private float mMoveUpDelta = 4.0f;
	private float mPositionDelta;
	private MeshRenderer mRenderer;

	private float mCurrentTime;
	private float mEffectLenght = 1.5f; //in sec
	
	void Start() 
	{
		SetText();
	}
	
    public bool IsActive 
	{
		get
		{
			return mActive;
		}
	}
	
	public void ActivateFeedback(Vector2 pos, string text)
	{		
		mTransform = gameObject.transform;
		// The text is always placed at z = -9; only x and y come from the caller.
		mPosition = new Vector3(pos.x, pos.y, -9.0f);
		mTransform.position = mPosition;
		
		mText = text;
		UpdateText();
		
		mCurrentTime = 0.0f;
		mPositionDelta = 0.0f;
		
		mActive = true;
		mRenderer.enabled = true;
	}
	
	public void Reset()
	{
		mActive = false;
		mRenderer.enabled = false;
	}

 	public void UpdateFeedback()
	{		
		if(!mActive)
			return;
		
		mCurrentTime += Time.deltaTime;
		
		//if effect is over
		if(mCurrentTime >= mEffectLenght)
		{
			mActive = false;
			mRenderer.enabled = false;
		}
    	else
		{
			Color col = mRenderer.material.color;
			// Alpha starts at 1.0 with a change of -1.0, and height starts at 0 with a change of
			// mMoveUpDelta, both over mEffectLenght seconds with their own ease curves.
			col.a = Equations.ChangeFloat(mCurrentTime, 1.0f, -1.0f, mEffectLenght,  Ease.EaseInOutSine);
			mRenderer.material.color = col;
			mPositionDelta = Equations.ChangeFloat(mCurrentTime, 0.0f, mMoveUpDelta, mEffectLenght, Ease.EaseOutSine);
			
			mTransform.position = mPosition + new Vector3(0.0f, mPositionDelta, 0.0f);
		}
	}
	
	private void SetText()
	{
		GameObject obj = new GameObject();
 		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = new Vector3(0, 0, 0);
		obj.transform.localScale = FontScale;
		obj.layer = gameObject.layer;
		// The name uses mText as it stands at Start, usually still empty.
		obj.name = "text" + mText;
		mTextMesh = obj.AddComponent<TextMesh>();
		mTextMesh.anchor = TextAnchor.MiddleCenter;
		mTextMesh.font = Font;
		
		UpdateText();
		
		mRenderer = obj.AddComponent<MeshRenderer>();
     	mRenderer.material = FontMaterial;
		mRenderer.enabled = false;
	}
	
	public void UpdateText()
	{
    	// The mesh is null until SetText runs from Start, which applies the current text itself.
    	if(mTextMesh == null)
		{
			return;
		}
		
		mTextMesh.text = mText;
	}
}
