// Stand-in for the Unity engine (not Unity's code): EngineHost, the one place for what a host needs and
// Unity has no member for. A host (the example, a test) uses it to play the part of the Unity player:
//   SetFolders(dataPath, persistentDataPath)  Application.dataPath (Resources/ is read under it) and
//                                             Application.persistentDataPath (PlayerPrefs.txt lives there)
//   SetScreen(width, height)                  Screen.width/height in pixels
//   RegisterScene(name, build)                what Application.LoadLevel*(name) runs: build makes the scene's
//                                             objects; their Awake/OnEnable run when it returns
//   Frame() / Frames(n)                       one frame of 1/60 s (the order is documented in Engine.cs)
//   Touch(phase, position)                    one finger, screen pixels, for the next frame only; called again
//                                             for the same frame, the next finger (a pinch: two calls a frame)
//   PressKey(key)                             key down (GetKey, GetKeyDown) for the next frame, up after it
//   TypeText(text)                            Input.inputString and what GUI(Layout).TextField returns, next frame
//   ClickLabel(text)                          GUI/GUILayout.Button with that text returns true in the next frame
//   InBackground                              set when the game sends the app to the background (Android's
//                                             moveTaskToBack): the host stops its frames and calls Pause(true)
//   Pause(paused)                             sends OnApplicationPause(paused) and OnApplicationFocus(!paused)
//   Quit()                                    sends OnApplicationQuit to every active script
//   Reset()                                   destroys every object; forgets scenes, coroutines, time, input, the
//                                             background, the PlayerPrefs cache and loaded resources (folders and
//                                             screen stay)
//   Log                                       where Debug writes (standard output by default)
using System;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static TextWriter Log = Console.Out;
        public static bool InBackground { get; internal set; }

        public static void SetFolders(string dataPath, string persistentDataPath)
        {
            Application.dataPath = dataPath;
            Application.persistentDataPath = persistentDataPath;
            PlayerPrefs.Reset();
            Resources.Reset();
        }
        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void RegisterScene(string name, Action build) { Engine.Scenes[name] = build; }
        public static void Frame() { Engine.Frame(); }
        public static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }
        public static void Touch(TouchPhase phase, Vector2 position) { Input.AddTouch(phase, position); }
        public static void PressKey(KeyCode key) { Input.PressKey(key); }
        public static void TypeText(string text) { Input.TypeText(text); }
        public static void ClickLabel(string text) { GUI.Click(text); }
        public static void Pause(bool paused) { Engine.SendAll("OnApplicationPause", paused); Engine.SendAll("OnApplicationFocus", !paused); }
        public static void Quit() { Engine.SendAll("OnApplicationQuit"); }
        public static void Reset() { InBackground = false; Engine.Reset(); }
    }
}
