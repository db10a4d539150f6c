using UnityEngine;

/// <summary>
/// Plays the button's tap sound at the volume it was given when the button is clicked.
/// </summary>
public class CustomUIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;
	public float volume = 1f;

	void OnClick()
	{
		if (!enabled || audioClip == null) return;
		AudioSource source = GetComponent<AudioSource>();
		if (source == null) source = gameObject.AddComponent<AudioSource>();
		source.PlayOneShot(audioClip, volume);
	}
}
