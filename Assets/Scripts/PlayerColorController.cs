/*
 * Runs the player's timed color change: SetColor saves the old and new color and starts a
 * transition, and Update advances a timer each frame so ColorManager can blend the texture between
 * the two colors. When the blend ends, Update sets the final texture and reports two achievements.
 * The mIsColorChanging flag shared by both blocks new requests until the blend finishes.
 * myColorTriggeringIsDoneAtStart picks whether elements of the new color activate at the start or
 * at the end.
 */
using UnityEngine;

public class PlayerColorController : MonoBehaviour
{
    [HideInInspector, SerializeField]
    private float mTimer = 0.0f;
    [HideInInspector, SerializeField] 
    private bool mIsColorChanging = false;
    [HideInInspector, SerializeField] 
    private CameleonColor mPreviousColor = CameleonColor.Default;
    
    public float myColorationDuration = 1f;
    public bool myColorTriggeringIsDoneAtStart = true;

    public Texture2D[] myCameleonTextures = new Texture2D[6];
    public Texture2D[] myCameleonMasks = new Texture2D[4];
	public Texture2D[,,] myResultTextures = new Texture2D[6, 6, 4];
	
    [HideInInspector, SerializeField]
    private CameleonColor mCurrentColor = CameleonColor.Default;
    public CameleonColor CurrentColor { get { return mCurrentColor; } }

    // Use this for initialization
    public void Start ()
    {
        mCurrentColor = CameleonColor.Default;
        mPreviousColor = CameleonColor.Default;
        if (ColorManager.Instance != null)
            ColorManager.Instance.SetTextureColor(CameleonColor.Default);
    }

    public void Reset()
    {
        mTimer = 0.0f;
        mCurrentColor = CameleonColor.Default;
        mPreviousColor = CameleonColor.Default;
        // Unlike Start, Reset also activates Grey elements, and it needs ColorManager.Instance to
        // exist because there is no null check.
        ColorManager.Instance.ActiveElementsOfColor(CameleonColor.Grey);
        mIsColorChanging = false;

        ColorManager.Instance.SetTextureColor(CameleonColor.Default);
    }

    public bool SetColor(CameleonColor NewColor)
    {
        // Grey is never accepted as a target, and a request during an unfinished transition is
        // refused rather than queued.
        if (NewColor == mCurrentColor || NewColor == CameleonColor.Grey || mIsColorChanging)
            return false;

        mPreviousColor = mCurrentColor;
        mCurrentColor = NewColor;
        mIsColorChanging = true;

        if (myColorTriggeringIsDoneAtStart)
            ColorManager.Instance.ActiveElementsOfColor(mCurrentColor);

        ColorManager.Instance.DesactiveElementsOfNotColor(mCurrentColor);

        // Restarting the timer makes the blend in Update begin at 0.
        mTimer = 0.0f;
		return true;
    }

    public void Update()
    {
        if (mIsColorChanging)
        {
			mTimer += Time.deltaTime;
			// With a duration of 1, a timer of 0.5 gives a 50% blend and 1.2 clamps to 1, which
			// ends the transition.
			float percentage = Mathf.Clamp01(mTimer / myColorationDuration);
			ColorManager.Instance.SetTextureColorInBetween(mPreviousColor, mCurrentColor, percentage);
			
			if (percentage >= 1.0f)
			{
                if (!myColorTriggeringIsDoneAtStart)
                    ColorManager.Instance.ActiveElementsOfColor(mCurrentColor);

				mIsColorChanging = false;
				ColorManager.Instance.SetTextureColor(mCurrentColor);

                CountAchievement rainbowNinja = AchievementManager.Instance.Get<CountAchievement>("rainbowninja");
                rainbowNinja.AddToCount(1);
                rainbowNinja.ReportProgress();

                MultipleTriggers makeUpYourMind = AchievementManager.Instance.Get<MultipleTriggers>("makeupyourmind");
                makeUpYourMind.Trigger();
                makeUpYourMind.ReportProgress();
			}
		}
    }
}
