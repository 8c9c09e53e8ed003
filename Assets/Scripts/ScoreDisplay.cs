/*
 * Plays the end-of-level score screen. Three ScoreLine counters for bugs, stars and time run one
 * after another, each rewarded line raises the medal one step, and the last line brings the
 * congratulation text and, for gold, the perfect star background. Init must be called first to
 * load the lines from ScoreManager and the player. Update advances only while ScoreScreen has
 * focus, and a finished touch jumps to the final state through DisplayAllScore. IsReadyToSkipLevel
 * and IsReadyAskForReviewReady expose the completion flags to callers.
 */
using UnityEngine;

public class ScoreDisplay : MonoBehaviour
{
	public TextMesh totalScore = null;
	public TextMesh totalScoreLabel = null;
	public ScoreLine[] lineContainer = new ScoreLine[3];

	public GameObject medalBronze = null;
	public GameObject medalSilver = null;
	public GameObject medalOr = null;
	public GameObject medalParticle = null;

    public GameObject starRewardNormal = null;
    public GameObject starRewardNormal2 = null;
    public GameObject starRewardPerfect = null;

	private int MAX_LINE = 3;

	public float LineDisplayTime = 1.0f;
	public float MinDelayTime = 0.5f;

	private bool mAnimationCompleted = false;
	private bool mHasJustFinishedScoreDisplay = false;

	private bool mFirstStep;
	private int mCurrentLine;
	private float mTime;
	private ScoreManager.Medal mCurrentMedalDisplayed = ScoreManager.Medal.None;
	private GameObject mCurrentMedal = null;

	public void Init()
	{
		mFirstStep = true;
		mCurrentLine = 0;
		mTime = 0.0f;
		mCurrentMedalDisplayed = ScoreManager.Medal.None;
		if (totalScoreLabel != null)
		{
			totalScoreLabel.text = TagManager.instance.Get(Tags.Text.T_EMPTY_TEXT);
		}

		if(lineContainer[0] != null)
		{
			totalScore.text = "0";

			mAnimationCompleted = false;

            // The bug line counts normal and big bugs together against the level's total.
            lineContainer[0].Init(GameController.Instance.Player.BugCount + GameController.Instance.Player.BigBugCount, ScoreManager.Instance.GetCurrentLevelTotalBug(), ScoreManager.Instance.CalculateBugPoint());
            lineContainer[1].Init(ScoreManager.Instance.GetStarCatched(), ScoreManager.Instance.GetCurrentLevelTotalStar(), ScoreManager.Instance.CalculateStarPoint());
            // The time line shows the level's total time minus the rounded time taken.
            lineContainer[2].InitTimeDisplay(ScoreManager.Instance.GetCurrentLevelTotalTime() - ScoreManager.Instance.GetRoundedTime(), ScoreManager.Instance.CalculateTimePoint());

		}
	}

	void Update()
	{
		// Cleared every frame, so it is true only during the frame the display finishes.
		mHasJustFinishedScoreDisplay = false;

		if(!ScreenManager.Instance.HaveFocus("ScoreScreen"))
		{
			return;
		}
		
		// Once the animation has completed past the first line, Update stops advancing.
		if (mAnimationCompleted && mCurrentLine != 0)
        {
			return;
		}

        // A touch ending on any frame of the sequence, including the initial delay, skips to the
        // final state.
        if (Input.touchCount >= 1 && Input.touches[0].phase == TouchPhase.Ended)
        {
			DisplayAllScore();
            mHasJustFinishedScoreDisplay = true;
        }
		else if (mFirstStep)
        {
			mTime += Time.deltaTime;
			// With MinDelayTime at 0.5, the first line starts on the first frame after 0.5 s of
			// focused time.
			if (mTime > MinDelayTime)
            {
				DisplayLine(mCurrentLine, false);
				mFirstStep = false;
			}
		}
		else if (!lineContainer[mCurrentLine].IsRunning())
        {
			if (lineContainer[mCurrentLine].IsRewarded())
            {
				SoundManager.Instance.PlaySound2D("Succes_Stars");
				// Moves to the next Medal enum value, so two rewarded lines raise the shown medal
				// two steps from None.
				mCurrentMedalDisplayed= (ScoreManager.Medal)((int)mCurrentMedalDisplayed + 1);
                DisplayMedal(true, mCurrentMedalDisplayed);
			}

			mCurrentLine += 1;
			
			if (mCurrentLine < MAX_LINE)
	        {
				DisplayLine(mCurrentLine, false);
			}
            else
            {
				DisplayCongrats();
                CheckAndDisplayRewardBackground();
				mHasJustFinishedScoreDisplay = true;
			}
		}

        // Works out completion from the lines still to come, none of which has started during the
        // first delay; after a skip mCurrentLine equals MAX_LINE and the loop does not run.
        mAnimationCompleted = !mFirstStep || mCurrentLine == MAX_LINE;
		for (int i = mCurrentLine; i < MAX_LINE; i++)
		{
			mAnimationCompleted = mAnimationCompleted && !lineContainer[i].IsRunning();
		}
	}
	
	
	public void DisplayAllScore()
	{
		// Only lines not yet passed are skipped. The medal shown afterwards is the one
		// ScoreManager reports, not the one counted up so far.
		for (int i = mCurrentLine; i < MAX_LINE; i++)
		{
			DisplayLine(i, true);
		}

		DisplayMedal(true);
		DisplayCongrats();
        CheckAndDisplayRewardBackground();

		mCurrentLine = MAX_LINE;
	}

	private void DisplayLine(int line, bool instant)
	{
        if (instant)
        {
			lineContainer[line].Skip();
		}
		else
		{
			lineContainer[line].StartCounter(LineDisplayTime);
		}
	}

	private void DisplayMedal(bool instant)
	{
		DisplayMedal(instant, ScoreManager.Instance.GetMedal());
	}

	private void DisplayMedal(bool instant, ScoreManager.Medal medal)
	{
		// Resets the delay timer even when no medal is shown.
		mTime = 0.0f;

		if (medal == ScoreManager.Medal.None)
        {
			return;
        }

		if (medal == ScoreManager.Medal.Bronze)
        {
			mCurrentMedal = medalBronze;
		}
        else if (medal == ScoreManager.Medal.Silver)
        {
			mCurrentMedal = medalSilver;
		}
        else if (medal == ScoreManager.Medal.Gold)
        {
			mCurrentMedal = medalOr;
		}

        // Also returns when the chosen medal object is not assigned, so no particles are emitted.
        if (mCurrentMedal == null)
        {
			return;
		}

        mCurrentMedal.active = true;

		medalParticle.particleEmitter.Emit();
	}

	private void DisplayCongrats()
	{
		SoundManager.Instance.PlaySound2D("End_level_Music");

		switch(ScoreManager.Instance.GetMedal())
		{
		case ScoreManager.Medal.Gold:
			totalScoreLabel.text = TagManager.instance.Get(Tags.Text.T_CONGRATS_GOLD);
			break;
		case ScoreManager.Medal.Silver:
			totalScoreLabel.text = TagManager.instance.Get(Tags.Text.T_CONGRATS_SILVER);
			break;
		case ScoreManager.Medal.Bronze:
			totalScoreLabel.text = TagManager.instance.Get(Tags.Text.T_CONGRATS_BRONZE);
			break;
		case ScoreManager.Medal.None:
			totalScoreLabel.text = TagManager.instance.Get(Tags.Text.T_CONGRATS_NONE);
			break;
		default:
			 totalScoreLabel.text = TagManager.instance.Get(Tags.Text.T_EMPTY_TEXT);
			break;
		}
	}

	public bool IsReadyToSkipLevel()
	{
		// Returns false on the frame the display finishes, including a frame where a touch skipped
		// it, so a caller checking on that frame gets false.
		return mAnimationCompleted && !mHasJustFinishedScoreDisplay;
	}

	public bool IsReadyAskForReviewReady()
	{
		return mHasJustFinishedScoreDisplay;
	}

    private void CheckAndDisplayRewardBackground()
    {
        // Only gold swaps the normal stars for the perfect one; other medals leave the background
        // as it is.
        if (ScoreManager.Instance.GetMedal() == ScoreManager.Medal.Gold)
        {
            starRewardNormal.active = false;
            starRewardNormal2.active = false;
            starRewardPerfect.active = true;
        }
    }
}
