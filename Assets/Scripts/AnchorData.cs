using System;
using UnityEngine;

/// <summary>
/// A point the tongue or the player aims at: the target object, the point hit on it and the
/// surface normal there, or, when invalid, a free point in space. The point is kept relative to
/// the target, so moving and rotating elements carry it; on a hook or bug it is the target's
/// centre. A target that is not a platform (hook, bug) counts as a sticky surface.
/// </summary>
[Serializable]
public class AnchorData
{
    public Transform TransformTarget;
    public Vector3 TargetNormal;
    public string ObjectTag = string.Empty;
    public bool IsValidTarget;
    public bool IsInitialized;

    private Vector3 mPoint;
    private Vector3 mLocalOffset;

    public void ResetData()
    {
        TransformTarget = null;
        TargetNormal = Vector3.zero;
        ObjectTag = string.Empty;
        IsValidTarget = false;
        IsInitialized = false;
        mPoint = Vector3.zero;
        mLocalOffset = Vector3.zero;
    }

    public void SetValidInfos(Transform Target, Vector3 Normal, Vector3 Point)
    {
        TransformTarget = Target;
        TargetNormal = Normal;
        ObjectTag = Target.tag;
        mPoint = Point;
        mLocalOffset = Quaternion.Inverse(Target.rotation) * (Point - Target.position);
        IsValidTarget = true;
        IsInitialized = true;
    }

    public void SetInvalidInfos(Vector3 Point)
    {
        ResetData();
        mPoint = Point;
        IsInitialized = true;
    }

    public AnchorData Clone()
    {
        return (AnchorData)MemberwiseClone();
    }

    /// <summary>
    /// WithFrameOffset adds the offset of a hook's current sprite frame (the live tongue tip).
    /// </summary>
    public Vector3 GetAnchorPosition(bool WithFrameOffset = false)
    {
        if (!IsValidTarget || TransformTarget == null)
        {
            return mPoint;
        }
        HookPointElement hook = GetHook();
        if (hook != null)
        {
            return WithFrameOffset ? TransformTarget.position + hook.GetFrameAnimationOffset() : TransformTarget.position;
        }
        return TransformTarget.position + TransformTarget.rotation * mLocalOffset;
    }

    public PlatformBaseElement GetPlatformElement()
    {
        return IsValidTarget && TransformTarget != null ? TransformTarget.GetComponent<PlatformBaseElement>() : null;
    }

    public HookPointElement GetHook()
    {
        return IsValidTarget && TransformTarget != null ? TransformTarget.GetComponent<HookPointElement>() : null;
    }

    public BugElement GetBugElement()
    {
        return IsValidTarget && TransformTarget != null ? TransformTarget.GetComponent<BugElement>() : null;
    }

    public PlatformSurfaceType GetSurfaceType()
    {
        PlatformBaseElement platform = GetPlatformElement();
        return platform != null ? platform.mySurfaceType : PlatformSurfaceType.StickySurface;
    }

    public PlatformDecoration GetDecoration()
    {
        PlatformBaseElement platform = GetPlatformElement();
        return platform != null ? platform.myDecoration : PlatformDecoration.None;
    }

    public bool IsSlingShotable()
    {
        HookPointElement hook = GetHook();
        return hook != null && hook.IsSlingShotable();
    }

    /// <summary>
    /// The target is still there, active, and a hook's colour lets it be used.
    /// </summary>
    public bool IsAnchorActive()
    {
        if (!IsValidTarget || TransformTarget == null || !TransformTarget.gameObject.active)
        {
            return false;
        }
        HookPointElement hook = GetHook();
        return hook == null || hook.IsColorActive;
    }

    public bool WillTriggerColorChanging(CameleonColor PlayerColor)
    {
        PlatformBaseElement platform = GetPlatformElement();
        return platform != null && platform.GetColor() < CameleonColor.Grey && platform.GetColor() != PlayerColor;
    }

    public void TriggerColorChanging()
    {
        PlatformBaseElement platform = GetPlatformElement();
        if (platform != null)
        {
            platform.TriggerColorChange();
        }
    }
}
