// Stand-in for the Unity engine (not Unity's code): the Android Java bridge. There is no Java here:
// java.util.Locale.getDefault().getLanguage() answers this machine's language (LANG, else the current
// culture); UnityPlayer.currentActivity's moveTaskToBack hands the app to the host, in the background
// (EngineHost.InBackground); every other call is logged and answers the type's default, or a placeholder
// object when an AndroidJavaObject is asked for, so that chained calls are logged too.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        T Answer<T>(string member, object[] args)
        {
            if (className == "java.util.Locale" && member == "getDefault" && typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.util.Locale");
            if (className == "java.util.Locale" && member == "getLanguage" && typeof(T) == typeof(string)) return (T)(object)Language();
            if (className == "com.unity3d.player.UnityPlayer" && member == "currentActivity" && typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("android.app.Activity");
            if (className == "android.app.Activity" && member == "moveTaskToBack") { EngineHost.InBackground = true; return (T)(object)true; }
            Debug.Log("AndroidJava: " + className + "." + member + "(" + string.Join(", ", args ?? new object[0]) + ") is not available here");
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + member) : default(T);
        }
        static string Language()
        {
            var lang = (Environment.GetEnvironmentVariable("LANG") ?? "").Split('_', '.', '-', '@')[0];
            if (lang.Length >= 2 && lang != "POSIX") return lang.ToLowerInvariant();
            var two = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return two == "iv" ? "en" : two;
        }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public void Call(string methodName, params object[] args) { Answer<object>(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public void CallStatic(string methodName, params object[] args) { Answer<object>(methodName, args); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName, null); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
