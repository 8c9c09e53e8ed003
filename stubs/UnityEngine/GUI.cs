// Stand-in for the Unity engine (not Unity's code): immediate-mode GUI. Nothing is drawn: a button
// returns true in the frame after the host's EngineHost.ClickLabel with its text, and a text field
// returns the host's EngineHost.TypeText text of that frame (else the text it was given).
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState { public Color textColor; public Texture2D background; }
    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { if (other != null) { fontSize = other.fontSize; alignment = other.alignment; font = other.font; wordWrap = other.wordWrap; } }
        public int fontSize;
        public TextAnchor alignment;
        public Font font;
        public bool wordWrap;
        public GUIStyleState normal = new GUIStyleState();
    }
    public class GUIContent
    {
        public string text; public Texture image;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
    }
    public sealed class GUILayoutOption { }

    public class GUI
    {
        static HashSet<string> nextClicks = new HashSet<string>(), clicks = new HashSet<string>();
        public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
        public static bool enabled = true;
        public static int depth;
        internal static void Click(string text) { nextClicks.Add(text); }
        internal static void BeginFrame() { clicks = nextClicks; nextClicks = new HashSet<string>(); }
        internal static void Reset() { clicks.Clear(); nextClicks.Clear(); }
        internal static bool Clicked(string text) { return text != null && clicks.Contains(text); }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static bool Button(Rect position, string text) { return Clicked(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Clicked(text); }
        public static string TextField(Rect position, string text) { return Input.typed ?? text; }
        public static string TextField(Rect position, string text, GUIStyle style) { return Input.typed ?? text; }
        public static string TextField(Rect position, string text, int maxLength) { return Input.typed ?? text; }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void Box(Rect position, string text) { }
    }

    public class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked(text); }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static string TextField(string text, params GUILayoutOption[] options) { return Input.typed ?? text; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Clicked(text) ? !value : value; }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static GUILayoutOption MaxHeight(float h) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxWidth(float w) { return new GUILayoutOption(); }
        public static GUILayoutOption Width(float w) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
    }
}
