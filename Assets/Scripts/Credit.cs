/*
 * Builds and scrolls a credits roll from a text asset, one line at a time. StartCredits reads
 * CreditsText into Text and spawns the first item. Each frame, Update spawns the next item once
 * the previous one has risen far enough. Items are text meshes (moved by Text) or images (moved by
 * Image), all parented under the scene object named "Credit". The field i is shared by
 * InstantiateText, Wait2 and StartCredits as the index of the next line. When every "Text"-tagged
 * object has gone, the roll restarts from the top.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Credit: MonoBehaviour {
	/// <summary>
	/// TextPrefab needs TextMesh and Text components, and ImagePrefab needs an Image component;
	/// InstantiateText configures them through GetComponent.
	/// </summary>
	public GameObject TextPrefab;
	public GameObject ImagePrefab;
	public string LoadLevelWhenDone;
	public Material fontMaterial;
	public Font font;
	public Material NameFontMaterial;
	public Font NameFont;

	/// <summary>
	/// Items spawn at local y StartYPosition, and StopYPosition is passed to each item as the
	/// height at which it destroys itself.
	/// </summary>
	public float StartYPosition = -15; 
	public float StopYPosition = 15;
	public Color backgroundColor = Color.grey;
	public float speed = 5;
	public float distance = 2;
	public Color textColor = Color.white;
	public float textSize = 1f;
	public int fontSize = 1;

	private GameObject GObject;

	private List<string> Text = new List<string>();
	private List<GameObject> TextCurrentlyDisplayed = new List<GameObject>();

	public int i;
	private bool IsRuning;
	private bool HasSpawned;
	/// <summary>
	/// Records whether the last spawned item was an image, which chooses the spawn threshold Update
	/// uses.
	/// </summary>
	private bool InstantiateImage;
	private float a;
	
	private string[] _text;
	private string[] _imageFields;
	
	private float waitTime;
	
	
	public TextAsset CreditsText;
	public Texture2D[] Image;

	public void StopCredits() {
		HasSpawned = false;
		IsRuning = false;
	}

	public void StartCredits() {
		// This needs a GameObject named "Credit"; destroying its children clears items left over
		// from a previous run.
		foreach (Transform child in GameObject.Find("Credit").transform) {
			GameObject.Destroy(child.gameObject);
		}
		
		// Text is read anew and i restarts at 0, so playback begins at the first line.
		Text.Clear();
		using (TextReader r = new StringReader(CreditsText.text)) {
			while (r.Peek() > -1) {
				Text.Add(r.ReadLine());
			}
		}
		
		HasSpawned = false;
		IsRuning = true;
		i = 0;
		InstantiateText(); 
	}
	
	void Update() {
		if (IsRuning) {
			// HasSpawned is set only once something has spawned. When every "Text"-tagged object is
			// gone after that, the credits restart from the top.
			if (GameObject.FindGameObjectsWithTag("Text").Length == 0 && HasSpawned) {
				StartCredits();
			}
			
			// Once i passes the last line, Text[i] throws inside InstantiateText and the empty
			// catch discards the exception, so nothing more spawns until the restart check fires.
			try {
				if (InstantiateImage) {
					// After an image, the spawn threshold is the image's start height. With
					// StartYPosition -15 and scaleY 2, that is -15 - 5*2 = -25.
					if (GObject.transform.localPosition.y >= StartYPosition - (5 *  float.Parse(_imageFields[3], CultureInfo.InvariantCulture))) {
						InstantiateText();
					}
				} else {
					// After a text line, the next spawns once it is distance above the start. With
					// the defaults -15 and 2, that is y -13.
					if (GObject.transform.localPosition.y >= StartYPosition + distance) {
						InstantiateText();
					}
				}
			} catch {}
		}
		
		// Unity's == null is true for destroyed objects, so this prunes items that Text.Update has
		// destroyed.
		TextCurrentlyDisplayed.RemoveAll(delegate (GameObject o) { return o == null; });
	}

	/// <summary>
	/// Clearing IsRuning suspends the spawn checks in Update until Wait2 resumes them after the
	/// given number of seconds.
	/// </summary>
	void Wait(float time) {
		waitTime = time;
		IsRuning = false;
		StartCoroutine("Wait2", time);
	}
	
	IEnumerator Wait2(float time) {
		yield return new WaitForSeconds(time);
		// InstantiateText returned before advancing on the "/Wait" line, so this step skips past
		// it.
		i++;
		IsRuning = true;
		InstantiateText();
	}

	void InstantiateText() {
		HasSpawned = true;
		// "|"[0] is the '|' character. Lines have the form "/Image|index|scaleX|scaleY" or
		// "/Local|size|key", and any other line is shown as-is.
		_text = Text[i].Split("|"[0]);

		if (_text[0] == "/Wait") {
			Wait(2);
			return;
		}
		
		if (_text[0] == "/Image") {
			_imageFields = _text;
			InstantiateImage = true;
			// The image starts 5*scaleY below StartYPosition at z 4, behind the text plane at z 5.
			// With scaleY 2, it starts at y -25.
			GObject = Instantiate(ImagePrefab, new Vector3(0, StartYPosition - (5 * float.Parse(_text[3], CultureInfo.InvariantCulture)), 4), transform.rotation) as GameObject;
			GObject.transform.localScale = new Vector3(float.Parse(_text[2], CultureInfo.InvariantCulture), float.Parse(_text[3], CultureInfo.InvariantCulture), 1);
			
			// The second field is an index into the Image array, so "/Image|0|3|2" shows Image[0]
			// scaled to 3 by 2.
			GObject.GetComponent<Image>().image.renderer.material.mainTexture = Image[int.Parse(_text[1])];
			GObject.transform.parent = GameObject.Find("Credit").transform;
			GObject.GetComponent<Image>().speed = speed;
			GObject.GetComponent<Image>().StopYPosition = StopYPosition;
		i++;
		} else {

			if (InstantiateImage) {
				GObject = Instantiate(TextPrefab, new Vector3(0, 0, 0), transform.rotation) as GameObject;
				InstantiateImage = false;
			} else {
				GObject = Instantiate(TextPrefab, new Vector3(0, 0, 0), transform.rotation) as GameObject;
			}
		
			GObject.transform.parent = GameObject.Find("Credit").transform;
			GObject.transform.localPosition = new Vector3(0f, StartYPosition, 5f);


			GObject.renderer.material.color = textColor;
			if	(_text[0] == "/Local") {
				GObject.renderer.material = fontMaterial;
				GObject.GetComponent<TextMesh>().font = font;
				// For example, "/Local|1.5|Thanks" shows TagManager's text for T_Thanks with
				// characterSize textSize * 1.5.
				GObject.GetComponent<TextMesh>().text = TagManager.instance.Get("T_" + _text[2]);
				GObject.GetComponent<TextMesh>().characterSize = textSize * float.Parse(_text[1], CultureInfo.InvariantCulture);
			} else {
				// Plain lines use the name font at a fixed 0.48 scale with the unscaled textSize.
				GObject.renderer.material = NameFontMaterial;
				GObject.transform.localScale = new Vector3(0.48f, 0.48f, 1);
				GObject.GetComponent<TextMesh>().font = NameFont;
				GObject.GetComponent<TextMesh>().text = Text[i];
				GObject.GetComponent<TextMesh>().characterSize = textSize;
			}
		
			GObject.GetComponent<TextMesh>().anchor = TextAnchor.UpperCenter;
			GObject.GetComponent<TextMesh>().alignment = TextAlignment.Center;
			GObject.GetComponent<Text>().speed = speed;
			GObject.GetComponent<Text>().StopYPosition = StopYPosition;
		
		
		
		
			TextCurrentlyDisplayed.Add(GObject);
			i++;
		}
	}

	/// <summary>
	/// This also returns false during a "/Wait" pause.
	/// </summary>
	public bool IsRunning() {
		return IsRuning;
	}
	
	/// <summary>
	/// Only text items are in TextCurrentlyDisplayed, so images already on screen keep moving while
	/// paused.
	/// </summary>
	public void PauseCredits () {
		IsRuning = false;
		foreach (GameObject obj in TextCurrentlyDisplayed) {
			if(obj != null) {
				obj.GetComponent<Text>().Paused = true;
			}
		}
	}
	
	public void PlayCredits () {
		IsRuning = true;
		foreach (GameObject obj in TextCurrentlyDisplayed) {
			if(obj != null) {
				obj.GetComponent<Text>().Paused = false;
			}
		}
	}
}
