using UnityEngine;

/// <summary>
/// Level-editor handle that lets an element be picked and moved; each handle is known to
/// LevelDesignerInit.
/// </summary>
public class MoveComponent : MonoBehaviour
{
    public virtual void Start()
    {
        // Elements that add their own handle are registered here; the loader registers the others.
        LevelDesignerInit.AddComponents(this);
    }
}
