/*
 * Keeps a fixed pool of eight ScoreFeedback objects, built from the GameElements/ScoreFeedback
 * resource in Start and parented under this object. DisplayFeedback hands a position and text to
 * the first inactive one, Update advances all of them every frame, and Reset resets them all.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FeedbackManager : MonoBehaviour {

    #region private
    private const int QUEUE_COUNT = 8;

    private ScoreFeedback[] mFeedbacks = new ScoreFeedback[QUEUE_COUNT];
    #endregion
    
    /// <summary>
    /// Set by Awake; before that, Instance falls back to finding the object named FeedbackManager.
    /// </summary>
    private static FeedbackManager mInstance = null;

    void Awake()
    {
        mInstance = this;
    }

    public static FeedbackManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = GameObject.Find("FeedbackManager").GetComponent<FeedbackManager>();
            }

            return mInstance;
        }
    }

    void Start()
    {
        for (int i = 0; i < QUEUE_COUNT; ++i)
        {
            GameObject feedbackObject = (GameObject) Instantiate(Resources.Load("GameElements/ScoreFeedback"));
            feedbackObject.transform.parent = this.gameObject.transform;
            mFeedbacks[i] = feedbackObject.GetComponent<ScoreFeedback>();
        }
    }

    /// <summary>
    /// Queue a feedback to be displayed
    /// </summary>
    /// <param name="pos">position where the feedback is triggered</param>
    /// <param name="text">string associated to the feedback
    /// </param>
    public bool DisplayFeedback(Vector2 pos, string text)
    {
        // Returns false and drops the feedback when all eight are active. The pool is only filled
        // in Start, so calls must come after it.
        for (int i = 0; i < QUEUE_COUNT; ++i)
        {
            if (!mFeedbacks[i].IsActive)
            {
                mFeedbacks[i].ActivateFeedback(pos, text);
                return true;
            }
        }

        return false;
    }

    public void Reset()
    {
        for (int i = 0; i < QUEUE_COUNT; ++i)
        {
            mFeedbacks[i].Reset();
        }
    }

    void Update()
    {
        for (int i = 0; i < QUEUE_COUNT; ++i)
        {
            mFeedbacks[i].UpdateFeedback();
        }
    }
}
