using UnityEngine;

/// <summary>
/// The Resources path of the prefab a level element was made from; saved with the level.
/// </summary>
public class PrefabID : MonoBehaviour
{
    public string Prefab_ID;
}
