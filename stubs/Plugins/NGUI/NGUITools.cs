// Stand-in for NGUI's helpers (NGUITools, NGUIMath).
using System;
using UnityEngine;

public static class NGUITools
{
	// The device clipboard.
	public static string clipboard
	{
		get { return GUIUtility.systemCopyBuffer; }
		set { GUIUtility.systemCopyBuffer = value; }
	}

	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null) Attach(go, parent);
		return go;
	}

	// A copy of prefab under parent, at its origin, in its layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null) Attach(go, parent);
		return go;
	}

	static void Attach(GameObject go, GameObject parent)
	{
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	// A new child carrying widget T, drawn above the widgets already under go.
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = 0;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Math.Max(depth, w.depth + 1);
		GameObject child = AddChild(go);
		child.name = typeof(T).Name.Replace("UI", "");
		T widget = child.AddComponent<T>();
		widget.depth = depth;
		widget.panel = FindInParents<UIPanel>(child);
		return widget;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.gameObject.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	// Widgets under go look up their panel again.
	public static void MarkParentAsChanged(GameObject go)
	{
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>()) w.panel = FindInParents<UIPanel>(w.gameObject);
	}

	// "rrggbb" at offset.
	public static Color ParseColor(string text, int offset)
	{
		int r = Convert.ToInt32(text.Substring(offset, 2), 16);
		int g = Convert.ToInt32(text.Substring(offset + 2, 2), 16);
		int b = Convert.ToInt32(text.Substring(offset + 4, 2), 16);
		return new Color(r / 255f, g / 255f, b / 255f);
	}
}

public static class NGUIMath
{
	public static int RepeatIndex(int val, int max)
	{
		if (max < 1) return 0;
		while (val < 0) val += max;
		while (val >= max) val -= max;
		return val;
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float t = 0.001f * strength;
		for (int i = 0; i < ms; ++i) from = Vector3.Lerp(from, to, t);
		return from;
	}

	// Bounds of the widgets under root, in root's space.
	public static Bounds CalculateRelativeWidgetBounds(Transform root)
	{
		UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
		{
			foreach (Vector3 c in w.localCorners)
			{
				Vector3 v = root.InverseTransformPoint(w.transform.TransformPoint(c));
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
		}
		Bounds b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}
}
