/*
 * Two filters that keep only digit characters, and a word wrapper that measures a TextMesh's
 * rendered width.
 */
using UnityEngine;
using System.Collections.Generic;

public static class StringUtils
{
    /// <summary>
    /// Keeps digits and every '.', without checking the result is a valid number; "a1.b2.3" becomes
    /// "1.2.3".
    /// </summary>
    public static string ClearNonNumericInString(string s) {
    string result = "";
    foreach (char c in s) {
     if(((c >= '0' && c <= '9') || c == '.')) result += c;
    }
    return result;
    } 
	
	/// <summary>
	/// Drops signs and dots too; "-12.5" becomes "125".
	/// </summary>
	public static string ClearNonIntegerInString(string s) {
    string result = "";
    foreach (char c in s) {
     if((c >= '0' && c <= '9')) result += c;
    }
    return result;
    } 
	
	/// <summary>
	/// Measures each trial line by writing it into tm.text and reading the MeshRenderer bounds, so
	/// the TextMesh's text changes during the loop.
	/// </summary>
	public static void WrapText (TextMesh tm, float maxWidth)
	{
		MeshRenderer meshRenderer = tm.GetComponent<MeshRenderer>();

		string text = tm.text;
		if (text.Length == 0) {
			return;
		}
		
		string[] words = text.Split (' ');
		List<string> wrapLines = new List<string>();
		
		string accumulate = string.Empty;
		
		foreach (string word in words)
		{
			tm.text = accumulate + " " + word;
			
			float width = meshRenderer.bounds.size.x;
			
			// The overflowing word starts the next line; if the first word alone overflows, an
			// empty line is added first.
			if(width > maxWidth)
			{
				wrapLines.Add(accumulate + '\n');
				accumulate = string.Empty;
			}
			
			if(string.IsNullOrEmpty(accumulate) == false)
			{
				accumulate = accumulate + " " + word;
			}
			else
			{
				accumulate = accumulate + word;
			}
		}
		
		if(string.IsNullOrEmpty(accumulate) == false)
		{
			wrapLines.Add(accumulate);
		}
		
		tm.text = string.Empty;
		
		foreach(string wrapLine in wrapLines)
		{
			tm.text = tm.text + wrapLine;
		}
	}
}
