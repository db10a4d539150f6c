using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ring of UIRotationPanelContent items (the field selector): lays them out on a circle in slot
/// order and turns the ring so the chosen item is in front, telling the page which item is
/// selected ("OnRotationPanelContentSelected") and which was left ("OnRotationPanelContentUnSelected").
/// </summary>
public class UICircle : MonoBehaviour
{
	public float radius = 200f;
	public bool repositionNow;

	private GameObject selected;

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>
	/// Places the active items around the ring, slot 0 in front, and keeps the selection in front.
	/// </summary>
	public void Reposition()
	{
		List<UIRotationPanelContent> items = contents();
		for (int i = 0; i < items.Count; i++) {
			float angle = angleOf(i, items.Count) * Mathf.Deg2Rad;
			items[i].transform.localPosition = new Vector3(Mathf.Sin(angle) * radius, 0f, -Mathf.Cos(angle) * radius);
		}
		if (selected != null) turnTo(selected, items);
	}

	/// <summary>
	/// Selects item (a UIRotationPanelContent of this ring) and turns it to the front.
	/// </summary>
	public void Release(GameObject item)
	{
		UIRotationPanelContent content = item == null ? null : item.GetComponent<UIRotationPanelContent>();
		if (content == null || content.transform.parent != transform) return;
		GameObject previous = selected;
		selected = item;
		turnTo(item, contents());
		if (previous != null && previous != item) notify("OnRotationPanelContentUnSelected", previous);
		notify("OnRotationPanelContentSelected", item);
	}

	private void turnTo(GameObject item, List<UIRotationPanelContent> items)
	{
		int index = items.FindIndex(c => c.gameObject == item);
		if (index >= 0) transform.localRotation = Quaternion.Euler(0f, angleOf(index, items.Count), 0f);
	}

	private static float angleOf(int index, int count)
	{
		return count == 0 ? 0f : 360f * index / count;
	}

	// The page's controllers sit under the page root; without one, under the scene root.
	private void notify(string message, GameObject item)
	{
		PageRoot page = NGUITools.FindInParents<PageRoot>(gameObject);
		GameObject root = page != null ? page.gameObject : transform.root.gameObject;
		root.BroadcastMessage(message, item, SendMessageOptions.DontRequireReceiver);
	}

	private List<UIRotationPanelContent> contents()
	{
		var list = new List<UIRotationPanelContent>();
		foreach (Transform t in transform) {
			UIRotationPanelContent c = t.GetComponent<UIRotationPanelContent>();
			if (c != null && t.gameObject.activeSelf) list.Add(c);
		}
		list.Sort((a, b) => a.slot.CompareTo(b.slot));
		return list;
	}
}
