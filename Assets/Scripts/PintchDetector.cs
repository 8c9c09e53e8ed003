/*
 * Zooms the "Menu Camera" with a two-finger pinch, scaling its orthographic size from the size
 * captured when either touch began.
 */
using UnityEngine;

public class PintchDetector : MonoBehaviour 
{
	private Vector2 mInitialLenght = new Vector2(0, 0);
	
	private float mInitialOrthoSize = 0;
		
	void Update () 
	{
		if(Input.touchCount == 2)
		{
			if (Input.touches[0].phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began)
			{
				mInitialLenght = Input.touches[0].position - Input.touches[1].position;
				Camera camera = GameObject.Find("Menu Camera").GetComponent<Camera>();
				mInitialOrthoSize = camera.orthographicSize;
			}
			
			bool hasMoved = Input.touches[0].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Moved;
			
			if(hasMoved)
			{
				Camera camera = GameObject.Find("Menu Camera").GetComponent<Camera>();
				float currentLength = (Input.touches[0].position - Input.touches[1].position).magnitude;
				// Mirrors the distance change around the initial distance, damped by 0.8. Fingers
				// 200 apart spreading to 300 give 120, so the size becomes 0.6 of the initial one,
				// clamped to 384–1024.
				currentLength = mInitialLenght.magnitude - (currentLength - mInitialLenght.magnitude) * 0.8f;
				camera.orthographicSize = Mathf.Clamp(currentLength * mInitialOrthoSize / mInitialLenght.magnitude, 384f, 1024f);
			}
		}
	}	
}
