// Stand-in for the Unity engine (not Unity's code): audio. Nothing is heard; a source plays from Play
// until Stop or, unless it loops, until its clip's length has passed (in frame time, unaffected by
// Time.timeScale). Clips without data are 1 s long.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal float clipLength = 1f;
        public float length { get { return clipLength; } }
        public bool isReadyToPlay { get { return true; } }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute, playOnAwake = true, ignoreListenerVolume;
        public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f, panLevel = 1f;
        public int priority = 128;
        bool playing, paused;
        float startedAt, offset;
        float Elapsed { get { return offset + (Time.unscaledTime - startedAt) * pitch; } }
        public bool isPlaying { get { return playing && clip != null && (loop || Elapsed < clip.length); } }
        public float time
        {
            get { return !isPlaying ? offset : loop && clip.length > 0f ? Elapsed % clip.length : Elapsed; }
            set { offset = value; startedAt = Time.unscaledTime; }
        }
        // Play resumes a paused source, else starts from the beginning.
        public void Play() { if (clip == null) return; if (!paused) offset = 0f; paused = false; playing = true; startedAt = Time.unscaledTime; }
        public void Play(ulong delay) { Play(); }
        public void Stop() { playing = paused = false; offset = 0f; }
        public void Pause() { if (isPlaying) { offset = time; paused = true; } playing = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }
}
