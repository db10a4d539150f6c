using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A clipped panel that shows one page of its grid at a time (parties, banners, quest icons):
/// Index is the page shown, GoIndex/GoLeft/GoRight slide to another, and a drag ends on the
/// nearest page.
/// </summary>
public class SelectorPanel : MonoBehaviour
{
	public float springStrength = 13f;

	public int Index { get; private set; }

	void Start()
	{
		UIDraggablePanel drag = GetComponent<UIDraggablePanel>();
		if (drag != null) drag.onDragFinished += OnDragFinished;
	}

	/// <summary>
	/// Shows page index (clamped to the pages there are); immediate skips the slide.
	/// </summary>
	public void GoIndex(int index, bool immediate = false)
	{
		move(index, immediate, null);
	}

	public void GoLeft(Action onFinished = null)
	{
		move(Index - 1, false, onFinished);
	}

	public void GoRight(Action onFinished = null)
	{
		move(Index + 1, false, onFinished);
	}

	private void OnDragFinished()
	{
		List<Transform> pages = pageList();
		Vector3 center = clipCenter();
		int nearest = 0;
		for (int i = 1; i < pages.Count; i++) {
			if ((transform.InverseTransformPoint(pages[i].position) - center).sqrMagnitude < (transform.InverseTransformPoint(pages[nearest].position) - center).sqrMagnitude) nearest = i;
		}
		move(nearest, false, null);
	}

	private void move(int index, bool immediate, Action onFinished)
	{
		List<Transform> pages = pageList();
		if (pages.Count == 0) {
			if (onFinished != null) onFinished();
			return;
		}
		Index = Mathf.Clamp(index, 0, pages.Count - 1);
		Vector3 offset = transform.InverseTransformPoint(pages[Index].position) - clipCenter();
		offset.z = 0f;
		if (immediate) {
			transform.localPosition -= offset;
			UIPanel panel = GetComponent<UIPanel>();
			if (panel != null) {
				Vector4 cr = panel.clipRange;
				panel.clipRange = new Vector4(cr.x + offset.x, cr.y + offset.y, cr.z, cr.w);
			}
			if (onFinished != null) onFinished();
		} else {
			SpringPanel.Begin(gameObject, transform.localPosition - offset, springStrength).onFinished = () => { if (onFinished != null) onFinished(); };
		}
	}

	// The centre of the clip area, in this panel's space.
	private Vector3 clipCenter()
	{
		UIPanel panel = GetComponent<UIPanel>();
		return panel == null ? Vector3.zero : new Vector3(panel.clipRange.x, panel.clipRange.y, 0f);
	}

	// The active children of the grid under this panel, in grid order.
	private List<Transform> pageList()
	{
		var list = new List<Transform>();
		UIGrid grid = GetComponentInChildren<UIGrid>();
		if (grid == null) return list;
		foreach (Transform t in grid.transform)
			if (t.gameObject.activeSelf) list.Add(t);
		if (grid.sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}
}
