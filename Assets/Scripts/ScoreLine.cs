/*
 * Animates one results row: a counter label, a row score that counts up, and a running total
 * label. Init or InitTimeDisplay sets the counter text, the row's points and the reward flag.
 * StartCounter takes the number in the total label as its base. Update then counts up each frame
 * until it reaches the row's points. Skip jumps straight to the end.
 */
using UnityEngine;

public class ScoreLine : MonoBehaviour  {
	
	
	public TextMesh CounterLabel;
	public TextMesh ScoreLabel;
	public TextMesh TotalScoreLabel;
	
	protected int mMainCounterStartValue = 0;
	protected int mTotalPoint;
	protected bool mRunning;
	protected float mDuration;
	protected float mCurrentTime;
	private bool mIsRewarded = false;
	
	virtual public void Update()
	{
		if( mRunning )
		{
			mCurrentTime += Time.deltaTime;
			// The value from Equations.ChangeFloat is truncated to int. Once it reaches
			// mTotalPoint, counting stops and the label shows exactly mTotalPoint.
			int score = (int)Equations.ChangeFloat( mCurrentTime, 1, mTotalPoint, mDuration, Ease.Linear );
			if(( score >= mTotalPoint ))
			{
				mRunning = false;
				ScoreLabel.text = mTotalPoint.ToString();
				score = mTotalPoint;
			}
			else
				ScoreLabel.text = score.ToString();
			
			TotalScoreLabel.text = ( mMainCounterStartValue + score ).ToString();
		}
	}
	
	virtual public void Init( int collected, int totalCount, int totalPoint )
	{
		mRunning = false;
		
		mTotalPoint = totalPoint;
		
		CounterLabel.text = collected + " / " + totalCount;
		ScoreLabel.text = string.Empty;
		mCurrentTime = 0;
		mMainCounterStartValue = 0;
		if( collected == totalCount )
			mIsRewarded = true;
		else
			mIsRewarded = false;
	}
	
	public void InitTimeDisplay( int timeLeft, int totalPoint )
	{
		mTotalPoint = totalPoint;
		if( mTotalPoint > 0 )
			mIsRewarded = true;
		else
			mIsRewarded = false;
		
		if(( timeLeft < 0 ) )
			timeLeft = 0;
		
		// Example: 125 seconds gives 2 and 5, shown as "2:05". A negative value is clamped to 0
		// first, giving "0:00".
		int minute = timeLeft/60;
		int seconds = timeLeft-(minute*60);
		string timetext = minute.ToString("0")+":"+seconds.ToString("00");
		CounterLabel.text = timetext;
		ScoreLabel.text = string.Empty;
		mCurrentTime = 0;
		mMainCounterStartValue = 0;
	}
	
	
	public  void StartCounter( float duration )
	{
		// TotalScoreLabel must hold integer text here, since int.Parse throws otherwise.
		mMainCounterStartValue = int.Parse( TotalScoreLabel.text );
		mDuration = duration;
		mRunning = true;
	}
	
	virtual public void Skip()
	{
		// While running, the base captured at start is used. Otherwise mTotalPoint is added to
		// whatever the label currently shows.
		if( mRunning )
			TotalScoreLabel.text = ( mMainCounterStartValue + mTotalPoint ).ToString();
		else
			TotalScoreLabel.text =  ( int.Parse( TotalScoreLabel.text ) + mTotalPoint ).ToString();
		mRunning = false;
		ScoreLabel.text = mTotalPoint.ToString();
	}
	
	public bool IsRewarded()
	{
		return mIsRewarded;
	}
	
	public bool IsRunning()
	{
		return mRunning;
	}
}
