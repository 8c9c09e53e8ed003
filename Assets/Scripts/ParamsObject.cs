/*
 * Holds cross-scene game state: the current chapter and level, the level time limit, screen names,
 * the lite-version flag and a pending social-sharing action. It lives on a GameObject that
 * survives scene loads because Awake marks it DontDestroyOnLoad. Each property is a plain get/set
 * over a private field with no validation, and LevelToLoad derives a level name from the chapter
 * and level.
 */
using System;

using System.Xml.Serialization;
using UnityEngine;

public class ParamsObject : MonoBehaviour
{
     // Version ID used for the compatibility of the saves and other assets
     public int mCurrentLevelVersion;

     // Paremeters of the level loaded 
     int mCurrentLevelTime = 60;

     string mScreenToDisplay = string.Empty;
     string mBackScreen = string.Empty;

     int mCurrentChapter = 0;
     int mLastChapterCompleted = 0;
     int mCurrentLevel = 0;

     bool mGotoNextChapterOnLoading = false;

     bool mLiteVersionCompleted = false;

     /// <summary>
     /// None means no social-sharing action is pending.
     /// </summary>
     FacebookWrapper.FacebookAction mCurrentFacebookAction = FacebookWrapper.FacebookAction.None;

     public string BackScreen
     {
         get { return mBackScreen; }
         set { mBackScreen = value; }
     }

     public int CurrentChapter
     {
         get { return mCurrentChapter; }
         set { mCurrentChapter = value; }
     }

     public int LastChapterCompleted
     {
         get { return mLastChapterCompleted; }
         set { mLastChapterCompleted = value; }
     }

     public int CurrentLevel
     {
         get { return mCurrentLevel; }
         set { mCurrentLevel = value; }
     }

     public int CurrentLevelTime
     {
         get { return mCurrentLevelTime; }
         set { mCurrentLevelTime = value; }
     }

     public bool LiteVersionCompleted 
     {
         get { return mLiteVersionCompleted; }
         set { mLiteVersionCompleted = value; }
     }

     public string LevelToLoad
     {
         // Joins the numbers with a dash and no padding: chapter 2, level 5 gives "2-5", and level
         // 10 gives "2-10".
         get { return CurrentChapter + "-" + CurrentLevel; }
     }

     public string ScreenToDisplay
     {
         get { return mScreenToDisplay; }
         set { mScreenToDisplay = value; }
     }
     public bool GotoNextChapterOnLoading
     {
         get { return mGotoNextChapterOnLoading; }
         set { mGotoNextChapterOnLoading = value; }
     }

     public FacebookWrapper.FacebookAction CurrentFacebookAction
     {
         get { return mCurrentFacebookAction; }
         set { mCurrentFacebookAction = value; }
     }
     void Awake ()
     {
        // Without this call, the object and every value held here would be destroyed on the next
        // scene load.
        DontDestroyOnLoad(this.gameObject);
     }
}
