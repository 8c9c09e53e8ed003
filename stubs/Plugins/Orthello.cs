// Stand-in for the Orthello 2D framework (as modified by the studio): OT, OTObject, OTSprite,
// OTAnimatingSprite, OTAnimation, OTContainer and OTView, with only the members the scripts use.
// Nothing is drawn: sprites keep their state, sprite sheets and animations are blank placeholders made on
// first request, and an animation runs PlaceholderFrames frames at PlaceholderFps.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Finds sprite containers and animations by name, making a placeholder for a new name.</summary>
public class OT : MonoBehaviour
{
    private static readonly Dictionary<string, OTContainer> sContainers = new Dictionary<string, OTContainer>();
    private static readonly Dictionary<string, OTAnimation> sAnimations = new Dictionary<string, OTAnimation>();

    public static OTContainer ContainerByName(string name)
    {
        return Find(sContainers, name);
    }

    public static OTAnimation AnimationByName(string name)
    {
        return Find(sAnimations, name);
    }

    // Placeholders live on their own objects, kept across scene loads, and are made again if destroyed.
    private static T Find<T>(Dictionary<string, T> found, string name) where T : Component
    {
        T item;
        if (!found.TryGetValue(name, out item) || item == null)
        {
            GameObject holder = new GameObject(typeof(T).Name + " " + name);
            DontDestroyOnLoad(holder);
            item = holder.AddComponent<T>();
            found[name] = item;
        }
        return item;
    }
}

/// <summary>A sprite sheet. A frame asked for by a new name or past the end is added as a blank frame.</summary>
public class OTContainer : MonoBehaviour
{
    public struct Frame
    {
        public string name;
        public Vector2 size;
    }

    private readonly List<Frame> mFrames = new List<Frame>();

    public bool isReady
    {
        get { return true; }
    }

    public Frame GetFrame(int index)
    {
        while (mFrames.Count <= index) AddFrame("frame" + mFrames.Count);
        return mFrames[index];
    }

    public int GetFrameIndex(string frameName)
    {
        int index = mFrames.FindIndex(frame => frame.name == frameName);
        return index >= 0 ? index : AddFrame(frameName);
    }

    private int AddFrame(string frameName)
    {
        mFrames.Add(new Frame { name = frameName, size = Vector2.one });
        return mFrames.Count - 1;
    }
}

/// <summary>A set of named animations (framesets); every frameset is a placeholder of the same length.</summary>
public class OTAnimation : MonoBehaviour
{
}

public class OTView : MonoBehaviour
{
    /// <summary>While set, every sprite counts as in view.</summary>
    public static bool ForceVisible;
}

public class OTObject : MonoBehaviour
{
    /// <summary>Whether the object's position is outside the main camera's view (never while
    /// OTView.ForceVisible is set, or without a main camera).</summary>
    public bool outOfView
    {
        get
        {
            Camera view = Camera.main;
            if (OTView.ForceVisible || view == null) return false;
            Vector3 point = view.WorldToViewportPoint(transform.position);
            return point.x < 0f || point.x > 1f || point.y < 0f || point.y > 1f;
        }
    }
}

public class OTSprite : OTObject
{
    public OTContainer spriteContainer;
    public int frameIndex;
    public int depth;
    public float alpha = 1f;
    public bool mySpriteFlippedHorizontally;

    /// <summary>The sprite's size in world units: its transform's x and y scale.</summary>
    public Vector2 size
    {
        get { return transform.localScale; }
        set { transform.localScale = new Vector3(value.x, value.y, transform.localScale.z); }
    }

    /// <summary>Moves the sprite to position in x and y, keeping its z.</summary>
    public void SetLogicalPosition(bool atInit, Vector2 position)
    {
        transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    public Vector2 GetLogicalPosition()
    {
        return transform.position;
    }

    /// <summary>Culling bounds are not kept (outOfView reads the position), so there is nothing to set.</summary>
    public void SetMinMaxWithRendererBounds()
    {
    }

    /// <summary>Shows or hides the sprite's renderer on behalf of the element that owns it.</summary>
    public void ActivateExternallyRenderer(bool activate)
    {
        if (renderer != null) renderer.enabled = activate;
    }
}

/// <summary>
/// Plays framesets of its animation: PlayLoop repeats one, PlayOnce plays it to its last frame and then
/// calls onAnimationFinish. frameIndex follows the frame shown, counted from the frameset's start.
/// </summary>
public class OTAnimatingSprite : OTSprite
{
    public const int PlaceholderFrames = 10;
    public const float PlaceholderFps = 10f;

    public new OTAnimation animation;
    public Action<OTObject> onAnimationFinish;

    private string mFrameset;
    private bool mLoop;
    private float mTime;

    public void PlayLoop(string frameset)
    {
        Play(frameset, true);
    }

    public void PlayOnce(string frameset)
    {
        Play(frameset, false);
    }

    private void Play(string frameset, bool loop)
    {
        mFrameset = frameset;
        mLoop = loop;
        mTime = 0f;
        frameIndex = 0;
    }

    void Update()
    {
        if (mFrameset == null) return;
        mTime += Time.deltaTime;
        int frame = (int)(mTime * PlaceholderFps);
        if (mLoop || frame < PlaceholderFrames)
        {
            frameIndex = frame % PlaceholderFrames;
            return;
        }
        frameIndex = PlaceholderFrames - 1;
        mFrameset = null;
        if (onAnimationFinish != null) onAnimationFinish(this);
    }
}
