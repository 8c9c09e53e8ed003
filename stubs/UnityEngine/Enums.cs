// Stand-in for the Unity engine (not Unity's code): enums and attributes the scripts use.
using System;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum TextAlignment { Center = 1 }
    public enum TextAnchor { UpperCenter = 1, MiddleCenter = 4, MiddleRight = 5 }
    public enum CameraClearFlags { Skybox = 1, Depth = 3 }
    public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }
    public enum KeyCode { Escape = 27, S = 115, RightArrow = 275, LeftArrow = 276 }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    // Reference to engine data that compares by identity (AnimationState derives from it).
    public class TrackedReference
    {
        public static bool operator ==(TrackedReference x, TrackedReference y) { return ReferenceEquals(x, y); }
        public static bool operator !=(TrackedReference x, TrackedReference y) { return !ReferenceEquals(x, y); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
    }
}
