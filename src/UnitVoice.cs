/*
 * All voices share one AudioSource, so each Play swaps the clip and cuts off any voice still
 * playing. The volume is read again on every play.
 */
using UnityEngine;

/// <summary>
/// ユニットのボイス（掛け声）。ボイス音量で自分の AudioSource から鳴らす
/// </summary>
public class UnitVoice : MonoBehaviour
{
	public AudioClip damageVoice;
	public AudioClip dieVoice;
	public AudioClip ultraSkillVoice;
	public AudioClip[] winVoices;

	private AudioSource source
	{
		get
		{
			var audioSource = GetComponent<AudioSource>();
			// Adds an AudioSource when none exists, so the first access creates it and later ones
			// reuse it. StopWinVoice and IsPlaying can create it too.
			return audioSource != null ? audioSource : gameObject.AddComponent<AudioSource>();
		}
	}

	private void Play(AudioClip clip)
	{
		if (clip == null) return;
		var audioSource = source;
		audioSource.clip = clip;
		audioSource.volume = Singleton<SoundManager>.Instance.VOLUME.VOICE;
		audioSource.Play();
	}

	public void PlayDamageVoice()
	{
		Play(damageVoice);
	}

	public void PlayDieVoice()
	{
		Play(dieVoice);
	}

	public void PlayUltraSkillVoice()
	{
		Play(ultraSkillVoice);
	}

	public void PlayWinVoice()
	{
		if (winVoices == null || winVoices.Length == 0) return;
		// Random.Range with ints excludes its maximum, so with 3 clips the index is 0, 1 or 2.
		Play(winVoices[Random.Range(0, winVoices.Length)]);
	}

	public void StopWinVoice()
	{
		// Stops whatever clip is playing, not only a win voice.
		source.Stop();
	}

	public bool IsPlaying()
	{
		return source.isPlaying;
	}

	public void PrepareApply()
	{
		gameObject.SetActive(true);
	}
}
