/*
 * Holds one pooled damage text: its root, label and sprite widgets, plus the timing, position,
 * offset, fade and scale values that DamageText animates.
 */
using UnityEngine;

public class DamageTextEntry {
	public Vector3 position = Vector3.zero;
	public float time;
	public float stay;
	public float offset;
	public float alphaScale = 1f;
	public float textScale = 1f;
	public float val;

	public InvisibleUIWidget invisibleRoot;
	public Transform parent;
	public GameObject root;
	public UILabel label;
	public InvisibleUIWidget invisibleSprite;
	public UISprite sprite;
	// DamageText
	public DamageText owner;

	/// <summary>
	/// The moment the entry starts rising and fading: the time it was handed out plus its stay
	/// duration.
	/// </summary>
	public float movementStart
	{
		get
		{
			return time + stay;
		}
	}
}
