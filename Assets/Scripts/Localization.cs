/*
 * Reads the Android default locale's language code through java.util.Locale. It falls back to
 * TagManager.instance.defaultLanguage when that code is empty or is not "fr" or "en" in any letter
 * case. A match is returned in its original casing.
 */
using UnityEngine;

public class Localization {
	public static string PreferredLanguage () {
		using (AndroidJavaClass cls_Locale = new AndroidJavaClass ("java.util.Locale")) {
			using (AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject> ("getDefault")) {
				return obj_Locale.Call<string> ("getLanguage");
			}
		}
	}

	public static string GetCurrentLanguage() {
		string lang = PreferredLanguage();

		if(lang == string.Empty || (lang.ToLower() != "fr" && lang.ToLower() != "en")) {
			lang = TagManager.instance.defaultLanguage;
		}

		return lang;
	}
}
