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
}
