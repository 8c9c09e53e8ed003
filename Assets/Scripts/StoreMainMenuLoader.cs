/*
 * Switches straight to the StoreTestMainMenu scene as soon as this component starts.
 */
using UnityEngine;

public class StoreMainMenuLoader : MonoBehaviour
{
    void Start ()
    {
        Application.LoadLevel("StoreTestMainMenu");
    }
}
