using UnityEngine;

/// <summary>
/// The camera framings of CamFollow while the player flies and while the tongue pulls it to a
/// surface. Declared from their caller (UpdateCamera); for now both keep the standard framing.
/// </summary>
public partial class CamFollow
{
	private void UpdateInAirCamera(out Vector3 NewCamToPlayerOffset, out Vector3 NewCamTargetOffset)
	{
		UpdateStandardCamera(out NewCamToPlayerOffset, out NewCamTargetOffset);
	}

	private void UpdateTransitionCamera(out Vector3 NewCamToPlayerOffset, out Vector3 NewCamTargetOffset)
	{
		UpdateStandardCamera(out NewCamToPlayerOffset, out NewCamTargetOffset);
	}
}
