/*
 * Counts what a level holds and what the player caught, times the run, and turns this into a score
 * and a medal. Elements report themselves through AddStarToLevelTotal and AddBugToLevelTotal, and
 * caught stars go through AddStar. The timer runs between StartTimer and StopTimer or
 * CalculateTotalScore. The score sums bug, star and time points, the time points depend on
 * GetMedal, and eaten bugs are read from GameController's player.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    #region Public enums
    public enum Medal
    {
        None,
        Bronze,
        Silver,
        Gold
    }
    #endregion
    
    private static ScoreManager mInstance = null;

    private int   mBugInLevel    = 0;
    /// <summary>
    /// Both star arrays are indexed by (int)StarElement.StarLayer over three layers, matching
    /// StarPoint.
    /// </summary>
    private int[] mStarCatchCount = new int[3];
    private int[] mStarInLevel = new int[3];       // STAR_COMMON, STAR_BLACK, STAR_BONUS

    private bool  mLevelStarted  = false;
    private float mTimer = 0.0f;
    
    public int SmallBugPoint = 500;
    public int BigBugPoint = 1000;

    public int[] StarPoint = { 250, 500, 750 };        // STAR_COMMON, STAR_BLACK, STAR_BONUS
    public float PointPerSecond = 50f;

    public bool IsLevelStarted
    {
        get { return mLevelStarted; }
    }

    public static ScoreManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = GameObject.Find("ScoreManager").GetComponent<ScoreManager>();
            }

            return mInstance;
        }
    }

    void Update()
    {
        if (mLevelStarted)
        {
            // Counts only while started, so a stopped timer keeps its value until ResetScore.
            mTimer += Time.deltaTime;
        }
    }

    public void StartTimer()
    {
        // Calling this again does not restart or reset the timer.
        if (!mLevelStarted)
        {
            mLevelStarted = true;
        }
    }

    public void StopTimer()
    {
        mLevelStarted = false;
    }

    public void ResetScore(bool resetLevelData)
    {
        for (int i = 0; i < 3; ++i)
        {
            mStarCatchCount[i] = 0;
        }

        // With false, the level's star and bug totals stay; only catches and time are cleared.
        if (resetLevelData)
        {
            mBugInLevel = 0;
            for (int i = 0; i < 3; ++i)
            {
                mStarInLevel[i] = 0;
            }
        }

        mTimer = 0;
        mLevelStarted = false;
    }

    public int GetBigBugPoint()
    {
        return BigBugPoint;
    }

    public int GetBugPoint()
    {
        return SmallBugPoint;
    }

    public int AddStar(StarElement.StarLayer starLayer)
    {
        mStarCatchCount[(int)starLayer]++;
        return StarPoint[(int)starLayer];
    }

    public int GetStarCatched()
    {
        return mStarCatchCount[0] + mStarCatchCount[1] + mStarCatchCount[2];
    }

    public int GetStarCatched(StarElement.StarLayer layer)
    {
        return mStarCatchCount[(int)layer];
    }

    public int GetTotalStar(StarElement.StarLayer layer)
    {
        return mStarInLevel[(int)layer];
    }

    public int GetStarLayerPoints(StarElement.StarLayer layer)
    {
        return StarPoint[(int)layer];
    }

    public int GetRoundedTime()
    {
        return (int)mTimer;
    }

    public float GetRealTime()
    {
        return mTimer;
    }

    public void AddStarToLevelTotal(StarElement.StarLayer layer)
    {
        mStarInLevel[(int)layer]++;
    }

    public void AddBugToLevelTotal()
    {
        mBugInLevel++;
    }

    public int GetCurrentLevelTotalTime()
    {
        ParamsObject paramsObj = DataLoader.GetOrCreateParamObject();
        return paramsObj.CurrentLevelTime;
    }

    public int GetCurrentLevelTotalStar()
    {
        return mStarInLevel[0] + mStarInLevel[1] + mStarInLevel[2];
    }

    public int GetCurrentLevelTotalStar(StarElement.StarLayer layer)
    {
        return mStarInLevel[(int)layer];
    }

    public int GetCurrentLevelTotalBug()
    {
        return mBugInLevel;
    }

    public int CalculateTotalScore()
    {
        mLevelStarted = false;
        // Also stops the timer.
        return CalculateBugPoint() + CalculateStarPoint() + CalculateTimePoint();
    }

    public int TotalStarCount()
    {
        return mStarCatchCount[0] + mStarCatchCount[1] + mStarCatchCount[2];
    }

    public Medal GetMedal()
    {
        int conditionRespected = 0;

        // Each condition adds one: every bug eaten, small and big together; every star caught; and
        // the time not over the level's limit. All bugs and stars in 60 s on a 50 s level give 2,
        // which is Silver, and none met gives None. A level with no bugs meets the first condition
        // when none were eaten.
        if ((GameController.Instance.Player.BugCount + GameController.Instance.Player.BigBugCount) == mBugInLevel)
        {
            conditionRespected++;
        }

        if (TotalStarCount() == GetCurrentLevelTotalStar())
        {
            conditionRespected++;
        }

        if (mTimer <= GetCurrentLevelTotalTime())
        {
            conditionRespected++;
        }

        if (conditionRespected == 1)
        {
            return ScoreManager.Medal.Bronze;
        }
        if (conditionRespected == 2)
        {
            return ScoreManager.Medal.Silver;
        }
        if (conditionRespected == 3)
        {
            return ScoreManager.Medal.Gold;
        }

        return ScoreManager.Medal.None;
    }

    public int CalculateBugPoint()
    {
        return GameController.Instance.Player.BugCount * SmallBugPoint + GameController.Instance.Player.BigBugCount * BigBugPoint;
    }

    public int CalculateStarPoint()
    {
        return mStarCatchCount[0] * StarPoint[0] + mStarCatchCount[1] * StarPoint[1] + mStarCatchCount[2] * StarPoint[2];
    }

    public int CalculateTimePoint()
    {
        int expectedTimeBonus = 0;

        // The medal sets the points per second left: None and Bronze give 250, Silver 500 and Gold
        // 1000.
        Medal medalEarned = GetMedal();
        switch (medalEarned)
        {
            case Medal.None:
            case Medal.Bronze:
                expectedTimeBonus = 250;
                break;

            case Medal.Silver:
                expectedTimeBonus = 500;
                break;

            case Medal.Gold:
                expectedTimeBonus = 1000;
                break;
        }

        // Time is cut to tenths of a second. Example: 42.37 s on a 50 s level gives 423, delta
        // (500 - 423) / 10 = 7.7, and with Gold 7.7 * 1000 = 7700. Any run past the limit clamps
        // to 0.
        int roundedRealTime = (int)(GetRealTime() * 10f);
        float delta = Mathf.Clamp((GetCurrentLevelTotalTime() * 10 - roundedRealTime) / 10f, 0f, float.MaxValue);
        return Mathf.RoundToInt(delta * expectedTimeBonus);
    }
}
