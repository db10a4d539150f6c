/*
 * Plays the assigned ENV clip through SoundManager while the object is enabled and stops it on
 * disable.
 */
using UnityEngine;

/// <summary>
/// ENVをSoundManagerへ渡す、ついで無効化される際に自動で止められるようにする
/// </summary>
public class AudioENVLoader : MonoBehaviour {

	public AudioClip clip;

	void OnEnable(){
		Singleton<SoundManager>.Instance.PlayENV(clip);
	}

	void OnDisable(){
		Singleton<SoundManager>.Instance.StopENV(clip);
	}
}
