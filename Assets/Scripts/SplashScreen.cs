/*
 * A screen with no behaviour beyond ScreenBase's registration.
 */
using UnityEngine;

public class SplashScreen : ScreenBase 
{
	public override void Start()
	{
		base.Start();
	}
}
