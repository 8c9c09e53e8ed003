using UnityEngine;

/// <summary>
/// A pooled AudioSource holder. Its availability flag is the only marker of whether a sound
/// currently owns it.
/// </summary>
public class SoundPoolObject : MonoBehaviour
{
    #region SoundPoolObject variables
    /// <summary>
    /// Holds AudioSource that will be pooled.
    /// Set this variable in Inspector or in code.
    /// </summary>
    public AudioSource myAudioSource;

    bool mIsAvailable = true;
    public bool IsAvailable
    {
        get { return mIsAvailable; }
    }

    string mOriginalName = "";
    #endregion

    public void Start()
    {
        // The name is remembered because SoundWrapper.Create renames the object after its clip.
        // Reset restores this saved name.
        mOriginalName = gameObject.name;
    }

    public void Init(AudioClip Clip)
    {
        myAudioSource.clip = Clip;
        mIsAvailable = false;
    }

    public void Reset()
    {
        mIsAvailable = true;
        gameObject.name = mOriginalName;
    }
}
