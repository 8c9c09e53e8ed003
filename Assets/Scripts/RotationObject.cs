/*
 * Spins a target transform about one axis at a constant rate, optionally starting from a random
 * angle on that axis.
 */
using UnityEngine;

public class RotationObject : MonoBehaviour 
{
	public Transform myRotationTransform;
	public RotationAxis myRotationAxis = RotationAxis.Y;
	public float myRotationSpeed = 90.0f; //degrees per second
	public bool myInitialAngleIsRandom = true;
	
	void Start()
	{
		if(myInitialAngleIsRandom)
		{
			Vector3 angle = Vector3.zero;
			
			switch(myRotationAxis)
			{
			case RotationAxis.X:
				angle.x = Random.Range(0.0f, 360.0f);
				break;
			case RotationAxis.Y:
				angle.y = Random.Range(0.0f, 360.0f);
				break;
			case RotationAxis.Z:
				angle.z = Random.Range(0.0f, 360.0f);
				break;
			}
			// Rotate works in local space by default, so the random start is relative to the
			// current orientation.
			myRotationTransform.Rotate(angle);
		}	
	}
	
	void Update()
	{
		if(myRotationTransform != null)
		{
			Vector3 toRotate = Vector3.zero;
			
			switch(myRotationAxis)
			{
			case RotationAxis.X:
				// At 90 degrees per second and 60 frames per second, this turns 1.5 degrees per
				// frame.
				toRotate.x = myRotationSpeed * Time.deltaTime;
				break;
			case RotationAxis.Y:
				toRotate.y = myRotationSpeed * Time.deltaTime;
				break;
			case RotationAxis.Z:
				toRotate.z = myRotationSpeed * Time.deltaTime;
				break;
			}
			
			myRotationTransform.Rotate(toRotate);
		}
	}
}
