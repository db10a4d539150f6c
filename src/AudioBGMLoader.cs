/*
 * Starts the assigned BGM clip through SoundManager whenever the object is enabled or Play is
 * called.
 */
using UnityEngine;

/// <summary>
/// BGMをSoundManagerへ渡す
/// </summary>
public class AudioBGMLoader : MonoBehaviour {

	public AudioClip clip;
	
	void OnEnable(){
		Singleton<SoundManager>.Instance.PlayBGM(clip, true, true);
	}
	public void Play() {
		Singleton<SoundManager>.Instance.PlayBGM(clip, true, true);
	}
}
