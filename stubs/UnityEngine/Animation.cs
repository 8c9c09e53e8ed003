// Stand-in for the Unity engine (not Unity's code): legacy Animation. No clip data exists: a state is
// made on demand for any clip name, 1 s long, and holds weight, speed, layer,
// time and wrap mode. Every frame (after the coroutines, before LateUpdate) enabled states advance by
// Time.deltaTime * speed; fades move weights linearly; a Once/Default clip stops and rewinds at its
// end, ClampForever holds the last frame and keeps playing. Nothing moves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only Default, Once and ClampForever exist here, while Unity's WrapMode also has Loop and
    /// PingPong.
    /// </summary>
    public enum WrapMode { Default = 0, Once = 1, ClampForever = 8 }
    public enum AnimationBlendMode { Blend, Additive }
    public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public sealed class AnimationClip : Object { }

    public sealed class AnimationState : TrackedReference
    {
        internal float targetWeight, fadeSpeed;
        internal bool fading, stopWhenFaded;
        public string name { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public int layer { get; set; }
        /// <summary>
        /// Every state lasts 1 s here, whereas Unity takes the length from the state's clip.
        /// </summary>
        public float length { get; internal set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public AnimationClip clip { get; internal set; }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
        /// <summary>
        /// Does nothing here; in Unity it limits the state to animating the given transform and its
        /// children.
        /// </summary>
        public void AddMixingTransform(Transform mix) { }
        internal void Stop() { enabled = false; time = 0f; fading = false; }
    }

    public class Animation : Behaviour
    {
        [NonSerialized] List<AnimationState> states = new List<AnimationState>();
        [NonSerialized] List<KeyValuePair<AnimationState, float>> queued = new List<KeyValuePair<AnimationState, float>>();
        public WrapMode wrapMode;
        public AnimationCullingType cullingType;

        internal override void Cloned(Component original)
        {
            states = ((Animation)original).states.Select(s => new AnimationState { name = s.name, length = s.length, clip = s.clip, wrapMode = s.wrapMode }).ToList();
            queued = new List<KeyValuePair<AnimationState, float>>();
        }

        AnimationState State(string name)
        {
            var s = states.FirstOrDefault(x => x.name == name);
            if (s == null) states.Add(s = new AnimationState { name = name });
            return s;
        }
        /// <summary>
        /// An unknown name makes a new state here, whereas Unity returns null.
        /// </summary>
        public AnimationState this[string name] { get { return State(name); } }
        public bool IsPlaying(string name) { return states.Any(s => s.name == name && s.enabled) || queued.Any(q => q.Key.name == name); }

        IEnumerable<AnimationState> Others(AnimationState s, PlayMode mode) { return states.Where(o => o != s && (mode == PlayMode.StopAll || o.layer == s.layer)); }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            var s = State(animation);
            foreach (var o in Others(s, mode)) o.Stop();
            s.enabled = true; s.weight = 1f; s.fading = false;
            // Always true here, even with no clip, whereas Unity returns false when the animation
            // cannot be played.
            return true;
        }
        public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            var s = State(animation);
            foreach (var o in Others(s, mode)) if (o.enabled) Fade(o, 0f, fadeLength, true);
            s.enabled = true;
            Fade(s, 1f, fadeLength, false);
        }
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            var s = State(animation);
            s.enabled = true;
            Fade(s, targetWeight, fadeLength, false);
        }
        static void Fade(AnimationState s, float target, float length, bool stop)
        {
            s.targetWeight = target; s.stopWhenFaded = stop;
            if (length <= 0f) { s.weight = target; s.fading = false; if (stop && target <= 0f) s.Stop(); return; }
            s.fading = true; s.fadeSpeed = Mathf.Max(Mathf.Abs(target - s.weight), 1e-6f) / length;
        }
        // CompleteOthers: starts when every state of its layer has stopped.
        public AnimationState CrossFadeQueued(string animation, float fadeLength) { return CrossFadeQueued(animation, fadeLength, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode)
        {
            var s = State(animation);
            if (queue == QueueMode.PlayNow) CrossFade(animation, fadeLength, mode);
            else queued.Add(new KeyValuePair<AnimationState, float>(s, fadeLength));
            return s;
        }
        public void Stop() { foreach (var s in states) s.Stop(); queued.Clear(); }
        public void Stop(string name) { foreach (var s in states.Where(x => x.name == name)) s.Stop(); queued.RemoveAll(q => q.Key.name == name); }
        public void Rewind(string name) { foreach (var s in states.Where(x => x.name == name)) s.time = 0f; }

        void Step(float dt)
        {
            foreach (var s in states.Where(x => x.enabled).ToList())
            {
                if (s.fading)
                {
                    s.weight = Mathf.MoveTowards(s.weight, s.targetWeight, s.fadeSpeed * dt);
                    if (s.weight == s.targetWeight) { s.fading = false; if (s.stopWhenFaded && s.weight <= 0f) { s.Stop(); continue; } }
                }
                s.time += dt * s.speed;
                var wrap = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode != WrapMode.Default ? wrapMode : WrapMode.Once;
                bool ended = s.speed >= 0f ? s.time >= s.length : s.time <= 0f;
                if (wrap == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0f, s.length);
                else if (wrap == WrapMode.Once && ended) s.Stop();
            }
            foreach (var q in queued.ToList())
                if (!states.Any(o => o.enabled && o.layer == q.Key.layer))
                {
                    queued.Remove(q);
                    q.Key.time = 0f;
                    CrossFade(q.Key.name, q.Value);
                }
        }

        internal static void StepAll()
        {
            foreach (var a in Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Animation>()).ToList())
                if (a.enabled) a.Step(Time.deltaTime);
        }
    }
}
