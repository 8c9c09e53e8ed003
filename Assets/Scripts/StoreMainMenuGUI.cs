/*
 * Draws a single full-width STORE button above the bottom 100 pixels; clicking it loads the
 * StoreTestGUI scene.
 */
using UnityEngine;

public class StoreMainMenuGUI : MonoBehaviour
{
    void OnGUI ()
    {
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height - 100));

        if (GUILayout.Button("STORE", GUILayout.MaxHeight(Screen.height)))
        {
            Application.LoadLevel("StoreTestGUI");
        }

        GUILayout.EndArea();

    }
}
