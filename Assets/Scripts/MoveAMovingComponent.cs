using UnityEngine;

/// <summary>
/// Move component that also keeps the MovingElement on the same object.
/// </summary>
public class MoveAMovingComponent : MoveComponent
{
	private MovingElement mMovingElement = null;
	
	// Use this for initialization
	public override void Start ()
	{
		base.Start ();
		
		mMovingElement = GetComponent<MovingElement>();
	}
	
	/// <summary>
	/// The path, whose first point is the element's home, moves with the element and is drawn again.
	/// </summary>
	public override void Move(Vector2 Displacement)
	{
		base.Move(Displacement);
		
		mMovingElement.MoveAllThePath(Displacement);
		mMovingElement.DisplayPath();
	}
}
