using System;
using UnityEngine;

/// <summary>
/// Types a label's text out a few characters per second; NGUI colour tags ("[ff0000]", "[-]")
/// appear whole. When all is shown it calls its callback and removes itself, so a page can tell
/// from its presence that the line is still typing.
/// </summary>
public class CustomTypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 40;

	private Action onFinished;
	private UILabel label;
	private string fullText;
	private string written;
	private float shown;

	/// <summary>
	/// Starts typing the label on go with its current text.
	/// </summary>
	public static CustomTypewriterEffect AddTypewriterEffect(GameObject go, int charsPerSecond, Action onFinished = null)
	{
		CustomTypewriterEffect effect = go.AddComponent<CustomTypewriterEffect>();
		effect.charsPerSecond = charsPerSecond;
		effect.onFinished = onFinished;
		return effect;
	}

	// The text is taken on the first frame, after the page has finished setting it.
	void Start()
	{
		label = GetComponent<UILabel>();
		if (label == null) { Destroy(this); return; }
		fullText = label.text ?? string.Empty;
		label.text = written = string.Empty;
	}

	void Update()
	{
		// A page that finishes the line writes it whole (and removes this): the typing stops there.
		if (label == null || label.text != written) return;
		shown += Mathf.Max(1, charsPerSecond) * Time.deltaTime;
		// Walks the text: tags cost nothing and come whole, other characters count against shown.
		int visible = (int)shown, i = 0, end;
		while (i < fullText.Length) {
			if (fullText[i] == '[' && (end = fullText.IndexOf(']', i)) > i && end - i <= 7) { i = end + 1; continue; }
			if (visible == 0) break;
			visible--;
			i++;
		}
		label.text = written = fullText.Substring(0, i);
		if (i < fullText.Length) return;
		if (onFinished != null) onFinished();
		Destroy(this);
	}
}
