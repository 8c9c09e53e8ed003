using UnityEngine;

/// <summary>
/// Level-editor handle that lets an element be picked and moved; each handle is known to
/// LevelDesignerInit. The editor's screen picks it under a finger and moves it as the finger moves.
/// </summary>
public class MoveComponent : MonoBehaviour
{
    public virtual void Start()
    {
        // Elements that add their own handle are registered here; the loader registers the others.
        LevelDesignerInit.AddComponents(this);
    }

    /// <summary>
    /// Moves the element in the level's plane; its depth stays.
    /// </summary>
    public virtual void Move(Vector2 Displacement)
    {
        transform.position += (Vector3)Displacement;
    }
}
