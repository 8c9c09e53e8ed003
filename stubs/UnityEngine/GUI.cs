// Stand-in for the Unity engine (not Unity's code): immediate-mode GUI. Nothing is drawn: a button
// returns true in the frame after the host's EngineHost.ClickLabel with its text, and a text field
// returns the host's EngineHost.TypeText text of that frame (else the text it was given).
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyle() { }
    }
    public sealed class GUILayoutOption { }

    public class GUI
    {
        static HashSet<string> nextClicks = new HashSet<string>(), clicks = new HashSet<string>();
        internal static void Click(string text) { nextClicks.Add(text); }
        internal static void BeginFrame() { clicks = nextClicks; nextClicks = new HashSet<string>(); }
        internal static void Reset() { clicks.Clear(); nextClicks.Clear(); }
        internal static bool Clicked(string text) { return text != null && clicks.Contains(text); }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static string TextField(Rect position, string text, GUIStyle style) { return Input.typed ?? text; }
    }

    public class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(text); }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void Space(float pixels) { }
        public static GUILayoutOption MaxHeight(float h) { return new GUILayoutOption(); }
    }
}
