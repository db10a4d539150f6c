using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item of a UICircle ring. A tap on an active item selects it; PreviousItem and NextItem are
/// its neighbours on the ring, selected by swiping.
/// </summary>
public class UIRotationPanelContent : MonoBehaviour
{
	// false for a locked field, which cannot be selected.
	public bool active = true;
	public GameObject PreviousItem;
	public GameObject NextItem;

	/// <summary>
	/// Place on the ring, from 0.
	/// </summary>
	public int slot { get; private set; }

	public void Init(int slot)
	{
		this.slot = slot;
		UICircle circle = circleOf(gameObject);
		if (circle != null) circle.repositionNow = true;
	}

	void OnClick()
	{
		select(gameObject);
	}

	void OnSwipe(List<SwipeTrigger.SwipeType> types)
	{
		if (types.Contains(SwipeTrigger.SwipeType.LEFT)) select(NextItem);
		else if (types.Contains(SwipeTrigger.SwipeType.RIGHT)) select(PreviousItem);
	}

	// A locked item cannot be picked by touch.
	private static void select(GameObject item)
	{
		UICircle circle = circleOf(item);
		UIRotationPanelContent content = item == null ? null : item.GetComponent<UIRotationPanelContent>();
		if (circle != null && content != null && content.active) circle.Release(item);
	}

	private static UICircle circleOf(GameObject item)
	{
		return item == null || item.transform.parent == null ? null : item.transform.parent.GetComponent<UICircle>();
	}
}
