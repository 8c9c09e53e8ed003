/*
 * Modal that hides itself by scaling to zero. Start and ExitClicked collapse it, and OnActivate
 * restores unit scale and sets the mask plane's alpha.
 */
using UnityEngine;

public class ModeScreen : ScreenBase {
	
	public Renderer MaskPlane;
	
	public override void Start () {
		base.Start ();
		transform.localScale = new Vector3 (0, 0, 0);
	}
	
	void ExitClicked () {
		ScreenManager.Instance.HideModalScreen (false);
		transform.localScale = new Vector3 (0, 0, 0);
	}

	public override void OnActivate () {
		base.OnActivate();
		transform.localScale = new Vector3 (1, 1, 1);
		Color col = MaskPlane.material.color;
		col.a = 0.76171875f;
		MaskPlane.renderer.material.color = col;
	}
}
