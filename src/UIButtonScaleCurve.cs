using UnityEngine;

/// <summary>
/// Scales the button towards the pressed scale while it is held, easing along the curve over
/// duration seconds, and back on release.
/// </summary>
public class UIButtonScaleCurve : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;
	public AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

	private Vector3 normal;
	private float factor;
	private bool isPressed;

	void Start()
	{
		if (tweenTarget == null) tweenTarget = transform;
		normal = tweenTarget.localScale;
	}

	void OnPress(bool isPressed)
	{
		if (enabled) this.isPressed = isPressed;
	}

	void OnDisable()
	{
		isPressed = false;
		factor = 0f;
		if (tweenTarget != null) tweenTarget.localScale = normal;
	}

	void Update()
	{
		float target = isPressed ? 1f : 0f;
		if (factor == target || tweenTarget == null) return;
		factor = Mathf.MoveTowards(factor, target, duration > 0f ? Time.deltaTime / duration : 1f);
		tweenTarget.localScale = Vector3.Scale(normal, Vector3.Lerp(Vector3.one, pressed, curve.Evaluate(factor)));
	}
}
