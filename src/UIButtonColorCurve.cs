using UnityEngine;

/// <summary>
/// Tints the button's widgets towards the pressed colour while it is held, easing along the curve
/// over duration seconds, and back on release.
/// </summary>
public class UIButtonColorCurve : MonoBehaviour
{
	public Color pressed = new Color(0.7f, 0.7f, 0.7f, 1f);
	public float duration = 0.2f;
	public AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

	private UIWidget[] widgets;
	private Color[] normal;
	private float factor;
	private bool isPressed;

	void Start()
	{
		widgets = GetComponentsInChildren<UIWidget>(true);
		normal = new Color[widgets.Length];
		for (int i = 0; i < widgets.Length; i++) normal[i] = widgets[i].color;
	}

	void OnPress(bool isPressed)
	{
		if (enabled) this.isPressed = isPressed;
	}

	// Released when turned off, so a button disabled while held does not stay tinted.
	void OnDisable()
	{
		isPressed = false;
		factor = 0f;
		apply();
	}

	void Update()
	{
		float target = isPressed ? 1f : 0f;
		if (factor == target) return;
		factor = Mathf.MoveTowards(factor, target, duration > 0f ? Time.deltaTime / duration : 1f);
		apply();
	}

	private void apply()
	{
		if (widgets == null) return;
		float t = curve.Evaluate(factor);
		for (int i = 0; i < widgets.Length; i++) {
			if (widgets[i] != null) widgets[i].color = Color.Lerp(normal[i], pressed, t);
		}
	}
}
