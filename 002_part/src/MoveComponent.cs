using UnityEngine;

/// <summary>
/// Level-editor handle that lets an element be picked and moved. Declared from its callers; no
/// behaviour yet.
/// </summary>
public class MoveComponent : MonoBehaviour
{
    public virtual void Start()
    {
    }
}
