/*
 * Animates two letterbox bars at the screen edges through Inactive, In, Active, Out and back to
 * Inactive. LateUpdateCinematicPlane advances the state each frame, with mTimer running from 0 to
 * myCinematicDuration during both In and Out. StartIntro and StartOutro can reverse a transition
 * already under way by mirroring the timer. When the bars have fully left, the helper buttons come
 * back and the time indicator starts running again. GetPlaneOffset reports the bar size without
 * the aspect correction.
 */
using UnityEngine;

public class CinematicPlaneController : MonoBehaviour
{
    /// <summary>
    /// Fraction of the orthographic size used as the base bar height.
    /// </summary>
    private const float StandardRatio = 0.125f;
    public Transform myTopPlane;
    public Transform myBottomPlane;
    public CinematicBarAction myCurrentCinematicState = CinematicBarAction.Inactive;
    public float myCinematicDuration = 0.5f;
    public bool mIsShowingButtonAfterOutro;
    private bool mIsPlanesActivated;
    private float mTimer;
    private Camera mCam;

	public void Awake()
	{
		// Hidden at start; LateUpdateCinematicPlane shows them when a state other than Inactive
		// begins.
		myTopPlane.gameObject.active = false;
		myBottomPlane.gameObject.active = false;
        mCam = camera;
        mIsPlanesActivated = false;
	}

    public void Reset()
    {
        // Resets the state only; the next LateUpdateCinematicPlane hides any shown bars through
        // the mIsPlanesActivated branch.
        myCurrentCinematicState = CinematicBarAction.Inactive;
        mTimer = 0f;
    }


	public bool IsActive() { return myCurrentCinematicState != CinematicBarAction.Inactive; }

	public void StartActive()
	{
        mTimer = 0;
        ReleaseBugButton.Instance.Desactivate();
		PendulumHelper.Instance.Desactivate();
		myCurrentCinematicState = CinematicBarAction.Active;
	}

	public void StartIntro()
	{
		ReleaseBugButton.Instance.Desactivate();
		PendulumHelper.Instance.Desactivate();
		if (myCurrentCinematicState == CinematicBarAction.Inactive)
		{
			mTimer = 0;
			myCurrentCinematicState = CinematicBarAction.In;
		}
		else
		{
			// Mirroring keeps the bar size continuous. Example: duration 0.5, Out at timer 0.2
			// shows 1 - 0.4 = 0.6; the new timer 0.3 under In also gives 0.6.
			mTimer = myCinematicDuration -mTimer;
			// Bars still leaving turn back.
			if (myCurrentCinematicState == CinematicBarAction.Out)
			{
				myCurrentCinematicState = CinematicBarAction.In;
			}
		}
	}

    public void StartOutro(bool IsShowingButtonAfter)
    {
        mIsShowingButtonAfterOutro = IsShowingButtonAfter;

        if (myCurrentCinematicState == CinematicBarAction.Active)
        {
            mTimer = 0;
            myCurrentCinematicState = CinematicBarAction.Out;
        }
        else
        {
            // Same mirroring as in StartIntro: a bar that is partly in keeps its size and starts
            // to shrink from there.
            mTimer = myCinematicDuration - mTimer;
            // Bars still coming in turn back.
            if (myCurrentCinematicState == CinematicBarAction.In)
            {
                myCurrentCinematicState = CinematicBarAction.Out;
            }
        }
    }

	public float GetPlaneOffset()
	{
		// Active counts as fully shown; during Out the ratio is inverted so it falls from 1 to 0.
		float CurrentRatio = myCurrentCinematicState == CinematicBarAction.Active ? 1 : (mTimer / myCinematicDuration);
		if (myCurrentCinematicState == CinematicBarAction.Out)
		{
			CurrentRatio = 1 - CurrentRatio;
		}
		
		return (mCam.orthographicSize
                * StandardRatio
                *CurrentRatio);
	}
	
	public void LateUpdateCinematicPlane()
	{
		
		if (myCurrentCinematicState != CinematicBarAction.Inactive)
		{
			// Only the bottom plane is checked, because both are always shown and hidden together.
			if (myBottomPlane.gameObject.active == false)
			{
				mIsPlanesActivated = true;
				myTopPlane.gameObject.active = true;
				myBottomPlane.gameObject.active = true;
			} 

			float CurrentRatio = 1;

			if (myCurrentCinematicState != CinematicBarAction.Active)
			{
				// Clamping keeps the ratio inside 0..1 even when a frame overshoots the duration.
				mTimer = Mathf.Clamp(mTimer + Time.deltaTime, 0, myCinematicDuration);
				CurrentRatio = (mTimer / myCinematicDuration);

				if (myCurrentCinematicState == CinematicBarAction.In)
                {
                    if (CurrentRatio >= 1)
                    {
                        myCurrentCinematicState = CinematicBarAction.Active;
                    }
                }
                else if (myCurrentCinematicState == CinematicBarAction.Out)
                {
                    CurrentRatio = 1 - CurrentRatio;
                    if (CurrentRatio <= 0)
                    {
                        if(mIsShowingButtonAfterOutro)
                        {
                            ReleaseBugButton.Instance.Activate();
                            PendulumHelper.Instance.Activate();
                        }

                        TimeIndicator.Instance.ChangeState(TimeIndicator.TimerState.TimeRunning);

                        myCurrentCinematicState = CinematicBarAction.Inactive;
                        mIsPlanesActivated = false;
                        myTopPlane.gameObject.active = false;
                        myBottomPlane.gameObject.active = false;
                    }
                }
			}

            // Taller screens get thicker bars: the height-to-width ratio above the constant, times
            // 4.5, is added to 1. Example: 768/1024 = 0.75 gives 0.1640625 × 4.5 + 1 ≈ 1.738.
            float currentHeight = ((float)Screen.height / (float)Screen.width) - 0.5859375f;

            currentHeight = Mathf.Max(currentHeight, 0);

            float coef = mCam.orthographicSize * StandardRatio * ((currentHeight * 4.5f) + 1);
			
			myTopPlane.localScale = new Vector3(myTopPlane.localScale.x, coef * CurrentRatio, myTopPlane.localScale.z);
			Vector3 NewPos = Vector3.zero;
			// myTopPlane sits at viewport y 0 and is raised by half its height, so its edge lies
			// on that screen edge. The 0.01 past the near plane keeps it just inside the view.
			NewPos = mCam.ViewportToWorldPoint(new Vector3(0.5f, 0, mCam.nearClipPlane + 0.01f));
			NewPos.y += myTopPlane.localScale.y / 2;
			myTopPlane.position = NewPos;

			myBottomPlane.localScale = new Vector3(myBottomPlane.localScale.x, coef * CurrentRatio, myBottomPlane.localScale.z);
			NewPos = Vector3.zero;
            // Mirrors the placement above at viewport y 1, lowered by half the plane's height.
            NewPos = mCam.ViewportToWorldPoint(new Vector3(0.5f, 1, mCam.nearClipPlane + 0.01f));
			NewPos.y -= myBottomPlane.localScale.y / 2;
			myBottomPlane.position = NewPos;
		}
        else
        {
            // Also covers a Reset made while the bars were shown: the buttons come back and the
            // bars are hidden once.
            if (mIsPlanesActivated)
            {
                mIsPlanesActivated = false;
                ReleaseBugButton.Instance.Activate();
                PendulumHelper.Instance.Activate();

                myTopPlane.gameObject.active = false;
                myBottomPlane.gameObject.active = false;
            }
        }
	}
}
