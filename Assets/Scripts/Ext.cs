/*
 * Lowercases only ASCII A–Z by adding 32 to each char code. Other characters are left as they are,
 * and null gives an empty string.
 */
using System;
internal static class Ext {
	public static string ToLowerFast(this string value) {
		
		if (value == null)
			return String.Empty;

		char[] Array = value.ToCharArray();
		for (int Index = 0; Index < Array.Length; Index++) {
			if (Array[Index] >= 'A' && Array[Index] <= 'Z')
				Array[Index] = (char)(Array[Index] + 32);
		}
		return new string(Array);
	}
}
