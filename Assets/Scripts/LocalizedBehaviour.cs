/*
 * Stores a string in a public field named text, which the Text property also exposes.
 */
using UnityEngine;

public class LocalizedBehaviour : MonoBehaviour {
	public string text;

	public string Text
	{
		get {return text;}
		set {text = value;}
	}
}
