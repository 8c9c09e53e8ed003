/*
 * A touch button drawn as a self-built quad whose world size equals its texture's pixel size. It
 * picks phone or tablet materials and can add a child TextMesh label. Each frame it tests the
 * first touch against a world-space rect that follows the button's position. On release, or on
 * touch start when ActionOnPush is set, it plays a click and sends Callback up the hierarchy. It
 * reacts only while ScreenManager's current screen has the same name as the button's top-most
 * ancestor, recorded in Start.
 */
using System;
using UnityEngine;

[Serializable]
public class SimpleButton : MonoBehaviour
{
    /* public attributes *************************************************/
    public Camera ActiveCamera;
    public bool IsLocalized;
    public Tags.Text LocilizedText;
    public string Text;
    public Font Font;
    public Material FontMaterial;
	public Vector3 FontScale;
    public Material NormalTextureTablet;
    public Material PushedTextureTablet;
    public Material DisabledTextureTablet;
    public Material NormalTexturePhone;
    public Material PushedTexturePhone;
    public Material DisabledTexturePhone;
    public bool myButtonResetGameplayInput = false;
    public bool ActionOnPush = false;
    #region serialized attributes
    [HideInInspector]
    [SerializeField]
    private TextMesh mTextMesh;
    [SerializeField]
    [HideInInspector]
    private Transform mTransform;
    [HideInInspector]
    [SerializeField]
    private bool mActive;
    [HideInInspector]
    [SerializeField]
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
    [HideInInspector]
    [SerializeField]
    private Material mDisableTexture;
    [HideInInspector]
    [SerializeField]
    private bool mIsButtonDisplayed;
    [HideInInspector]
    [SerializeField]
    private string mScreenName = string.Empty;
    [HideInInspector]
    [SerializeField]
    private bool mIsButtonEnable = true;
    #endregion
    public bool myButtonDisplayedAtStart = true;
    public string Callback = string.Empty;
    public string CallbackParameter = string.Empty;
    public Vector2 myTextOffset = Vector2.zero;
    public Boolean PlayDefaultSound = true;

    /* accessors *************************************************/
    public bool Active
    {
        get
        {
            // Both parts are needed: mActive alone is not enough when another screen or popup has
            // focus.
            return ScreenManager.Instance.HaveFocus(mScreenName) && mActive;
        }
        set
        {
            mActive = value;
        }
    }

    public bool Displayed
    {
        get
        {
            return mIsButtonDisplayed;
        }

        set
        {
            // Only a real change touches the renderers, of the button and of its label if one
            // exists.
            if (value != mIsButtonDisplayed)
            {
                mIsButtonDisplayed = value;
                GetComponent<MeshRenderer>().enabled = value;
                if (mTextMesh != null)
                {
                    mTextMesh.gameObject.GetComponent<MeshRenderer>().enabled = value;
                }
            }
        }
    }

    /* protected functions *************************************************/
    private Transform FindTopMostParent(Transform trans)
    {
        if (trans.parent != null)
        {
            return FindTopMostParent(trans.parent);
        }
        return trans;
    }

    public void OnEnable()
    {
        // On each enable, the hidden state is applied again to the label and the button renderer;
        // a displayed button is left unchanged.
        if (!mIsButtonDisplayed)
        {
            if (mTextMesh != null)
            {
                mTextMesh.gameObject.GetComponent<MeshRenderer>().enabled = mIsButtonDisplayed;
            }
            MeshRenderer meshRenderer;
            meshRenderer = gameObject.GetComponent<MeshRenderer>();
            if (meshRenderer != null)
            {
                meshRenderer.enabled = mIsButtonDisplayed;
            }
        }
    }

    protected virtual void Awake()
    {
        // Copied here so the renderers created in Start already use the start-up visibility.
        mIsButtonDisplayed = myButtonDisplayedAtStart;
    }

    protected virtual void Start()
    {

        // mTransform and the MeshFilter must exist before UpdateTexture, because UpdateVertice
        // reads both.
        mTransform = transform;
        mScreenName = FindTopMostParent(transform).name;

        gameObject.AddComponent("MeshFilter");
        UpdateTexture();

        MeshRenderer renderer = null;
        if (gameObject.renderer == null)
        {
            renderer = (MeshRenderer)gameObject.AddComponent("MeshRenderer");
        }
        else
        {
            renderer = gameObject.renderer as MeshRenderer;
        }

        renderer.material = mNormalTexture;
        renderer.enabled = mIsButtonDisplayed;

        // A label is created only for non-empty Text or a localized tag, so plain image buttons
        // have no mTextMesh.
        if (!string.IsNullOrEmpty(Text) || IsLocalized)
        {
            SetText();
        }

        if (ActiveCamera == null)
        {
            // Without an assigned camera, the button needs a scene object named "Menu Camera".
            ActiveCamera = GameObject.Find("Menu Camera").GetComponent<Camera>();
        }

        if (gameObject.GetComponent<BoxCollider>() == null)
        {
            gameObject.AddComponent<BoxCollider>();
        }
        gameObject.collider.isTrigger = true;

        if (mTextMesh != null)
        {
            mTextMesh.gameObject.GetComponent<MeshRenderer>().enabled = mIsButtonDisplayed;
        }
    }

    public void UpdateTexture()
    {
        if (ProjectConfig.IsPhoneDevice)
        {
            mNormalTexture = NormalTexturePhone;
            mPushedTexture = PushedTexturePhone;
            mDisableTexture = DisabledTexturePhone;
        }
        else
        {
            mNormalTexture = NormalTextureTablet;
            mPushedTexture = PushedTextureTablet;
            mDisableTexture = DisabledTextureTablet;
        }

        UpdateVertice();

        // During Start this runs before a renderer is added, so this part is skipped there and
        // Start sets the material afterwards.
        if (renderer != null)
        {
            if (mIsButtonEnable)
                renderer.material = mNormalTexture;
            else
                renderer.material = mDisableTexture;

            renderer.enabled = mIsButtonDisplayed;
        }
    }

    public void SetText(TextAnchor Anchor)
    {
        // Each call adds a new child label and mTextMesh points to the newest one.
        GameObject go = new GameObject();
        go.transform.parent = gameObject.transform;
        go.transform.localPosition = new Vector3(myTextOffset.x, myTextOffset.y, -1);
        go.transform.localScale = FontScale;
        go.layer = gameObject.layer;
        go.name = "text" + Text;

        mTextMesh = go.AddComponent<TextMesh>();
        mTextMesh.anchor = Anchor;
        mTextMesh.font = Font;

        UpdateText();

        MeshRenderer mr = go.AddComponent<MeshRenderer>();

        mr.material = FontMaterial;
        mr.enabled = mIsButtonDisplayed;
    }

    private void SetText()
    {
        SetText(TextAnchor.MiddleCenter);
    }

    public void UpdateText(string Text)
    {
        // Text is stored even without a label, so a later SetText uses it.
        this.Text = Text;
        if (mTextMesh == null)
            return;

        UpdateText();
    }

    public void UpdateText()
    {
        if (mTextMesh == null)
            return;

        if (IsLocalized)
        {
            mTextMesh.text = TagManager.instance.Get(LocilizedText);
        }
        else
        {
            mTextMesh.text = this.Text;
        }
    }

    private void UpdateVertice()
    {
        // The rect is centred on the world position and measures the texture in pixels. Example: a
        // 128x64 texture at (100, 50) gives x 36, y 18, width 128 and height 64. The halves use
        // integer division, so a width of 129 gives 64.
        mSurface = new Rect(mTransform.position.x - (mNormalTexture.mainTexture.width / 2), mTransform.position.y - (mNormalTexture.mainTexture.height / 2), mNormalTexture.mainTexture.width, mNormalTexture.mainTexture.height);

        // Every rebuild sets mActive true again, including those from SetEnable, docking and
        // repositioning.
        Active = true;

        // The quad is centred on the local origin. With 128x64 it spans (-64, -32) to (64, 32),
        // with UVs mapping the whole texture and normals facing Vector3.back.
        Vector3 p0 = new Vector3(-mSurface.width / 2f, -mSurface.height / 2f, 0f);
        Vector3 p1 = new Vector3(p0.x, p0.y + mSurface.height, 0f);
        Vector3 p2 = new Vector3(p0.x + mSurface.width, p0.y + mSurface.height, 0f);
        Vector3 p3 = new Vector3(p0.x + mSurface.width, p0.y, 0f);

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();
        mesh.vertices = new Vector3[] { p0, p1, p2, p3 };
        mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
        mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        mesh.normals = new Vector3[] { Vector3.back, Vector3.back, Vector3.back, Vector3.back };
    }


    public void DockLowerLeft(float bottomPadding, float leftPadding)
    {
        // Viewport (0, 0) is the camera's lower-left corner. Adding half the size plus padding
        // puts the button's edges that far in; for example, a 128-wide button with 10 padding has
        // its centre 74 units right of the corner.
        Vector3 worldPosition = ActiveCamera.ViewportToWorldPoint(new Vector2(0, 0));
        worldPosition.z = mTransform.position.z;

        worldPosition.x += (mSurface.width / 2) + leftPadding;
        worldPosition.y += (mSurface.height / 2) + bottomPadding;
        mTransform.position = worldPosition;

        UpdateVertice();
    }

    public void SetViewportPosition(Vector2 pos)
    {
        // The point becomes the button's centre; the original depth is kept.
        Vector3 worldPosition = ActiveCamera.ViewportToWorldPoint(pos);
        worldPosition.z = mTransform.position.z;
        mTransform.position = worldPosition;

        UpdateVertice();
    }

    public void SetEnable(bool enable)
    {
        mIsButtonEnable = enable;

        UpdateTexture();
    }

    protected virtual void Update()
    {
        if (Active && mIsButtonEnable) 
        {
            // Update our surface as we could have changed the position because of the global moving
            mSurface.x = mTransform.position.x - (mSurface.width / 2);
            mSurface.y = mTransform.position.y - (mSurface.height / 2);

            // Only single-touch input is handled; with two or more fingers down, the press state
            // is left unchanged.
            if (Input.touchCount == 1)
            {
                if (Input.touches[0].phase == TouchPhase.Began)
                {
                    Vector2 pos = Input.touches[0].position;
                    Vector2 touch = ActiveCamera.ScreenToWorldPoint(pos);

                    if (mSurface.Contains(touch))
                    {
                        if (!mPushed)
                        {
                            // A touch that begins inside either fires at once or just shows the
                            // pushed material; the action then waits for the touch to end.
                            if (ActionOnPush) ExecuteAction();
                            else SetPushedState();
                        }
                    }
                    else if (!mSurface.Contains(touch) && mPushed)
                        SetNormalState();
                }
                else if (Input.touches[0].phase == TouchPhase.Moved)
                {
                    Vector2 pos = Input.touches[0].position;
                    Vector2 touch = ActiveCamera.ScreenToWorldPoint(pos);

                    if (!mSurface.Contains(touch) && mPushed)
                        SetNormalState();
                }

                // A touch that ends while still pushed fires the action, even if it ends outside,
                // unless a Moved phase first left the rect and reset the state.
                if (Input.touches[0].phase == TouchPhase.Ended && mPushed)
                {
                    renderer.material = mNormalTexture;
                    ExecuteAction();
                }
            }
        }
    }

    private void ExecuteAction()
    {
        // The object named "SoundButton" never plays the default click.
        if (gameObject.name != "SoundButton" && PlayDefaultSound)
            SoundManager.Instance.PlaySound2D("click", false, false, 0f, 1f);

        // With DontRequireReceiver, a Callback that no ancestor handles is silently ignored.
        if (Callback.Length > 0)
            SendMessageUpwards(Callback, CallbackParameter, SendMessageOptions.DontRequireReceiver);

        mPushed = false;
        if (myButtonResetGameplayInput)
        {
            BHVBase.ResetLineRecordingInfos();
        }
    }

    private void SetPushedState()
    {
        renderer.material = mPushedTexture;
        mPushed = true;
    }

    private void SetNormalState()
    {
        renderer.material = mNormalTexture;
        mPushed = false;
    }

    public void SetButtonState(bool enabled)
    {
        // Disabling the component also stops Update, so the button ignores touches until it is
        // enabled again.
        if (this.enabled != enabled)
        {
            this.enabled = enabled;
            mActive = enabled;
        }

        if (!enabled)
        {
            SetNormalState();
        }
    }

    private void OnDrawGizmos()
    {
        if (renderer == null && NormalTextureTablet != null)
        {
            // Only in the editor before a renderer exists; the negative height gives the preview
            // the orientation Gizmos.DrawGUITexture expects here.
            Rect position = new Rect(transform.position.x - (NormalTextureTablet.mainTexture.width / 2), transform.position.y + (NormalTextureTablet.mainTexture.height / 2), NormalTextureTablet.mainTexture.width, -NormalTextureTablet.mainTexture.height);
            Gizmos.DrawGUITexture(position, NormalTextureTablet.mainTexture);
        }
    }
}
