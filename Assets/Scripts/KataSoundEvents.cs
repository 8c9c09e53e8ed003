using UnityEngine;

[ExecuteInEditMode]
public class KataSoundEvents : MonoBehaviour
{
	public float[] mySoundTime;
	public string[] mySoundName;
	public bool TrimSoundName;
}
