using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns a press-drag-release on this object into "OnSwipe" with the directions of the drag
/// (a diagonal drag gives two) when it is longer than minDistance.
/// </summary>
public class SwipeTrigger : MonoBehaviour
{
	public enum SwipeType
	{
		UP,
		DOWN,
		LEFT,
		RIGHT
	}

	public float minDistance = 30f;

	private Vector2 dragged;

	void OnPress(bool isPressed)
	{
		if (isPressed) {
			dragged = Vector2.zero;
			return;
		}
		if (!enabled || dragged.magnitude < minDistance) return;
		var types = new List<SwipeType>();
		// A direction counts when it is at least half of the drag.
		if (dragged.y >= minDistance * 0.5f && dragged.y >= Mathf.Abs(dragged.x) * 0.5f) types.Add(SwipeType.UP);
		if (-dragged.y >= minDistance * 0.5f && -dragged.y >= Mathf.Abs(dragged.x) * 0.5f) types.Add(SwipeType.DOWN);
		if (-dragged.x >= minDistance * 0.5f && -dragged.x >= Mathf.Abs(dragged.y) * 0.5f) types.Add(SwipeType.LEFT);
		if (dragged.x >= minDistance * 0.5f && dragged.x >= Mathf.Abs(dragged.y) * 0.5f) types.Add(SwipeType.RIGHT);
		if (types.Count > 0) SendMessage("OnSwipe", types, SendMessageOptions.DontRequireReceiver);
	}

	void OnDrag(Vector2 delta)
	{
		dragged += delta;
	}
}
