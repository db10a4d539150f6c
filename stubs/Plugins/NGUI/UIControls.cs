// Stand-in for NGUI's controls (UIButton, UIButtonMessage, UIToggle, UISlider, UIScrollBar, UIInput, UIPopupList) and EventDelegate.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public static void Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return;
		if (list.Exists(d => d.mCallback == callback)) return;
		list.Add(new EventDelegate(callback));
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
			if (d.mCallback != null) d.mCallback();
	}
}

public class UIButton : MonoBehaviour
{
	public Color defaultColor = Color.white;
	public Color disabledColor = Color.grey;
	bool mEnabled = true;

	// With a collider, being enabled is the collider's state (no collider, no clicks).
	public bool isEnabled
	{
		get { Collider c = GetComponent<Collider>(); return c != null ? c.enabled : mEnabled; }
		set
		{
			mEnabled = value;
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
			UpdateColor(value, false);
		}
	}

	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		Color c = shouldBeEnabled ? defaultColor : disabledColor;
		TweenColor tc = TweenColor.Begin(gameObject, 0.2f, c);
		if (!immediate) return;
		tc.color = c;
		tc.enabled = false;
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	/// <summary>
	/// The OnMouseOver, OnMouseOut and OnDoubleClick triggers never send in this stub, which reacts
	/// only to press and click; NGUI's UIButtonMessage also sends on hover and double-click.
	/// </summary>
	protected virtual void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	protected virtual void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}

	// Sends functionName, with this button's object, to the target (this object when none is set).
	protected void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIToggle : MonoBehaviour
{
	public bool startsActive;
	bool? mValue;

	/// <summary>
	/// Setting the value only stores it here; NGUI's UIToggle also runs its onChange callbacks when
	/// the value changes.
	/// </summary>
	public bool value { get { return mValue ?? startsActive; } set { mValue = value; } }
}

public class UISlider : MonoBehaviour
{
	[SerializeField] float mValue = 1f;

	/// <summary>
	/// The value is only clamped and stored here, with no onChange list; NGUI's UISlider runs its
	/// onChange callbacks when the value changes.
	/// </summary>
	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UIScrollBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public float barSize = 1f;
	[SerializeField] float mValue;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIInput : MonoBehaviour
{
	public string defaultText = "";
}

public class UIPopupList : MonoBehaviour
{
	// The list whose onChange is running.
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			UIPopupList old = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = old;
		}
	}
}
