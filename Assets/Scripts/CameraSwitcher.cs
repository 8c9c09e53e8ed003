/*
 * Gives global access to a lazily found switcher that turns the menu camera's object on or off.
 */
using UnityEngine;

public class CameraSwitcher : MonoBehaviour
{
    public GameObject mMenuCameraObj;

	void Start ()
	{
	}
	
    static CameraSwitcher mInstance = null;
    public static CameraSwitcher Instance
    {
        get
        {
            if (mInstance == null)
            {
                // The first access finds objects named CameraSwitcher and Menu Camera and
                // overwrites any Inspector assignment; both must exist then, or a null reference
                // is thrown.
                mInstance = GameObject.Find("CameraSwitcher").GetComponent<CameraSwitcher>();
                mInstance.mMenuCameraObj = GameObject.Find("Menu Camera");
            }
            return mInstance;
        }
    }

    public void ActivateMenuCamera()
    {
        mMenuCameraObj.active = true;
    }

    public void DeactivateMenuCamera()
    {
        mMenuCameraObj.active = false;
    }
}
