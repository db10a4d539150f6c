using UnityEngine;

/// <summary>
/// The game's button message: sends like UIButtonMessage, but not while a page switch is running
/// (noMessage), and not again until WaitTime seconds after its last send, so a double tap acts once.
/// </summary>
public class UICustomButtonMessage : UIButtonMessage
{
	// Set by PageSwitchManager while pages change.
	public static bool noMessage;

	public float WaitTime;

	private float lastSendTime = float.MinValue;

	protected override void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) guardedSend();
	}

	protected override void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) guardedSend();
	}

	private void guardedSend()
	{
		if (noMessage || Time.realtimeSinceStartup < lastSendTime + WaitTime) return;
		lastSendTime = Time.realtimeSinceStartup;
		Send();
	}
}
