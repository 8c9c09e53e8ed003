// Stand-in for PreviewLabs.PlayerPrefs, the drop-in PlayerPrefs replacement that writes on Flush: values
// are kept in memory and Flush writes them, as JSON, to PreviewLabsPlayerPrefs.json under
// Application.persistentDataPath (read back on first use).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace PreviewLabs
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> sValues;
        private static string sPath;

        private static Dictionary<string, object> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PreviewLabsPlayerPrefs.json");
                if (sValues == null || sPath != path)
                {
                    // Integers are read back as int and numbers with a fraction (always written with
                    // one) as float.
                    sPath = path;
                    sValues = new Dictionary<string, object>();
                    if (File.Exists(path))
                    {
                        foreach (KeyValuePair<string, object> pair in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)))
                        {
                            if (pair.Value is long) sValues[pair.Key] = (int)(long)pair.Value;
                            else if (pair.Value is double) sValues[pair.Key] = (float)(double)pair.Value;
                            else sValues[pair.Key] = pair.Value;
                        }
                    }
                }
                return sValues;
            }
        }

        public static void Flush()
        {
            Dictionary<string, object> values = Values;
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllText(sPath, JsonConvert.SerializeObject(values));
        }

        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }

        /// <summary>A missing key, or one holding another type, gives the default.</summary>
        private static T Get<T>(string key, T defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }
    }
}
