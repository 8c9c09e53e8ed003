/*
 * Animates the star part of a score line across three star layers. Init works out each layer's
 * points as stars caught times points per star, and Update counts ScoreLabel up to one layer's
 * value over mDuration. Between layers, a one-frame mSwapStar step adds the finished layer to
 * mTotalStarScore and moves on. Sprites for layers 2 and 3 start at zero scale and tween in when
 * reached with stars caught. The class relies on base ScoreLine state such as mRunning,
 * mCurrentTime, mDuration and mMainCounterStartValue.
 */
using UnityEngine;

public class StarScoreLine : ScoreLine 
{
	public GameObject[] 	starSprite = new GameObject[3];
	
	private int[] 			mStarCatchedPoints = new int[3]; //This array is initialize at the beginning so we don't have to do this calcul each frame
	
	
	private bool 			mSwapStar = false;
	private StarElement.StarLayer		
							mCurrentLayer;		
	
	private int 			mTotalStarScore = 0;
	private int 			mCurrentStarCount = 0;
	
	private UnityTween[]	myTweens;					
	
	public void Awake()
	{
		// Collects tweens from the children as well, so enabling or disabling this object also
		// starts or stops the star sprites' tweens.
		myTweens = this.gameObject.GetComponentsInChildren<UnityTween>();
	}
	

		
	private void OnDisable()
	{
		foreach(UnityTween tween in myTweens)
		{
			if (tween != null)
				tween.enabled = false;
		}
	}
	
	private void OnEnable()
	{
		foreach(UnityTween tween in myTweens)
		{
			tween.enabled = true;
		}
	}

	
	public override void Init(int collected, int totalCount, int totalPoint)
	{
		base.Init(collected, totalCount, totalPoint);
		
		mTotalStarScore = 0;
		mCurrentLayer = StarElement.StarLayer.Layer1;
		UpdateCounterText(ScoreManager.Instance.GetStarCatched(StarElement.StarLayer.Layer1));
		
		starSprite[(int)StarElement.StarLayer.Layer2].transform.localScale = Vector3.zero;
		
		starSprite[(int)StarElement.StarLayer.Layer3].transform.localScale = Vector3.zero;
		
		for (int i = 0; i < 3; ++i)
			mStarCatchedPoints[i] = ScoreManager.Instance.GetStarCatched((StarElement.StarLayer)i) * ScoreManager.Instance.GetStarLayerPoints((StarElement.StarLayer)i);
	}
	
	public override void Skip()
	{
        base.Skip();
        // Shows only the highest layer that has stars caught, then sets the counter to the total
        // caught.
        if (ScoreManager.Instance.GetStarCatched(StarElement.StarLayer.Layer3) > 0)
        {
            starSprite[(int)StarElement.StarLayer.Layer3].transform.localScale = new Vector3(-98,-93,1);
        }
        else if (ScoreManager.Instance.GetStarCatched(StarElement.StarLayer.Layer2) > 0)
        {
            starSprite[(int)StarElement.StarLayer.Layer2].transform.localScale = new Vector3(-98,-93,1);
        }

        UpdateCounterText(ScoreManager.Instance.GetStarCatched());
	}
	
	public override void Update()
	{
		if (mSwapStar)
		{
			mSwapStar = false;
			// Moves to the next layer and adds its catch to the running star count. For example, 4
			// from layer 1 plus 2 from layer 2 shows "6 / total".
			if (mCurrentLayer != StarElement.StarLayer.Layer3)
			{
				mCurrentTime = 0.0f;
				mTotalStarScore += mStarCatchedPoints[(int)mCurrentLayer];
				
				mCurrentLayer = (StarElement.StarLayer)((int)mCurrentLayer + 1);
				
				UpdateCounterText(mCurrentStarCount + ScoreManager.Instance.GetStarCatched(mCurrentLayer));
			}
		}
		else if (mRunning)
		{
			mCurrentTime += Time.deltaTime;
			int score = (int)Equations.ChangeFloat(mCurrentTime, 1.0f, mStarCatchedPoints[(int)mCurrentLayer], mDuration, Ease.Linear);
			if (score >= mStarCatchedPoints[(int)mCurrentLayer])
			{
				// Goes on to another layer only if the level has any layer-2 stars and this is not
				// the last layer. Otherwise counting stops after this layer.
				if (ScoreManager.Instance.GetCurrentLevelTotalStar(StarElement.StarLayer.Layer2) > 0 && mCurrentLayer != StarElement.StarLayer.Layer3)
				{
					mSwapStar = true;
					mCurrentTime = 0.0f;
					if (ScoreManager.Instance.GetStarCatched(mCurrentLayer + 1) > 0)
						starSprite[(int)mCurrentLayer + 1].GetComponent<UnityTween>().Start();
				}
				else
				{
					mRunning = false;
				}
				
				score = mStarCatchedPoints[(int)mCurrentLayer];
			}
			
			ScoreLabel.text = (score + mTotalStarScore).ToString();
			// The total adds the base counter start, the current layer's progress and all finished
			// layers. For example, 500 + 15 + 40 gives 555.
			TotalScoreLabel.text = (mMainCounterStartValue + score + mTotalStarScore).ToString();
		}
	}
	
	private void UpdateCounterText(int starCount)
	{
		mCurrentStarCount = starCount;
		CounterLabel.text = starCount.ToString() + " / " + ScoreManager.Instance.GetCurrentLevelTotalStar();
	}
}
