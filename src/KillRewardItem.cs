/*
 * Moves a dropped item to the reward box shown in the UI. The box's viewport point is fixed at
 * init and turned back each frame into a world point at the item's initial distance from the main
 * camera. Reaching that point, or leaving for the other world, counts one reward and destroys the
 * item.
 */
using UnityEngine;

[RequireComponent (typeof (Collider2D))]
public class KillRewardItem : DropItem {

	private Vector3 _boxImageViewport;
	private Camera _mainCamera;

	protected override void OnInit ()
	{
		base.OnInit ();
		_boxImageViewport = context.ui.uiCamera.WorldToViewportPoint (context.ui.boxImage.transform.position);
		_mainCamera = context.mainCamera.camera;
		// The depth is the item's distance from the camera at init, so the target stays on that
		// plane even as the item moves.
		_boxImageViewport.z = Vector3.Distance (transform.position, _mainCamera.transform.position);
	}

	protected override Vector3 GetTargetPosition ()
	{
		Vector3 target = _mainCamera.ViewportToWorldPoint (_boxImageViewport);
		
		// The reward is counted as soon as the target point falls inside the item's own collider.
		if (collider2D.OverlapPoint (target))
		{
			OnHit ();
		}
		return target;
	}

	private void OnHit ()
	{
		context.IncrementRewardItemCount (1);
		Destroy ();
	}

	protected override void OnMoveAnotherWorld ()
	{
		context.IncrementRewardItemCount (1);
		base.OnMoveAnotherWorld ();
	}
}
