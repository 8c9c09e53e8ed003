/*
 * Fades a group of OTSprite and TextMesh objects together with one shared alpha. Start records
 * which kind each element is. InitValue sets the start, end and duration and applies the start
 * alpha at once. StartTween then lets Update step the value linearly to the end, and the whole
 * object is switched off when it fades to 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroupedAlphaManager : MonoBehaviour {

    public GameObject[] elements;

    private enum ElementType
    {
        OTSprite,
        TextMesh
    }

    private Dictionary<GameObject, ElementType> mAssociationTable = new Dictionary<GameObject, ElementType>();

    private float mTotalTime = 0;
    private float mStartValue = 0;
    private float mEndValue = 0;
    private float mCurrentValue = 0;
    private bool mIsTweenStarted = false;

    private float mDirectionModifier = 1;

	void Start () {
        // Every element needs one of these two components, since UpdateAlphaValue looks each
        // element up in this table.
        foreach (GameObject g in elements)
        {
            if (g.GetComponent<OTSprite>() != null)
            {
                mAssociationTable.Add(g, ElementType.OTSprite);
            }
            else if (g.GetComponent<TextMesh>() != null)
            {
                mAssociationTable.Add(g, ElementType.TextMesh);
            }
        }
	}

    public void StartTween()
    {
        mIsTweenStarted = true;
    }

	public void InitValue (float startValue, float endValue, float totalTime) {        
        mStartValue = startValue;
        mEndValue = endValue;
        mTotalTime = totalTime;

        // Equal start and end give direction 1, so such a tween ends on its first frame.
        if (mStartValue > mEndValue)
        {
            mDirectionModifier = -1;
        }
        else
        {
            mDirectionModifier = 1;
        }

        UpdateAlphaValue(mStartValue);
	}

    void Update()
    {
        if (mIsTweenStarted)
        {
            if (mDirectionModifier == 1 && mCurrentValue >= mEndValue || mDirectionModifier == -1 && mCurrentValue <= mEndValue)
            {
                // We're done
                UpdateAlphaValue(mEndValue);
                mIsTweenStarted = false;

                if (mEndValue == 0)
                {
                    gameObject.SetActiveRecursively(false);
                }
            }
            else
            {
                // Each frame moves deltaTime / totalTime: over 0.5 s at 0.02 s per frame that is
                // 0.04, about 25 frames. The last step can pass the end slightly before the next
                // frame snaps to it.
                UpdateAlphaValue(mCurrentValue + (Time.deltaTime / mTotalTime) * mDirectionModifier);
            }
        }
    }

    private void UpdateAlphaValue(float newAlphaValue)
    {
        mCurrentValue = newAlphaValue;

        foreach (GameObject g in elements)
        {
            if (mAssociationTable[g] == ElementType.OTSprite)
            {
                OTSprite sp = g.GetComponent<OTSprite>();
                sp.alpha = mCurrentValue;
            }
            else if (mAssociationTable[g] == ElementType.TextMesh)
            {
                TextMesh tM = g.GetComponent<TextMesh>();
                Color tMatCol = tM.renderer.material.color;
                tMatCol.a = mCurrentValue;
                tM.renderer.material.color = tMatCol;
            }
        }
    }
}
