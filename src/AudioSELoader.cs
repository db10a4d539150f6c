using UnityEngine;

/// <summary>
/// SEをSoundManagerへ渡す: plays its clip each time the object becomes active.
/// </summary>
public class AudioSELoader : MonoBehaviour
{
	public AudioClip clip;
	public float volume = 1f;
	public bool loop;

	void OnEnable()
	{
		Singleton<SoundManager>.Instance.PlaySE(clip, volume, false, loop);
	}
}
