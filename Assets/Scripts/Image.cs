/*
 * Moves the image upward in world space at speed units per second and destroys it once y reaches
 * StopYPosition + 5.
 */
using UnityEngine;

public class Image : MonoBehaviour {
	[HideInInspector] public float StopYPosition;
	[HideInInspector] public float speed;
	
	public GameObject image;
	
	void Update () {
		transform.position = new Vector3(transform.position.x, transform.position.y + (speed * Time.deltaTime), transform.position.z);
		
		if (transform.position.y >= StopYPosition + 5) {
			Destroy(gameObject);
		}
	}
}
