/*
 * Shows a chapter button either locked, with the points needed to unlock it, or unlocked, with the
 * player's score over the chapter's level count. It does this by switching two GroupedAlphaManager
 * groups and writing into TextMesh objects found by names built from the chapter number.
 * ShowLockedElements and ShowUnlockedElements set a state at once, with each group's alpha preset.
 * SwitchToUnlockedDisplay turns both groups on and starts their tweens using the directions
 * InitValue last set. After ShowLockedElements, the locked group fades from 1 to 0 and is switched
 * off, and the unlocked group fades from 0 to 1.
 */
using UnityEngine;

public class ChapterButton : MonoBehaviour {

    public GameObject FullVersionLabel;

    public GroupedAlphaManager lockedElements;
    public GroupedAlphaManager unlockedElements;

    public ChapterID chapterID;
    public bool isCurrentlyLocked = true;

    public void SwitchToUnlockedDisplay()
    {
        lockedElements.gameObject.SetActiveRecursively(true);
        unlockedElements.gameObject.SetActiveRecursively(true);

        UpdateUnlockedText();
        lockedElements.StartTween();
        unlockedElements.StartTween();

        isCurrentlyLocked = false;
    }

    public void ShowLockedElements()
    {
        isCurrentlyLocked = true;
        lockedElements.gameObject.SetActiveRecursively(true);
        unlockedElements.gameObject.SetActiveRecursively(false);

        lockedElements.InitValue(1, 0, 0.5f);
        unlockedElements.InitValue(0, 1, 0.5f);
        UpdateLockedText();
    }

    public void ShowUnlockedElements()
    {
        isCurrentlyLocked = false;
        lockedElements.gameObject.SetActiveRecursively(false);
        unlockedElements.gameObject.SetActiveRecursively(true);

        lockedElements.InitValue(0, 1, 0.5f);
        unlockedElements.InitValue(1, 0, 0.5f);
        UpdateUnlockedText();
    }

    public void UpdateUnlockedText()
    {
        int chapterScore = Profile.Instance.GetPlayerPointsForChapter((int)(chapterID), Profile.Instance.GetGameMode());
        // Chapter IDs start at 1 while the config arrays start at 0: chapter 2 with 5 points
        // writes "5 / N" into Chapter2_Chapter_Point, where N is LevelCountByChapter[1].
        GameObject.Find("Chapter" + (int)(chapterID) + "_Chapter_Point").GetComponent<TextMesh>().text = chapterScore + " / " + ProjectConfig.LevelCountByChapter[(int)(chapterID) - 1];
    }

    public void UpdateLockedText()
    {
        GameObject.Find("Chapter" + (int)(chapterID) + "_Gold_Count").GetComponent<TextMesh>().text = ProjectConfig.PointToUnlockChapter[(int)(chapterID) - 1].ToString();

        // For these two IDs the cost written just above is replaced by "?".
        switch (chapterID)
        {
            case ChapterID.MinimunValue:
            case ChapterID.Chapter1:    // Chapter 1 is always unlocked
                GameObject.Find("Chapter" + (int)(chapterID) + "_Gold_Count").GetComponent<TextMesh>().text = "?";
                break;
        }
    }

    public void ShowFullVersionLabel()
    {
        if (FullVersionLabel)
        {
            FullVersionLabel.SetActiveRecursively(true);
        }
    }

    public void HideFullVersionLabel()
    {
        if (FullVersionLabel)
        {
            FullVersionLabel.SetActiveRecursively(false);
        }
    }
}
