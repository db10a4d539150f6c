using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Centres one child of this grid in the draggable panel above it, like NGUI's UICenterOnChild,
/// and can also be told which child to centre (by transform or by index).
/// </summary>
public class CustomUICenterOnChild : MonoBehaviour
{
	// 0 holds the panel still (the home page freezes its banners so).
	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;

	private GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	// A drag of the panel ends on the nearest child, as with NGUI's UICenterOnChild.
	void OnEnable()
	{
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null) drag.onDragFinished += OnDragFinished;
	}

	void OnDisable()
	{
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null) drag.onDragFinished -= OnDragFinished;
	}

	/// <summary>
	/// Centres the child nearest the middle of the panel's clip area.
	/// </summary>
	public void Recenter()
	{
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag == null || drag.panel == null) return;
		Vector3 center = clipCenter(drag);
		Transform closest = null;
		float min = float.MaxValue;
		foreach (Transform t in activeChildren()) {
			float d = (t.position - center).sqrMagnitude;
			if (d < min) { min = d; closest = t; }
		}
		Recenter(closest);
	}

	/// <summary>
	/// Centres the index-th active child; an index outside the list centres nothing.
	/// </summary>
	public void Recenter(int index)
	{
		List<Transform> children = activeChildren();
		if (index >= 0 && index < children.Count) Recenter(children[index]);
	}

	public void Recenter(Transform target)
	{
		mCenteredObject = target == null ? null : target.gameObject;
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (target == null || drag == null || drag.panel == null) return;
		Transform dt = drag.transform;
		Vector3 offset = dt.InverseTransformPoint(target.position) - dt.InverseTransformPoint(clipCenter(drag));
		if (drag.scale.x == 0f) offset.x = 0f;
		if (drag.scale.y == 0f) offset.y = 0f;
		offset.z = 0f;
		SpringPanel.Begin(drag.gameObject, dt.localPosition - offset, springStrength).onFinished = onFinished;
	}

	/// <summary>
	/// Called by the page when a drag of the panel ends.
	/// </summary>
	public void OnDragFinished()
	{
		if (enabled) Recenter();
	}

	private List<Transform> activeChildren()
	{
		var list = new List<Transform>();
		foreach (Transform t in transform)
			if (t.gameObject.activeSelf) list.Add(t);
		return list;
	}

	private static Vector3 clipCenter(UIDraggablePanel drag)
	{
		Vector4 cr = drag.panel.clipRange;
		return drag.transform.TransformPoint(new Vector3(cr.x, cr.y, 0f));
	}
}
