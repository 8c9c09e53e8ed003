// Stand-in for the UnityTween tweening library: the UnityTween runner, the Tween*Object values, Ease and
// the Equations easing curves (t time, b begin, c change, d duration). Only the members the scripts use.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum Ease
{
    Linear,
    EaseInSine,
    EaseOutSine,
    EaseInOutSine,
    EaseInCirc,
    EaseOutCirc
}

public static class Equations
{
    public static float ChangeFloat(float t, float b, float c, float d, Ease ease)
    {
        switch (ease)
        {
            case Ease.EaseInSine: return EaseInSine(t, b, c, d);
            case Ease.EaseOutSine: return c * (float)Math.Sin(t / d * (Math.PI / 2)) + b;
            case Ease.EaseInOutSine: return EaseInOutSine(t, b, c, d);
            case Ease.EaseInCirc: t /= d; return -c * ((float)Math.Sqrt(1 - t * t) - 1) + b;
            case Ease.EaseOutCirc: t = t / d - 1; return c * (float)Math.Sqrt(1 - t * t) + b;
            default: return c * t / d + b;
        }
    }

    public static Vector3 ChangeVector(float t, Vector3 b, Vector3 c, float d, Ease ease)
    {
        return new Vector3(ChangeFloat(t, b.x, c.x, d, ease), ChangeFloat(t, b.y, c.y, d, ease), ChangeFloat(t, b.z, c.z, d, ease));
    }

    public static float EaseInSine(float t, float b, float c, float d)
    {
        return -c * (float)Math.Cos(t / d * (Math.PI / 2)) + c + b;
    }

    public static float EaseInOutSine(float t, float b, float c, float d)
    {
        return -c / 2 * ((float)Math.Cos(Math.PI * t / d) - 1) + b;
    }
}

/// <summary>What every tween holds: when it starts (delay after Start), how long it runs, its curve and
/// the delegate called once it ends.</summary>
public class TweenObject
{
    public float delay;
    public float totalTime;
    public Ease ease;
    public Action tweenCompleteDelegate;

    public void SetTweenCompleteDelegate(Action completeDelegate)
    {
        tweenCompleteDelegate = completeDelegate;
    }
}

/// <summary>Fades the alpha of the object's GUITexture, or else of its renderer's material, to tweenValue.</summary>
public class TweenAlphaObject : TweenObject
{
    public float startValue;
    public float tweenValue;
}

public class TweenPositionObject : TweenObject
{
    public Vector3 startValue;
    public Vector3 tweenValue;
}

/// <summary>Scales the object's transform (localScale) to tweenValue.</summary>
public class TweenScaleObject : TweenObject
{
    public Vector3 tweenValue;
}

/// <summary>
/// Runs its alphas and scales on its own GameObject. Start() starts them all together: each waits its
/// delay, then eases from the value the object has at that moment to its tweenValue over totalTime, and
/// calls its complete delegate when it ends. With loopArray the whole set starts again once all ended.
/// Time is Time.deltaTime, and nothing runs while the component is disabled.
/// </summary>
public class UnityTween : MonoBehaviour
{
    public TweenAlphaObject[] alphas;
    public TweenScaleObject[] scales;
    public bool loopArray;

    private class Run
    {
        public TweenObject tween;
        public Action begin;
        public Action<float, float> apply;
        public bool begun, ended;
    }

    private List<Run> mRuns;
    private float mTime;

    public void Start()
    {
        List<Run> runs = new List<Run>();
        if (scales != null)
        {
            foreach (TweenScaleObject scale in scales)
            {
                if (scale == null) continue;
                TweenScaleObject s = scale;
                Vector3 from = Vector3.zero;
                runs.Add(new Run { tween = s, begin = () => from = transform.localScale,
                    apply = (t, d) => transform.localScale = Equations.ChangeVector(t, from, s.tweenValue - from, d, s.ease) });
            }
        }
        if (alphas != null)
        {
            foreach (TweenAlphaObject alpha in alphas)
            {
                if (alpha == null) continue;
                TweenAlphaObject a = alpha;
                float from = 0f;
                runs.Add(new Run { tween = a, begin = () => from = GetAlpha(),
                    apply = (t, d) => SetAlpha(Equations.ChangeFloat(t, from, a.tweenValue - from, d, a.ease)) });
            }
        }
        mRuns = runs;
        mTime = 0f;
    }

    void Update()
    {
        List<Run> runs = mRuns;
        if (runs == null) return;
        mTime += Time.deltaTime;
        bool running = false;
        foreach (Run run in runs)
        {
            if (run.ended) continue;
            float t = mTime - run.tween.delay;
            if (t < 0f) { running = true; continue; }
            if (!run.begun) { run.begun = true; run.begin(); }
            float d = run.tween.totalTime;
            run.ended = t >= d;
            // Ended (or zero-length) tweens are evaluated at their end, where every curve gives b + c.
            if (d <= 0f) run.apply(1f, 1f);
            else run.apply(Math.Min(t, d), d);
            if (!run.ended) { running = true; continue; }
            if (run.tween.tweenCompleteDelegate != null) run.tween.tweenCompleteDelegate();
            // A complete delegate may have started this runner again.
            if (mRuns != runs) return;
        }
        if (!running)
        {
            if (loopArray) Start();
            else mRuns = null;
        }
    }

    private float GetAlpha()
    {
        GUITexture guiTexture = GetComponent<GUITexture>();
        if (guiTexture != null) return guiTexture.color.a;
        Renderer objectRenderer = GetComponent<Renderer>();
        return objectRenderer != null ? objectRenderer.material.color.a : 1f;
    }

    private void SetAlpha(float value)
    {
        GUITexture guiTexture = GetComponent<GUITexture>();
        if (guiTexture != null)
        {
            Color color = guiTexture.color;
            color.a = value;
            guiTexture.color = color;
            return;
        }
        Renderer objectRenderer = GetComponent<Renderer>();
        if (objectRenderer != null)
        {
            Color color = objectRenderer.material.color;
            color.a = value;
            objectRenderer.material.color = color;
        }
    }
}
