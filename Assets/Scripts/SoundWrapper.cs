/*
 * Drives one playback on a borrowed SoundPoolObject as a small state machine. Create claims the
 * pool object and sets clip, looping and base volume. Play and Stop move the status between
 * playing, fading in, fading out and over. UpdateSound, called once per frame by the owner,
 * advances fades and reports that status. When it returns IsOver, the owner calls Destroy to hand
 * the pool object back.
 */
using UnityEngine;

public class SoundWrapper : Object {
    #region SoundWrapper variables
    public enum SoundType
    {
        None = 0,
        Music, 
        Sound
    }   

    SoundType mSoundType =  SoundType.None;


    public enum SoundInstanceStatus
    {
        IsReady = 0,
        IsPlaying,
        IsFadeIn,
        IsFadeOut,
        IsOver
    }   

    SoundInstanceStatus myStatus =  SoundInstanceStatus.IsReady;

    public string myName = "";

    /// <summary>
    /// mOriginalVolume is the volume given to Create; mResultVolume is that times the manager's
    /// generic music or sound multiplier, and it is the full-volume reference for every fade and
    /// ratio.
    /// </summary>
    float mOriginalVolume = 1.0f;
    float mResultVolume = 1.0f;

    float mFadeDuration = 0.0f;
    float mTimer = 0.0f;

    /// <summary>
    /// Target of a pending fade-out stop, broadcast by name when the fade or the playback ends;
    /// Play clears it.
    /// </summary>
    SoundPoolObject mSoundPoolObject = null;
    GameObject mCallbackReceiver = null;
    string mCallbackFunctionName = "";
    #endregion

    public SoundType GetSoundType()
    {
        return mSoundType;
    }

    /// <summary>
    /// Needs SoundManager.Instance to exist. Example: Volume 0.8 for music with
    /// myGenericMusicVolume 0.5 gives a source volume of 0.4. The returned pool object instance ID
    /// is the key the manager files this wrapper under.
    /// </summary>
    public int Create(AudioClip Clip, bool IsLooping, float Volume, SoundType Type, Transform Parent, SoundPoolObject PoolAudioSource)
    {
        mSoundPoolObject = PoolAudioSource;
        mSoundPoolObject.Init(Clip);
        mSoundPoolObject.name = Clip.name;
            
        mSoundPoolObject.myAudioSource.playOnAwake = false;
        myName = Clip.name;
        PoolAudioSource.myAudioSource.loop = IsLooping;
        mSoundType = Type;

        mOriginalVolume = Volume;

        if (mSoundType == SoundType.Music)
            mResultVolume = mOriginalVolume * SoundManager.Instance.myGenericMusicVolume;
        else
            mResultVolume = mOriginalVolume * SoundManager.Instance.myGenericSoundVolume;

        mSoundPoolObject.myAudioSource.volume = mResultVolume;
        return mSoundPoolObject.GetInstanceID();
    }

    /// <summary>
    /// Returns 0 once Destroy has released the pool object.
    /// </summary>
    public int GetSourceInstanceID()
    {
        if (mSoundPoolObject != null)
            return mSoundPoolObject.GetInstanceID();

        return 0;
    }

    /// <summary>
    /// Hands the pool object back for reuse; afterwards the volume methods do nothing or return 0.
    /// </summary>
    public void Destroy()
    {
        if (mSoundPoolObject != null)
            mSoundPoolObject.Reset();

        mSoundPoolObject = null;
    }

    public float GetVolume()
    {
        if (mSoundPoolObject != null)
            return mSoundPoolObject.myAudioSource.volume;

        return 0.0f;
    }

    /// <summary>
    /// Example: a source at 0.2 with a result volume of 0.4 gives 0.5.
    /// </summary>
    public float GetVolumeRatio()
    {
        if (mSoundPoolObject != null)
            return mSoundPoolObject.myAudioSource.volume / mResultVolume;

        return 0.0f;
    }

    public void SetVolumeRatio(float Ratio)
    {
        if (mSoundPoolObject != null)
            mSoundPoolObject.myAudioSource.volume = mResultVolume * Ratio;
    }

    /// <summary>
    /// Ignored while already fading in.
    /// </summary>
    public void Play(bool FadeIn, float FadeDuration)
    {
        if (myStatus != SoundInstanceStatus.IsFadeIn)
        {
            //Start fade in
            if (FadeIn)
            {
                //Check start volume for fading : if we were already fading out, start fade in with current volume
                if (myStatus == SoundInstanceStatus.IsFadeOut)
                {
                    // Maps the current level back to fade time: volume 0.2 of a result volume 0.4
                    // with FadeDuration 2 gives mTimer 1, halfway into the fade in.
                    mTimer = (mSoundPoolObject.myAudioSource.volume / mResultVolume) * FadeDuration;
                }
                else
                {
                    mSoundPoolObject.myAudioSource.volume = 0f;
                    mTimer = 0;
                }
                mFadeDuration = FadeDuration;

                myStatus = SoundInstanceStatus.IsFadeIn;

            }
            else
            {
                // Leaving a fade-out without fading in restores full volume at once.
                if (myStatus == SoundInstanceStatus.IsFadeOut)
                    mSoundPoolObject.myAudioSource.volume = mResultVolume;
                myStatus = SoundInstanceStatus.IsPlaying;
            }

            // A stop that was fading out is called off, and its callback with it.
            mCallbackReceiver = null;
            mSoundPoolObject.myAudioSource.Play();
        }
    }

    public void Seek(float time)
    {
        mSoundPoolObject.myAudioSource.time = time;
    }

    public float GetCurrentTime()
    {
        return mSoundPoolObject.myAudioSource.time;
    }
    /// <summary>
    /// Stop  play of sound or music
    /// </summary>
    /// <param name="FadeOut">should fade out: play a fade out before stopping it</param>
    /// <param name="FadeDuration">if fade out, what will be duration of fade out</param>
    /// <param name="CallbackReceiver">object that will receive callback when it is done stopping</param>
    public void Stop(bool FadeOut, float FadeDuration, GameObject CallbackReceiver, string CallbackFunctionName)
    {
        // Ignored while already fading out, so a second stop can neither restart the fade nor
        // replace its callback.
        if (myStatus != SoundInstanceStatus.IsFadeOut)
        {
            //Start fade out
            if (FadeOut)
            {
                //Check start volume for fading : if we were already fading in, start fade out with current volume
                if (myStatus == SoundInstanceStatus.IsFadeIn)
                {
                    // Mirrors the fade-in progress: halfway through a 2-second fade in (mTimer 1),
                    // a 4-second fade out starts at mTimer 2, also halfway.
                    mTimer = (1.0f - Mathf.Clamp01(mTimer/mFadeDuration)) * FadeDuration;
                }
                else
                {
                    mTimer = 0;
                }
                mCallbackReceiver = CallbackReceiver;
                mCallbackFunctionName = CallbackFunctionName;
                mFadeDuration = FadeDuration;
                myStatus = SoundInstanceStatus.IsFadeOut;
            }
            else
            {
                // An immediate stop stores no callback receiver, so none is broadcast for it.
                mSoundPoolObject.myAudioSource.Stop();
                myStatus = SoundInstanceStatus.IsOver;
            }
        }
    }

    public SoundInstanceStatus UpdateSound()
    {
        // A source that stopped by itself, such as a non-looping clip reaching its end, or through
        // an immediate Stop ends the playback here, broadcasting any pending callback first.
        if (mSoundPoolObject.myAudioSource == null || !mSoundPoolObject.myAudioSource.isPlaying)
        {

            if (mCallbackReceiver != null)
            {
                mCallbackReceiver.BroadcastMessage(mCallbackFunctionName);
            }
            myStatus = SoundInstanceStatus.IsOver;
        }
        else if (myStatus != SoundInstanceStatus.IsPlaying)
        {
            switch (myStatus)
            {
                case SoundInstanceStatus.IsFadeIn:  
                    // Timers advance by Time.fixedDeltaTime on each call, whatever the frame's
                    // real length.
                    mTimer += Time.fixedDeltaTime;
                    float lCurrentRatio = Mathf.Clamp01(mTimer/mFadeDuration);
                    // Volume follows Mathfx.Hermite from 0 to 1 times the result volume; the
                    // status becomes IsPlaying once the ratio reaches 1.
                    mSoundPoolObject.myAudioSource.volume = mResultVolume * Mathfx.Hermite(0, 1, lCurrentRatio);
                    if (lCurrentRatio >= 1f)
                    {
                        myStatus = SoundInstanceStatus.IsPlaying;
                    }
                    
                    break;
                case SoundInstanceStatus.IsPlaying:
                    break;
                case SoundInstanceStatus.IsFadeOut:
                    mTimer += Time.fixedDeltaTime;
                    float lCurrentRatio2 = Mathf.Clamp01(mTimer/mFadeDuration);
                    // Mirror of the fade in; at ratio 1 the callback is broadcast before the
                    // source is stopped and the status becomes IsOver.
                    mSoundPoolObject.myAudioSource.volume = mResultVolume * (1.0f - Mathfx.Hermite(0, 1, lCurrentRatio2));
                    if (lCurrentRatio2 >= 1f)
                    {
                        if (mCallbackReceiver != null)
                        {
                            mCallbackReceiver.BroadcastMessage(mCallbackFunctionName);
                        }
                        myStatus = SoundInstanceStatus.IsOver;
                        mSoundPoolObject.myAudioSource.Stop();
                    }                     
                    break;
            }
        }

        return myStatus;
    }
}
