/*
 * Plays music and sound effects by clip name through a shared pool of SoundPoolObject sources,
 * wrapping each playback in a SoundWrapper keyed by its pool object's instance ID. Awake builds
 * name-to-clip tables from the Inspector arrays. The Play methods take the first free pool object
 * and file the new wrapper in the music or sound table. Update advances every wrapper and returns
 * those reporting IsOver to the pool. A global fade snapshots live wrappers into three parallel
 * tables and lerps their volume ratios, and continuous music resumes from a time stored per clip
 * name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {

    #region variables	
    /// <summary>
    /// Multipliers read by SoundWrapper.Create when a playback starts; changing them later affects
    /// only playbacks created afterwards.
    /// </summary>
    public float myGenericMusicVolume = 1.0f;
    public float myGenericSoundVolume = 1.0f;
    /// <summary>
    /// Assigned in Awake, so Instance is null until then, and the most recently awakened manager
    /// wins if several exist.
    /// </summary>
    static SoundManager mInstance;
    public AudioClip [] myMusics;
    public AudioClip [] mySounds2D;
    public AudioClip [] mySounds3D;
    public bool myMusicAreContinuous = true;

    /// <summary>
    /// Last playback time per music clip name; Awake seeds every table clip with 0, so the lookup
    /// in PlayMusic always finds its key.
    /// </summary>
    Dictionary<string, float> mMusicSeekTime = new Dictionary<string, float>();
    Dictionary<string, AudioClip> mMusicTable = new Dictionary<string, AudioClip>();
    Dictionary<string, AudioClip> mSound2DTable = new Dictionary<string, AudioClip>();
    Dictionary<string, AudioClip> mSound3DTable = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Live playbacks keyed by their pool object's instance ID. Pool objects are reused, so an ID
    /// handed out earlier can later name a different playback once the first has been released.
    /// </summary>
    Dictionary<int, SoundWrapper> mCurrentMusicTable = new Dictionary<int, SoundWrapper>();
    Dictionary<int, SoundWrapper> mCurrentSoundTable = new Dictionary<int, SoundWrapper>();

    /// <summary>
    /// The three fading tables share keys and are filled and emptied together: per playback under
    /// the global fade, a target ratio, a starting ratio and the wrapper itself.
    /// </summary>
    Dictionary<int, float> mCurrentFadingEndingVolumeAudioTable = new Dictionary<int, float>();
    Dictionary<int, float> mCurrentFadingStartingVolumeAudioTable = new Dictionary<int, float>();
    Dictionary<int, SoundWrapper> mCurrentFadingAudioTable = new Dictionary<int, SoundWrapper>();
    
    bool mCurrentTemporaryFadedAudioActive = false;
    /// <summary>
    /// Elapsed time and total length of the global fade; each new fade resets the timer to 0.
    /// </summary>
    float mTimer = 0.0f;
    float mFadeDuration = 0.0f;
    
    /// <summary>
    /// mAppHasJustChanged is set on every focus change and cleared in the next LateUpdate, so
    /// Update skips its work until then.
    /// </summary>
    bool mAppHasFocus = true;
    bool mAppHasJustChanged = false;

    /// <summary>
    /// Fixed pool scanned linearly by every play call; its size caps how many music and sound
    /// playbacks run at once.
    /// </summary>
    public SoundPoolObject[] mySoundPoolObject = null;
    /// <summary>
    /// Loaded from the profile in Start and checked only when a playback starts; clearing them does
    /// not stop anything already playing.
    /// </summary>
    public bool mySoundOn;
    public bool myMusicOn;
    #endregion

    /// <summary>
    /// Found only when ProjectConfig.IsExternalSound is set; PlaySound2D uses it on desktop
    /// platforms under that same setting.
    /// </summary>
    private static AudioExternalLoader mExternalLoader = null;

    public static SoundManager Instance
    {
        get { return mInstance; }
    }

    public void OnApplicationFocus(bool Focus)
    {
        mAppHasFocus = Focus;
        mAppHasJustChanged = true;
    }

    #region init
    public void Awake()
    {
        if (ProjectConfig.IsExternalSound)
        {
            // With external sound on, an object named AudioExternalLoader must exist; otherwise
            // GameObject.Find returns null and GetComponent throws.
            GameObject lDefaultLoader = GameObject.Find("AudioExternalLoader");
            mExternalLoader = lDefaultLoader.GetComponent<AudioExternalLoader>();
        }

        mInstance = this;

        // Clips are keyed by asset name: null slots are skipped, and for duplicate names the first
        // clip in the array wins.
        foreach (AudioClip lAudioClip in myMusics)
        {
            if (lAudioClip != null && !mMusicTable.ContainsKey(lAudioClip.name))
            {
                mMusicTable.Add(lAudioClip.name, lAudioClip);
                mMusicSeekTime.Add(lAudioClip.name, 0.0f);
            }
        }

        foreach (AudioClip lAudioClip in mySounds2D)
        {
            if (lAudioClip != null && !mSound2DTable.ContainsKey(lAudioClip.name))
            {
                mSound2DTable.Add(lAudioClip.name, lAudioClip);
            }
        }

        foreach (AudioClip lAudioClip in mySounds3D)
        {
            if (lAudioClip != null && !mSound3DTable.ContainsKey(lAudioClip.name))
            {
                mSound3DTable.Add(lAudioClip.name, lAudioClip);
            }
        }
    }

    public void Start()
    {
        mySoundOn = Profile.Instance.GetSoundEnabled();
        myMusicOn = Profile.Instance.GetMusicEnabled();
    }
    #endregion

    #region update
    public void Update()
    {
        // While unfocused nothing advances: wrapper statuses, fades and the global fade timer stay
        // frozen, and finished playbacks keep their pool objects.
        if (mAppHasFocus && !mAppHasJustChanged)
        {
            UpdateMusics();
            UpdateSounds();
            if (mCurrentTemporaryFadedAudioActive)
                UpdateFadingSounds();
        }
    }

    public void LateUpdate()
    {
        if(mAppHasJustChanged)
        {
            mAppHasJustChanged = false;
        }
    }
    #endregion

    #region find active
    /// <summary>
    /// Matches by clip name over busy pool objects, so it sees music and sounds alike, including
    /// playbacks already stopped but not yet released.
    /// </summary>
    public bool IsSoundAlreadyPlayingInPool(string AudioName)
    {
        foreach (SoundPoolObject lObject in mySoundPoolObject)
        {
            if (lObject.IsAvailable == false && lObject.myAudioSource.clip.name == AudioName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first free object in array order, or null when all are busy; the play methods
    /// then start nothing.
    /// </summary>
    public SoundPoolObject GetAvailableSoundObject()
    {
        foreach (SoundPoolObject lObject in mySoundPoolObject)
        {
            if (lObject.IsAvailable)
            {
                return lObject;
            }
        }
        return null;
    }

    void UpdateMusics()
    {
        // Finished wrappers are gathered first and removed afterwards, since a Dictionary cannot
        // be modified while its Values are enumerated.
        ArrayList TempMusicToDeleteList = new ArrayList();

        //Update state of each music play
        foreach (SoundWrapper lSound in mCurrentMusicTable.Values)
        {
            SoundWrapper.SoundInstanceStatus lStatus = lSound.UpdateSound();
            
            //Music is over, we need to delete its instance
            if (lStatus == SoundWrapper.SoundInstanceStatus.IsOver)
            {
                // update the seekTime
                if (myMusicAreContinuous)
                {
                    // Stores where the track stopped so the next PlayMusic of the same name seeks
                    // there.
                    mMusicSeekTime[lSound.myName] = lSound.GetCurrentTime();
                }
                TempMusicToDeleteList.Add(lSound);
            }
        }


        foreach (SoundWrapper lSound in TempMusicToDeleteList)
        {
            // Clearing the ID from the fading tables too keeps all four tables in step, so
            // UpdateFadingSounds never reaches a released wrapper.
            mCurrentFadingEndingVolumeAudioTable.Remove(lSound.GetSourceInstanceID());
            mCurrentFadingStartingVolumeAudioTable.Remove(lSound.GetSourceInstanceID());
            mCurrentFadingAudioTable.Remove(lSound.GetSourceInstanceID());
            mCurrentMusicTable.Remove(lSound.GetSourceInstanceID());
            // The wrapper's own Destroy resets its pool object for reuse; Destroy(lSound) then
            // removes the wrapper as a Unity object.
            lSound.Destroy();
            Destroy(lSound);
        }

    }

    /// <summary>
    /// Same release cycle as UpdateMusics for effects, without seek time bookkeeping.
    /// </summary>
    void UpdateSounds()
    {
        ArrayList TempSoundToDeleteList = new ArrayList();

        //Update state of each sound play
        foreach (SoundWrapper lSound in mCurrentSoundTable.Values)
        {
            SoundWrapper.SoundInstanceStatus lStatus = lSound.UpdateSound();

            //Sound is over, we need to delete its instance
            if (lStatus == SoundWrapper.SoundInstanceStatus.IsOver)
                TempSoundToDeleteList.Add(lSound);
        }


        foreach (SoundWrapper lSound in TempSoundToDeleteList)
        {
            mCurrentFadingStartingVolumeAudioTable.Remove(lSound.GetSourceInstanceID());
            mCurrentFadingEndingVolumeAudioTable.Remove(lSound.GetSourceInstanceID());
            mCurrentFadingAudioTable.Remove(lSound.GetSourceInstanceID());
            mCurrentSoundTable.Remove(lSound.GetSourceInstanceID());
            lSound.Destroy();
            Destroy(lSound);
        }
    }
    #endregion

    #region plays and stops
    /// <summary>
    /// Returns the new playback's ID, or the ID of a same-named music already running or fading
    /// (even with music off). It returns 0 when nothing started: music off, no free pool object or
    /// unknown name.
    /// </summary>
    public int PlayMusic(string MusicName, bool IsLooping, bool IsFadeIn, float FadeDuration, float Volume)
    {
        int lResultID = 0;
        
        // Don't play it again if it already exists!
        if (!IsMusicPlaying(MusicName, out lResultID) && myMusicOn)
        {
            SoundPoolObject lCurrentObject = GetAvailableSoundObject();
            if (lCurrentObject != null)
            {
                if (mMusicTable.ContainsKey(MusicName))
                {
                    SoundWrapper lResultSound = new SoundWrapper();
                    AudioClip lAudioClip = mMusicTable[MusicName];
                    if (lAudioClip != null)
                    {
                        // Seeking right after Play resumes continuous music from its stored time;
                        // a name never stopped before starts at 0.
                        lResultID = lResultSound.Create(lAudioClip, IsLooping, Volume, SoundWrapper.SoundType.Music, this.transform, lCurrentObject);
                        lResultSound.Play(IsFadeIn, FadeDuration);
                        if (myMusicAreContinuous)
                        {
                            lResultSound.Seek(mMusicSeekTime[lResultSound.myName]);
                        }
                        mCurrentMusicTable.Add(lResultID, lResultSound);
                    }
                }
                else
                {
                    Debug.LogWarning("[" + MusicName + "]This music doesn't exit in music table!");
                }
            }
        }
        
        return lResultID;
    }

    /// <summary>
    /// Unknown IDs are ignored. A positive duration fades out and broadcasts CallbackName to
    /// Receiver at the end; otherwise the source stops at once without that callback. Either way
    /// the entry leaves the table only in a later UpdateMusics.
    /// </summary>
    public void StopMusicWithCallback(int InstanceID, float FadeOutDuration, GameObject Receiver, string CallbackName)
    {
        if (mCurrentMusicTable.ContainsKey(InstanceID))
        {
            SoundWrapper lSound = mCurrentMusicTable[InstanceID];
            lSound.Stop(FadeOutDuration > 0.0f, FadeOutDuration, Receiver, CallbackName);
        }
    }


    /// <summary>
    /// Unlike music, repeated requests for one name are not merged: each call takes another pool
    /// object and returns its own ID.
    /// </summary>
    public int PlaySound2D(string SoundName, bool IsLooping = false, bool IsFadeIn = false, float FadeDuration = 0.0f, float Volume = 1.0f)
    {
        int lResultID = 0;
        if (mySoundOn)
        {

            SoundPoolObject lCurrentObject = GetAvailableSoundObject();
            if (lCurrentObject != null)
            {
                if (mSound2DTable.ContainsKey(SoundName))
                {
                    AudioClip lClip = null;

                    // On Windows and macOS players and editors with external sound on, the clip
                    // comes from the external loader, yet the name must still be in the 2D table
                    // to reach here.
                    if (Application.platform == RuntimePlatform.WindowsPlayer
                        || Application.platform == RuntimePlatform.WindowsEditor
                        || Application.platform == RuntimePlatform.OSXPlayer
                        || Application.platform == RuntimePlatform.OSXEditor)
                    {
                        if (ProjectConfig.IsExternalSound)
                            lClip = mExternalLoader.GetAudioClip(SoundName);
                        else
                            lClip = mSound2DTable[SoundName];
                    }
                    else
                        lClip = mSound2DTable[SoundName];

                    // A null clip starts nothing and returns 0 without a warning.
                    if (lClip != null)
                    {
                        if (ProjectConfig.IsSoundDebugActive)
                            Debug.Log("PlaySound2D " + SoundName);

                        SoundWrapper lResultSound = new SoundWrapper();
                        lResultID = lResultSound.Create(lClip, IsLooping, Volume, SoundWrapper.SoundType.Sound, this.transform, lCurrentObject);
                        lResultSound.Play(IsFadeIn, FadeDuration);
                        mCurrentSoundTable.Add(lResultID, lResultSound);
                        return lResultID;
                    }
                }
                else
                {
                    Debug.LogWarning("[" + SoundName + "]This sound doesn't exit in sound2d table!");
                }
            }
        }

        return lResultID;
    }

    /// <summary>
    /// Like PlaySound2D, but the clip always comes from the 3D table and OwnerTransform is passed
    /// to SoundWrapper.Create in place of the manager's transform.
    /// </summary>
    public int PlaySound3D(string SoundName, bool IsLooping, bool IsFadeIn, float FadeDuration, float Volume, Transform OwnerTransform)
    {
        int lResultID = 0;
        if (mySoundOn)
        {
            SoundPoolObject lCurrentObject = GetAvailableSoundObject();
            if (lCurrentObject != null)
            {
                if (mSound3DTable.ContainsKey(SoundName))
                {
                    AudioClip lClip = mSound3DTable[SoundName];
                    if (lClip != null)
                    {
                        SoundWrapper lResultSound = new SoundWrapper();
                        lResultID = lResultSound.Create(lClip, IsLooping, Volume, SoundWrapper.SoundType.Sound, OwnerTransform, lCurrentObject);
                        lResultSound.Play(IsFadeIn, FadeDuration);
                        mCurrentSoundTable.Add(lResultID, lResultSound);
                        return lResultID;
                    }
                }
                else
                {
                    Debug.LogWarning("[" + SoundName + "]This sound doesn't exit in sound3d table!");
                }
            }
        }

        return lResultID;
    }

    /// <summary>
    /// Same contract as StopMusicWithCallback, applied to the sound table.
    /// </summary>
    public void StopSoundWithCallback(int InstanceID, float FadeOutDuration, GameObject Receiver, string CallbackName = null)
    {
        if (mCurrentSoundTable.ContainsKey(InstanceID))
        {
            SoundWrapper lSound = mCurrentSoundTable[InstanceID];
            lSound.Stop(FadeOutDuration > 0.0f, FadeOutDuration, Receiver, CallbackName);
        }
    }
    #endregion
    
    #region music/sound state
    /// <summary>
    /// Also true for any ID in the fading table, which during a global fade holds sound playbacks
    /// too, so a sound's ID can return true here.
    /// </summary>
    public bool IsMusicPlaying(int InstanceID)
    {
        if (mCurrentMusicTable.ContainsKey(InstanceID))
            return true;

        if (mCurrentFadingAudioTable.ContainsKey(InstanceID))
            return true;

        return false;
    }

    /// <summary>
    /// Searches live music first, then every wrapper under the global fade, by clip name; the out
    /// ID is 0 when nothing matches.
    /// </summary>
    public bool IsMusicPlaying(string MusicName, out int AlreadyPlayingMusicID)
    {
        AlreadyPlayingMusicID = 0;

        foreach (SoundWrapper lSound in mCurrentMusicTable.Values)
        {
            if (lSound.myName == MusicName)
            {
                AlreadyPlayingMusicID = lSound.GetSourceInstanceID();
                return true;
            }
        }
        foreach (SoundWrapper lSound in mCurrentFadingAudioTable.Values)
        {
            if (lSound.myName == MusicName)
            {
                AlreadyPlayingMusicID = lSound.GetSourceInstanceID();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The sound table holds both 2D and 3D playbacks, so a 3D sound's ID also returns true.
    /// </summary>
    public bool IsSound2DPlaying(int InstanceID)
    {
        if (mCurrentSoundTable.ContainsKey(InstanceID))
            return true;

        return false;
    }
    #endregion

    #region stops

    /// <summary>
    /// Always takes the fade-out path, even for duration 0: the next UpdateSound divides a positive
    /// timer by zero, the ratio clamps to 1 and the sound ends. Wrappers already fading out keep
    /// their current fade.
    /// </summary>
    public void StopAllSounds(float duration)
    {
        foreach (SoundWrapper lSound in mCurrentSoundTable.Values)
        {
            lSound.Stop(true, duration, null, string.Empty);
        }
    }

    /// <summary>
    /// A positive duration fades all music out and leaves removal to UpdateMusics; otherwise all
    /// music is released now, saving seek times first.
    /// </summary>
    public void StopAllMusic(float duration)
    {
        if (duration > 0.0f)
        {
            foreach (SoundWrapper lSound in mCurrentMusicTable.Values)
            {
                lSound.Stop(true, duration, null, string.Empty);
            }
        }
        else
        {
            foreach (SoundWrapper lSound in mCurrentMusicTable.Values)
            {
                // update the seekTime
                if (myMusicAreContinuous)
                {
                    mMusicSeekTime[lSound.myName] = lSound.GetCurrentTime();
                }

                // Hands the pool object back at once instead of waiting for an IsOver status in
                // UpdateMusics.
                lSound.Destroy();
            }
            mCurrentMusicTable.Clear();

            // in case some are fading! KILL THEM!
            List<int> TempMusicToDeleteList = new List<int>();
            // Music wrappers here come from a snapshot of the music table and may have been
            // released just above; calling Destroy again does nothing once their pool reference is
            // null.
            foreach (KeyValuePair<int, SoundWrapper> pair in mCurrentFadingAudioTable)
            {
                if (pair.Value.GetSoundType() == SoundWrapper.SoundType.Music)
                {
                    TempMusicToDeleteList.Add(pair.Key);
                    pair.Value.Destroy();
                }
            }
            // IDs are removed after the loop because the dictionary cannot change while it is
            // enumerated.
            foreach (int ID in TempMusicToDeleteList)
            {
                mCurrentFadingStartingVolumeAudioTable.Remove(ID);
                mCurrentFadingEndingVolumeAudioTable.Remove(ID);
                mCurrentFadingAudioTable.Remove(ID);
            }


        }
    }
    #endregion

    #region fade
    /// <summary>
    /// TargetVolume is a ratio of each wrapper's result volume, not an absolute volume, and only
    /// playbacks alive now are faded. Example: a music at ratio 1 faded to 0.2 over 2 seconds sits
    /// at 0.6 after 1 second.
    /// </summary>
    public void StartTemporaryFadeAllAudio(float FadeDuration, float TargetVolume)
    {
        mCurrentTemporaryFadedAudioActive = true;
        mFadeDuration = FadeDuration;
        mTimer = 0;

        // A new call replaces any unfinished fade; each wrapper restarts from its current ratio,
        // so the volume does not jump.
        mCurrentFadingAudioTable.Clear();
        mCurrentFadingEndingVolumeAudioTable.Clear();
        mCurrentFadingStartingVolumeAudioTable.Clear();

        foreach (int lKey in mCurrentMusicTable.Keys)
        {
            mCurrentFadingAudioTable.Add(lKey, mCurrentMusicTable[lKey]);
            mCurrentFadingEndingVolumeAudioTable.Add(lKey, TargetVolume);
            mCurrentFadingStartingVolumeAudioTable.Add(lKey, mCurrentMusicTable[lKey].GetVolumeRatio());
        }

        foreach (int lKey in mCurrentSoundTable.Keys)
        {
            mCurrentFadingAudioTable.Add(lKey, mCurrentSoundTable[lKey]);
            mCurrentFadingEndingVolumeAudioTable.Add(lKey, TargetVolume);
            mCurrentFadingStartingVolumeAudioTable.Add(lKey, mCurrentSoundTable[lKey].GetVolumeRatio());
        }
    }


    /// <summary>
    /// Runs after UpdateMusics and UpdateSounds in Update, so this fade's volume is the last
    /// written each frame.
    /// </summary>
    void UpdateFadingSounds()
    {
        if (mCurrentTemporaryFadedAudioActive)
        {
            mTimer += Time.deltaTime;

            //End of fade operation
            if (mTimer > mFadeDuration)
            {
                // Snaps every wrapper to its exact target, since the last lerp step stops short of
                // it. Volumes then stay at that ratio until another fade changes them, and a zero
                // duration reaches here on the first update.
                foreach (KeyValuePair<int, SoundWrapper> pair in mCurrentFadingAudioTable)
                {
                    pair.Value.SetVolumeRatio(mCurrentFadingEndingVolumeAudioTable[pair.Key]);
                }

                mCurrentTemporaryFadedAudioActive = false;
                mCurrentFadingEndingVolumeAudioTable.Clear();
                mCurrentFadingStartingVolumeAudioTable.Clear();
                mCurrentFadingAudioTable.Clear();
            }
            //Fading is on going
            else
            {
                float lRatio = Mathf.Clamp01(mTimer / mFadeDuration);

                //Change volume ratio
                foreach (KeyValuePair<int, SoundWrapper> pair in mCurrentFadingAudioTable)
                {
                    // Example: start ratio 1, target 0.2 and progress 0.25 give 1 + (0.2 - 1) ×
                    // 0.25 = 0.8.
                    pair.Value.SetVolumeRatio(Mathf.Lerp(mCurrentFadingStartingVolumeAudioTable[pair.Key], mCurrentFadingEndingVolumeAudioTable[pair.Key], lRatio));
                }
            }
        }
    }
    #endregion
}
