using UnityEngine;

/// <summary>
/// Turns this object to face the same way as target (the battle camera) every frame, so sprites in
/// the battle field always face the player.
/// </summary>
public class LookAt : MonoBehaviour
{
	public Transform target;

	void LateUpdate()
	{
		if (target == null) return;
		transform.rotation = target.rotation;
	}
}
