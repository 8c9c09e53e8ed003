/*
 * Loads every .ogg file in an ExternalSounds folder at runtime and hands the clips out by file
 * name. Awake keeps the object across scene loads and starts the first load, or destroys the
 * object when ProjectConfig turns external sound off. Pressing S reloads. RefreshExternalSound
 * builds the folder path, lists the files and starts the LoadExternalFile coroutine. That
 * coroutine fills the shared table one clip at a time, then clears the loading flag and hides the
 * loading text, and GetAudioClip reads the table.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class AudioExternalLoader : MonoBehaviour {
	

	/// <summary>
	/// Maps a sound's file name, without extension, to its AudioClip; emptied at the start of each
	/// refresh.
	/// </summary>
	private Hashtable mSoundsLoadedExternally = new Hashtable();
    /// <summary>
    /// True from the start of a refresh until the coroutine ends, so S presses during a load are
    /// ignored.
    /// </summary>
    private bool mIsSoundLoading = false;
	private GUIText mLoadingText= null;
	
    private void Awake()
    {
        gameObject.name = "AudioExternalLoader";
        if(ProjectConfig.IsExternalSound)
        {
            DontDestroyOnLoad(gameObject);
            // RefreshExternalSound and LoadExternalFile both toggle this text, so a GUIText child
            // is expected.
            mLoadingText = GetComponentInChildren<GUIText>();
            RefreshExternalSound();
        }
        else Destroy(gameObject);        
    }
	
	void Update () {
	    if(Input.GetKeyDown(KeyCode.S))
			RefreshExternalSound();
	}
	
	public IEnumerator LoadExternalFile(string[] names, string wwwPath)
	{
		foreach(string soundName in names)
		{
			WWW www = new WWW(wwwPath + soundName +".ogg");
			
			// Each clip passes through the object's AudioSource, so after the loop that source
			// holds the last clip loaded.
			audio.clip = www.GetAudioClip(false);
			
			// Waits in 0.1 s steps until the clip reports a positive length and is ready to play;
			// a zero length counts as still loading.
			while(!audio.clip.isReadyToPlay && audio.clip.length>0 || audio.clip.length<=0)           
			{
                
				yield return new WaitForSeconds(.1f);
			}
			mSoundsLoadedExternally.Add(soundName,audio.clip);
          
		}
		
		//we set the flag that the sound  are loaded
		this.mIsSoundLoading = false;
		this.StopCoroutine("RefreshExternalSound");
		//when the sound are all loaded we turnoff the message 
		this.mLoadingText.enabled = false;
		
	}
	
	public void RefreshExternalSound()
	{
        if(!this.mIsSoundLoading)
        {
            this.mIsSoundLoading = true;
            this.mLoadingText.enabled = true;
            mSoundsLoadedExternally.Clear();
            String wwwPath = String.Empty,applicationPath = String.Empty;
            //we update the wwwPath for the platform
            if((Application.platform == RuntimePlatform.OSXEditor) || (Application.platform == RuntimePlatform.OSXPlayer))
                wwwPath = @"file://" + Application.dataPath + "/../ExternalSounds/";
            else
                wwwPath = @"file://" + Environment.CurrentDirectory +"\\ExternalSounds\\";
            //and we update the whole application path to check the file
            if((Application.platform == RuntimePlatform.OSXEditor) || (Application.platform == RuntimePlatform.OSXPlayer))
                applicationPath = Application.dataPath + "/../ExternalSounds/";
            else
                applicationPath = Environment.CurrentDirectory + "\\ExternalSounds\\";
          
            if(Directory.Exists(applicationPath))
            {
                string[] names = Directory.GetFiles(applicationPath, "*.ogg");
                for(int index = 0; index < names.Length; index++)
                    names[index] = Path.GetFileNameWithoutExtension(names[index]);
            
                StartCoroutine(LoadExternalFile(names,wwwPath));

            }
            else this.mIsSoundLoading = this.mLoadingText.enabled = false;
        }
    
	}

	public AudioClip GetAudioClip(String SoundName)
	{
		if(this.mSoundsLoadedExternally.ContainsKey(SoundName))
			return this.mSoundsLoadedExternally[SoundName] as AudioClip;
		// Unknown names, or names asked for before their clip has loaded, give null.
		return null;
	}
}
