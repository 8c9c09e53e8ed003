/*
 * Starts the skip button's tween on Start and loads the in-game level when a mouse-button-0 ray
 * from cam hits the button's box collider.
 */
using UnityEngine;

public class CutSceneGUIController : MonoBehaviour
{
    public GameObject skipButton;

    public Camera cam;

	// Use this for initialization
	void Start ()
    {
        skipButton.GetComponent<UnityTween>().Start();
	}
	
	// Update is called once per frame
	void Update ()
    {
        RaycastHit hit;

        if (Input.GetMouseButtonDown(0) && skipButton.GetComponent<BoxCollider>().Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
        {
            this.StartLevel();
        }
	}

    /// <summary>
    /// Uses the same loading sequence as CutSceneController.StartLevel.
    /// </summary>
    public void StartLevel()
    {
        LoadingScreen.NextAction = LoadingScreen.EnumNextAction.None;
        ScreenManager.Instance.SwitchToLoadingScreen(true);
        Application.LoadLevelAsync("InGame");
    }
}
