/*
 * Moves a credits item upward in local space at speed units per second unless Paused, and destroys
 * it once local y exceeds StopYPosition. The check runs even while the item is paused.
 */
using UnityEngine;

public class Text: MonoBehaviour {
	[HideInInspector] public float StopYPosition;
	[HideInInspector] public float speed;
	
	private bool _paused = false;
	
	public bool Paused {
		get { return _paused; }
		set { _paused = value; }
	}
	
	void Update() {
		if(!Paused) {
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + (speed * Time.deltaTime), transform.localPosition.z);
		}
		
		if (transform.localPosition.y > StopYPosition) {
			Destroy(gameObject);
		}
	}
}
