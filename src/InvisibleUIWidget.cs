using UnityEngine;

/// <summary>
/// Hides this object's widgets by shrinking it to invisibleScale instead of deactivating it, so
/// its scripts and tweens keep running; Visible gives back the scale it had.
/// </summary>
public class InvisibleUIWidget : MonoBehaviour
{
	public float invisibleScale = 1e-4f;

	private bool mVisible = true;
	private Vector3 visibleScale = Vector3.one;

	public bool visible { get { return mVisible; } }

	public void Visible()
	{
		if (mVisible) return;
		mVisible = true;
		transform.localScale = visibleScale;
	}

	public void Invisible()
	{
		if (!mVisible) return;
		mVisible = false;
		visibleScale = transform.localScale;
		transform.localScale = Vector3.one * invisibleScale;
	}
}
