/*
 * Switches the screen to auto-rotation across both landscape orientations, then destroys its own
 * object.
 */
using UnityEngine;

public class AutoRotationPatch : MonoBehaviour
{
    void Start()
    {
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;

        Destroy(gameObject);
    }
}
