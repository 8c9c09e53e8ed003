using UnityEngine;

/// <summary>
/// Level-editor handle that lets an element be picked and moved. The editor's screen picks it under
/// a finger and moves it as the finger moves.
/// </summary>
public class MoveComponent : MonoBehaviour
{
    public virtual void Start() { }

    /// <summary>
    /// Moves the element in the level's plane; its depth stays.
    /// </summary>
    public virtual void Move(Vector2 Displacement)
    {
        transform.position += (Vector3)Displacement;
    }
}
