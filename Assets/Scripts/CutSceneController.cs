/*
 * Plays a short cutscene on this object's camera and then loads the in-game level. Update walks
 * three steps: a pause, an eased zoom and pan, and a final pause. mTime times each step and resets
 * at every step change. Once StartLevel runs, mLevelStarted freezes the sequence, and Escape jumps
 * to StartLevel once ScreenManager reports loading complete.
 */
using UnityEngine;

public class CutSceneController : MonoBehaviour
{	
    public int DefaultCameraOrthoSize = 384;
	
	public float Step0_WaitTime = 0.3f;
	
    public int Step1_OrthoTarget = 217;
    public float Step1_OffsetX = 180;
    public float Step1_OffsetY = 0;
    public float Step1_ZoomTime = 2.5f;
	
    public float Step2_WaitTime = 1.0f;	
		
	float mTime =  0f;
	int mCurrentStep =  0;
	
	bool mInit = false;
	bool mLevelStarted = false;
	
	/// <summary>
	/// Re-enabling makes step 0 reset the camera size and timer.
	/// </summary>
	void OnEnable()
	{
		mInit = false;		
	}
	
    void Init()
	{		
		camera.orthographicSize = DefaultCameraOrthoSize;
		mTime = 0;
        mCurrentStep = 0;
		mInit = true;
	}
    // Update is called once per frame
    void Update()
    {		
        if (mLevelStarted)
            return;

		mTime += Time.deltaTime;
		
        switch (mCurrentStep)
        {
            //Wait a little bit
            case 0:
				
			   	if (!mInit)
				{
					Init();
				}
				
                if (mTime > Step0_WaitTime)
                {
					camera.orthographicSize = DefaultCameraOrthoSize;
                    mTime = 0;
                    mCurrentStep++;
                }
                break;

            //Zoom in small
            case 1:
                // Eases from start plus change over Step1_ZoomTime: with the defaults, the size
                // goes 384 to 217 (change -167) over 2.5 s while x goes 85 to 265.
                gameObject.camera.orthographicSize = Equations.EaseInOutSine(mTime, DefaultCameraOrthoSize, Step1_OrthoTarget - DefaultCameraOrthoSize, Step1_ZoomTime);

                float lCurrentValueX = Equations.EaseInOutSine(mTime, 85, Step1_OffsetX, Step1_ZoomTime);
                float lCurrentValueY = Equations.EaseInOutSine(mTime, 0, Step1_OffsetY, Step1_ZoomTime);

                gameObject.transform.position = new Vector3(lCurrentValueX, lCurrentValueY, gameObject.transform.position.z);
                

                if (mTime > Step1_ZoomTime)
                {
                    mTime = 0;
                    mCurrentStep++;
                }
                break;

            //Finish and start game
            case 2:
                if (mTime > Step2_WaitTime)
                {
                    StartLevel();
                }
                break;
        }

        // The !mLevelStarted test stops a second StartLevel in the frame where step 2 already
        // started the level.
        if (Input.GetKey(KeyCode.Escape) && !mLevelStarted && ScreenManager.Instance.isLoadingCompleted)
        {
            StartLevel();
        }
    }



    void StartLevel()
    {
        mLevelStarted = true;

        LoadingScreen.NextAction = LoadingScreen.EnumNextAction.None;
        ScreenManager.Instance.SwitchToLoadingScreen(true);
        Application.LoadLevelAsync("InGame");
    }

}
