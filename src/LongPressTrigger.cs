using UnityEngine;

/// <summary>
/// Holding this object for pressTime seconds sends functionName (with this object) to the targets
/// and "OnLongPress"(true) to itself; releasing after that sends "OnLongPress"(false).
/// </summary>
public class LongPressTrigger : MonoBehaviour
{
	// true while any element is held down.
	public static bool isAnElementPressed;

	public GameObject[] targets = new GameObject[0];
	public string functionName = "OnLongPressWithSender";
	public float pressTime = 0.5f;

	private bool pressed;
	private bool fired;
	private float pressStart;

	void OnPress(bool isPressed)
	{
		if (isPressed) {
			if (!enabled) return;
			pressed = true;
			fired = false;
			pressStart = Time.realtimeSinceStartup;
			isAnElementPressed = true;
		} else {
			bool wasFired = fired;
			ResetPress();
			if (wasFired) SendMessage("OnLongPress", false, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Update()
	{
		if (!pressed || fired || !enabled || Time.realtimeSinceStartup - pressStart < pressTime) return;
		fired = true;
		SendMessage("OnLongPress", true, SendMessageOptions.DontRequireReceiver);
		foreach (GameObject target in targets) {
			if (target != null) target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Forgets the current press, as if released.
	/// </summary>
	public void ResetPress()
	{
		pressed = false;
		fired = false;
		isAnElementPressed = false;
	}

	/// <summary>
	/// Ends the long press that fired; a press still held fires again after pressTime.
	/// </summary>
	public void DisconnectLongPress()
	{
		fired = false;
		pressStart = Time.realtimeSinceStartup;
	}
}
