// Stand-in for NGUI's panels, roots and scrolling (UIPanel, UIRoot, UIAnchor, UICamera, UIGrid, UIWrapContent, UICenterOnChild, UIDraggablePanel, UIDragPanelContents, SpringPanel).
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public int depth;
	// Clip centre (x, y) and size (z, w) in the panel's space.
	public Vector4 clipRange;
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	// Screen pixels to UI units, for a root that keeps its height fixed.
	public float pixelSizeAdjustment { get { return (float)manualHeight / Screen.height; } }
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }
}

public class UICamera : MonoBehaviour
{
	// The camera, touch and hit of the event being handled.
	public static UICamera current;
	public static int currentTouchID = -1;
	public static RaycastHit lastHit;

	public LayerMask eventReceiverMask = -1;
	public bool stickyPress = true;
	public bool allowMultiTouch = true;

	// Events here are sent straight to their objects, so the latest UI camera counts as the current one.
	void Awake() { current = this; }
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	// Lays the (active) children out in cells, maxPerLine to a line, in name order when sorted.
	public void Reposition()
	{
		var list = new List<Transform>();
		foreach (Transform t in transform)
			if (t.gameObject.activeSelf) list.Add(t);
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int maxCount;
	public int maxVisibleCount = 10;
	public OnInitializeItem onInitializeItem;
	public bool followsMove = true;

	// Hands each shown child its data index again from the top.
	public void Restart()
	{
		followsMove = true;
		int i = 0;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf) continue;
			if (i >= maxCount) break;
			if (onInitializeItem != null) onInitializeItem(t.gameObject, i, i);
			i++;
		}
	}

	public void RemoveOnMove()
	{
		followsMove = false;
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();

	public Vector3 scale = new Vector3(0f, 1f, 0f);
	public OnDragFinished onDragFinished;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	// Moves the content so that its top-left corner sits at the top-left of the clip area.
	public void ResetPosition()
	{
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
		Vector4 cr = p.clipRange;
		Vector3 offset = new Vector3(scale.x != 0f ? b.min.x - (cr.x - cr.z * 0.5f) : 0f, scale.y != 0f ? b.max.y - (cr.y + cr.w * 0.5f) : 0f, 0f);
		MoveRelative(-offset);
	}

	// Brings the content back inside the clip area, at once or with a spring.
	public bool RestrictWithinBounds(bool instant)
	{
		UIPanel p = panel;
		if (p == null) return false;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
		Vector4 cr = p.clipRange;
		Vector3 offset = new Vector3(Constrain(b.min.x, b.max.x, cr.x - cr.z * 0.5f, cr.x + cr.z * 0.5f), Constrain(b.min.y, b.max.y, cr.y - cr.w * 0.5f, cr.y + cr.w * 0.5f), 0f);
		if (scale.x == 0f) offset.x = 0f;
		if (scale.y == 0f) offset.y = 0f;
		if (offset.sqrMagnitude < 0.000001f) return false;
		if (instant) MoveRelative(offset);
		else SpringPanel.Begin(gameObject, transform.localPosition + offset, 13f);
		return true;
	}

	static float Constrain(float min, float max, float areaMin, float areaMax)
	{
		float extra = (max - min) - (areaMax - areaMin);
		if (extra > 0f) { areaMin -= extra; areaMax += extra; }
		float offset = 0f;
		if (min < areaMin) offset += areaMin - min;
		if (max > areaMax) offset -= max - areaMax;
		return offset;
	}

	// Moves the panel while its clip area stays on screen.
	void MoveRelative(Vector3 offset)
	{
		transform.localPosition += offset;
		UIPanel p = panel;
		Vector4 cr = p.clipRange;
		cr.x -= offset.x;
		cr.y -= offset.y;
		p.clipRange = cr;
	}
}

public class UIDragPanelContents : MonoBehaviour { }

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	// Springs the panel towards target each frame, moving its clip area the other way; calls onFinished on arrival.
	void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.deltaTime);
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		transform.localPosition = after;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null)
		{
			Vector4 cr = p.clipRange;
			cr.x -= after.x - before.x;
			cr.y -= after.y - before.y;
			p.clipRange = cr;
		}
		if (!done) return;
		enabled = false;
		if (onFinished != null) onFinished();
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public SpringPanel.OnFinished onFinished;
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	// Springs the draggable panel above so that the child nearest the clip centre is centred.
	public void Recenter()
	{
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		UIPanel p = drag == null ? null : drag.panel;
		if (p == null) return;
		Transform dt = drag.transform;
		Vector4 cr = p.clipRange;
		Vector3 center = dt.TransformPoint(new Vector3(cr.x, cr.y, 0f));
		Transform closest = null;
		float min = float.MaxValue;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf) continue;
			float d = (t.position - center).sqrMagnitude;
			if (d < min) { min = d; closest = t; }
		}
		mCenteredObject = closest == null ? null : closest.gameObject;
		if (closest == null) return;
		Vector3 offset = dt.InverseTransformPoint(closest.position) - dt.InverseTransformPoint(center);
		if (drag.scale.x == 0f) offset.x = 0f;
		if (drag.scale.y == 0f) offset.y = 0f;
		offset.z = 0f;
		SpringPanel.Begin(drag.gameObject, dt.localPosition - offset, 8f).onFinished = onFinished;
	}

	void OnDragFinished()
	{
		if (enabled) Recenter();
	}
}
