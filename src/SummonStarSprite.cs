using System.Collections;
using UnityEngine;

/// <summary>
/// A rarity star of the summon result: hidden, then shown after a number of frames, so a row of
/// stars appears one after another.
/// </summary>
public class SummonStarSprite : MonoBehaviour
{
	public void Show(int delayFrames)
	{
		setVisible(false);
		StartCoroutine(showAfter(delayFrames));
	}

	private IEnumerator showAfter(int frames)
	{
		for (int i = 0; i < frames; i++) yield return null;
		setVisible(true);
		Animation anim = GetComponent<Animation>();
		if (anim != null) anim.Play();
	}

	private void setVisible(bool visible)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true)) r.enabled = visible;
	}
}
