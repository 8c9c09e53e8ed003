/*
 * A touch button that tracks a world-space rectangle for its area and, each frame while Active,
 * turns the single touch into world coordinates through ActiveCamera and tests it against that
 * rectangle. A press swaps the SpriteSetter's sprite name between NormalSprite and PushedSprite,
 * plays a sound and sends Callback up the hierarchy with CallbackParameter. This happens either at
 * once when IsOnPushed is set, or when the touch ends. Awake must run before Start, because Start
 * may size the rectangle from the SpriteSetter's sprite. Start also names the screen used for the
 * ScreenManager focus check, and can build a child TextMesh label, either plain or localized
 * through TagManager.
 */
using UnityEngine;

[System.Serializable]
public class SpriteButton : MonoBehaviour {

    public Camera ActiveCamera;

    public bool IsLocalized;
    public Tags.Text LocilizedText;
    public string Text;
    public Font Font;
    public Material FontMaterial;
    public Vector3 FontScale;

    public Material NormalTextureTablet;
    public Material PushedTextureTablet;
    public Material NormalTexturePhone;
    public Material PushedTexturePhone;
    public bool myButtonDisplayedAtStart = true;
    public bool myButtonResetGameplayInput = false;
    public string Callback = string.Empty;
    public string CallbackParameter = string.Empty;

    public Vector2 myTextOffset = Vector2.zero;
    public bool IsOnPushed;

    public MeshRenderer mySpriteMeshRenderer = null;
    public bool IsManagingMyselfMeshRenderer = true;
    public bool IsManagingTweensOnEnable = false;
    public bool IsManagingTweensOnDisable = true;


    // Cached values
	[HideInInspector]
	[SerializeField] protected TextMesh mTextMesh = null;


    [SerializeField]
    [HideInInspector]
    protected Transform mTransform;
    [SerializeField]
    [HideInInspector]
    private bool mActive;
    [SerializeField]
    [HideInInspector]
    private bool mPushed;
    [SerializeField]
    [HideInInspector]
    protected Rect mSurface;
    [SerializeField]
    [HideInInspector]
    private Material mNormalTexture;
    [SerializeField]
    [HideInInspector]
    private Material mPushedTexture;

    [SerializeField]
    [HideInInspector]
    private string mScreenName = string.Empty;

	[HideInInspector]
	[SerializeField] protected bool mIsButtonDisplayed;
    protected SpriteSetter mSpriteSetter;

    public string NormalSprite = string.Empty;
    public string PushedSprite = string.Empty;

    public bool Toggle = false;

    public string SoundName = "click";


    private bool SwapStarted = false;

    private int count = 0;


    /// <summary>
    /// True only while the ScreenManager gives focus to the screen named after the topmost parent
    /// and mActive is set. Before Start runs, mScreenName is still empty.
    /// </summary>
    public bool Active
    {
        get
        {

            return ScreenManager.Instance.HaveFocus(mScreenName) && mActive;
        }
        set
        {
            mActive = value;

        }
    }

    public virtual bool Displayed
    {
        get { return mIsButtonDisplayed; }
        // Acts only on a real change. Hides or shows the sprite renderer (when this button manages
        // it, fetching it on first use) and the label renderer together.
        set
        {
            if (value != mIsButtonDisplayed)
            {
                mIsButtonDisplayed = value;


                if (IsManagingMyselfMeshRenderer)
                {
                    if (mySpriteMeshRenderer == null)
                    {
                        mySpriteMeshRenderer = gameObject.GetComponent<MeshRenderer>();
                    }
                    mySpriteMeshRenderer.enabled = value;
                }

                if (mTextMesh != null)
                {
                    mTextMesh.gameObject.GetComponent<MeshRenderer>().enabled = value;
                }
            }
        }
    }

    /// <summary>
    /// Walks parent links up to the root transform, whose name Start uses as the screen name for
    /// the focus check.
    /// </summary>
    private Transform FindTopMostParent(Transform trans)
    {
        if (trans.parent != null)
        {
            return FindTopMostParent(trans.parent);
        }
        return trans;
    }

    /// <summary>
    /// When the button is hidden, its renderers are turned off again on every enable. Tweens are
    /// re-enabled only when the button is shown or is set to be displayed at start.
    /// </summary>
    public virtual void OnEnable()
    {
        if (!mIsButtonDisplayed)
        {

            if (mTextMesh != null)
            {
                mTextMesh.gameObject.GetComponent<MeshRenderer>().enabled = mIsButtonDisplayed;
            }

            if (IsManagingMyselfMeshRenderer)
            {
                if (mySpriteMeshRenderer == null)
                {
                    mySpriteMeshRenderer = gameObject.GetComponent<MeshRenderer>();
                }

                mySpriteMeshRenderer.enabled = mIsButtonDisplayed;
            }
        }
        if (mIsButtonDisplayed || myButtonDisplayedAtStart)
        {
            if (IsManagingTweensOnEnable)
            {
                UnityTween[] myTweens = this.gameObject.GetComponents<UnityTween>();
                foreach (UnityTween tween in myTweens)
                {
                    tween.enabled = true;
                }
            }
        }
    }

    public virtual void OnDisable()
    {
        // Clears any press in progress, so a touch cut off by disabling cannot fire on a later
        // touch end.
        mPushed = false;
        if (IsManagingTweensOnDisable)
        {

            UnityTween[] myTweens = this.gameObject.GetComponents<UnityTween>();
            foreach (UnityTween tween in myTweens)
            {
                tween.enabled = false;
            }
        }
    }



    protected virtual void Awake()
    {

        mSpriteSetter = this.gameObject.GetComponent<SpriteSetter>();
        // The displayed state starts from the inspector flag, before OnEnable and Start read it.
        mIsButtonDisplayed = myButtonDisplayedAtStart;
    }



    protected virtual void Start()
    {


        // Sets mActive. The getter still also needs ScreenManager focus.
        Active = true;
        mTransform = transform;
        mScreenName = FindTopMostParent(transform).name;
        // With a sprite renderer, the rectangle is taken from its world bounds. Otherwise it uses
        // the SpriteSetter's sprite size centred on the transform, which needs mSpriteSetter from
        // Awake. UpdateSurface later re-centres either one on the transform, keeping width and
        // height.
        if (mySpriteMeshRenderer != null)
        {
            mSurface = new Rect(	mySpriteMeshRenderer.bounds.min.x,
                                 mySpriteMeshRenderer.bounds.min.y,
                                 mySpriteMeshRenderer.bounds.size.x,
                                 mySpriteMeshRenderer.bounds.size.y);
        }
        else
        {
            mSurface = new Rect(	mTransform.position.x - (mSpriteSetter.mySpriteToSet.size.x / 2),
                                 mTransform.position.y - (mSpriteSetter.mySpriteToSet.size.y / 2),
                                 mSpriteSetter.mySpriteToSet.size.x,
                                 mSpriteSetter.mySpriteToSet.size.y);
        }

        if (!string.IsNullOrEmpty(Text) || IsLocalized)
        {
            SetText();
        }

        // Falls back to the object named "Menu Camera" when no camera is assigned in the
        // inspector.
        if (ActiveCamera == null)
        {
            ActiveCamera = GameObject.Find("Menu Camera").GetComponent<Camera>();
        }

        // Makes sure a collider exists and is a trigger. Touch hits are tested against mSurface in
        // Update, not against the collider.
        if (gameObject.GetComponent<BoxCollider>() == null)
        {
            this.gameObject.AddComponent<BoxCollider>();
        }

        gameObject.collider.isTrigger = true;
        if (mTextMesh != null)
        {
            mTextMesh.gameObject.GetComponent<MeshRenderer>().enabled = mIsButtonDisplayed;
        }
    }

    /// <summary>
    /// Builds the label only once. Later calls do nothing, even with a different anchor.
    /// </summary>
    public void SetText(TextAnchor Anchor)
    {
        if (mTextMesh == null)
        {

            GameObject myTextObject = new GameObject();
            myTextObject.transform.parent = gameObject.transform;

            // The label sits at myTextOffset in local x/y and one unit back along local z from the
            // button.
            myTextObject.transform.localPosition = new Vector3(myTextOffset.x, myTextOffset.y, -1.0f);

            myTextObject.transform.localScale = FontScale;
            myTextObject.layer = gameObject.layer;
            myTextObject.name = "text" + Text;

            mTextMesh = myTextObject.AddComponent<TextMesh>();
            mTextMesh.anchor = Anchor;
            mTextMesh.font = Font;

            // Fills the text straight away, now that mTextMesh exists.
            UpdateText();

            MeshRenderer myTextMeshRenederer = myTextObject.AddComponent<MeshRenderer>();
            myTextMeshRenederer.material = FontMaterial;

            // The label starts visible only when the button is displayed.
            myTextMeshRenederer.enabled = mIsButtonDisplayed;
        }
    }

    private void SetText()
    {
        SetText(TextAnchor.MiddleCenter);
    }

    /// <summary>
    /// Does nothing, and does not even store the new text, until SetText has created the label.
    /// </summary>
    public void UpdateText(string Text)
    {
        if (mTextMesh == null)
        {
            return;
        }
        this.Text = Text;
        UpdateText();
    }

    public void UpdateText()
    {
        if (mTextMesh == null)
        {
            return;
        }

        // A localized label reads its string from TagManager by the LocilizedText tag and ignores
        // Text.
        if (IsLocalized)
        {
            mTextMesh.text = TagManager.instance.Get(LocilizedText);
        }
        else
        {
            mTextMesh.text = Text;
        }
    }


    /// <summary>
    /// Re-centres the rectangle on the transform each frame, so a moving button keeps its hit area.
    /// For example, width 2 and position x 5 give x 4.
    /// </summary>
    protected virtual void UpdateSurface()
    {
        mSurface.x = mTransform.position.x - (mSurface.width / 2);
        mSurface.y = mTransform.position.y - (mSurface.height / 2);
    }

    protected virtual void Update()
    {
        if (Active)
        {
            UpdateSurface();


            // A new single touch counts only when no press is in progress and the button is
            // displayed. Multi-touch frames are ignored.
            if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began && !mPushed && mIsButtonDisplayed)
            {

                Vector2 touchPos = Input.touches[0].position;
                Vector2 worldPoint = ActiveCamera.ScreenToWorldPoint(touchPos);


                // Non-toggle press inside the area. With IsOnPushed the button fires at once and
                // returns to its normal state. Otherwise it stays pushed until the touch ends.
                if (mSurface.Contains(worldPoint) && !mPushed && !Toggle)
                {
                    SetPushedState();

                    if (IsOnPushed)
                    {
                        PlayButtonSound();
                        mPushed = false;
                        SetNormalState();

                        if (Callback.Length > 0)
                        {
                            SendMessageUpwards(Callback, CallbackParameter, SendMessageOptions.DontRequireReceiver);
                        }
                        if (myButtonResetGameplayInput)
                        {
                            BHVBase.ResetLineRecordingInfos();
                        }
                    }
                }
                else if (!mSurface.Contains(worldPoint) && mPushed && !Toggle)
                {
                    SetNormalState();
                }
                else if (mSurface.Contains(worldPoint) && Toggle)
                {
                    mPushed = true;
                }
            }
            else
            {
                // Dragging off the area cancels the press. A non-toggle button restores its normal
                // sprite, while a toggle button just clears mPushed, so no callback follows.
                if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Moved)
                {
                    Vector2 touchPos = Input.touches[0].position;
                    Vector2 worldPoint = ActiveCamera.ScreenToWorldPoint(touchPos);

                    if (!mSurface.Contains(worldPoint))
                    {
                        if (mPushed && !Toggle)
                        {
                            SetNormalState();
                        }
                        else
                        {
                            mPushed = false;
                        }
                    }
                }

                // Touch released while still pushed. A toggle flips between its two sprites, and
                // any other button goes back to normal. The sound, the callback and the optional
                // input reset follow in both cases.
                if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Ended && mPushed)
                {
                    if (Toggle)
                    {
                        if (mSpriteSetter.mySpriteName == NormalSprite)
                            SetTogglePushed();
                        else
                            SetToggleNormal();
                    }
                    else
                    {
                        SetToggleNormal();
                    }
                    PlayButtonSound();
                    if (Callback.Length > 0)
                    {
                        SendMessageUpwards(Callback, CallbackParameter, SendMessageOptions.DontRequireReceiver);
                    }

                    mPushed = false;
                    if (myButtonResetGameplayInput)
                    {
                        BHVBase.ResetLineRecordingInfos();
                    }
                }
            }
        }
    }

    public virtual void PlayButtonSound()
    {
        // No click sound is played for an object named "SoundButton".
        if (this.gameObject.name != "SoundButton")
            SoundManager.Instance.PlaySound2D(SoundName, false, false, 0f, 1f);
    }

    /// <summary>
    /// Unlike the setters below, this also calls the SpriteSetter's Update directly after setting
    /// the name.
    /// </summary>
    public void ResetSprite()
    {
        mSpriteSetter.mySpriteName = NormalSprite;
        mSpriteSetter.Update();
    }

    public void SetToggleNormal()
    {
        mSpriteSetter.mySpriteName = NormalSprite;
    }

    public void SetTogglePushed()
    {
        mSpriteSetter.mySpriteName = PushedSprite;
    }

    private void SetPushedState()
    {
        mSpriteSetter.mySpriteName = PushedSprite;
        mPushed = true;
    }

    private void SetNormalState()
    {
        mSpriteSetter.mySpriteName = NormalSprite;
        mPushed = false;
    }

    /// <summary>
    /// Syncs the component's enabled flag and mActive only when enabled actually changes. Disabling
    /// always puts the sprite back to normal and clears the press.
    /// </summary>
    public void SetButtonState(bool enabled)
    {
        if (base.enabled != enabled)
        {
            base.enabled = enabled;
            mActive = enabled;
        }

        if (!enabled)
        {
            SetNormalState();
        }
    }

    /// <summary>
    /// True while the SpriteSetter shows NormalSprite, which is how toggle buttons report their
    /// state.
    /// </summary>
    public bool IsToggerNormal()
    {
        return mSpriteSetter.mySpriteName == NormalSprite;
    }
}
