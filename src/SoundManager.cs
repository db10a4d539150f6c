/*
 * Keeps one AudioSource for BGM, one per ambient clip, and a growing pool for SE and voice, all
 * added to this object. Awake must run before any other call, since it creates the BGM source and
 * fills SE in the same order as SE_list, which GetSE relies on. Setting VOLUME retunes the BGM and
 * ambient sources at once; SE and voice take the new setting only when next played.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays BGM, ambient (ENV), SE and voice through AudioSources on its own object. Volumes start
/// from the settings saved in PlayerPrefs; the built-in SEs come from Resources "Sound/SE/".
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	public List<string> SE_list = new List<string>() { "push01", "push02", "close01", "cancel01", "error01", "count01", "start01", "stamp01" };
	/// <summary>
	/// Clips sit at the same index as their names in SE_list; a name with no resource still adds a
	/// null, so the two lists stay aligned.
	/// </summary>
	public List<AudioClip> SE = new List<AudioClip>();

	private SoundVolume volume;
	private AudioSource bgmSource;
	/// <summary>
	/// Keyed by clip, so playing the same ambient clip again restarts it on its own source.
	/// </summary>
	private Dictionary<AudioClip, AudioSource> envSources = new Dictionary<AudioClip, AudioSource>();
	private List<AudioSource> seSources = new List<AudioSource>();

	public SoundVolume VOLUME
	{
		get { return volume; }
		set
		{
			volume = value;
			bgmSource.volume = volume.BGM;
			foreach (AudioSource env in envSources.Values) env.volume = volume.ENV;
		}
	}

	void Awake()
	{
		volume = new SoundVolume();
		volume.BGM = PlayerPrefs.GetFloat("bgm_value", 0.7f);
		volume.SE = PlayerPrefs.GetFloat("se_value", 0.8f);
		volume.VOICE = PlayerPrefs.GetFloat("voice_value", 1f);
		bgmSource = gameObject.AddComponent<AudioSource>();
		foreach (string name in SE_list)
		{
			SE.Add(Resources.Load("Sound/SE/" + name, typeof(AudioClip)) as AudioClip);
		}
	}

	public AudioClip GetSE(string name)
	{
		int index = SE_list.IndexOf(name);
		return index >= 0 ? SE[index] : null;
	}

	// sameContinue: the clip already playing goes on instead of starting over.
	public void PlayBGM(AudioClip clip, bool loop, bool sameContinue = false)
	{
		if (sameContinue && bgmSource.clip == clip && bgmSource.isPlaying) return;
		// This ends a running fade-out, which would otherwise keep lowering and then stop the new
		// track; the volume is reset below because the fade lowered it.
		StopAllCoroutines();
		bgmSource.clip = clip;
		bgmSource.loop = loop;
		bgmSource.volume = volume.BGM;
		bgmSource.Play();
	}

	public void PlayBGM(string name, bool loop)
	{
		PlayBGM(AssetbundleListModel.getAssetBundle<AudioClip>("bgm", name), loop);
	}

	public void StopBGM(bool fadeOut)
	{
		if (fadeOut) StartCoroutine(fadeOutBGM());
		else bgmSource.Stop();
	}

	IEnumerator fadeOutBGM()
	{
		// Volume drops by one per second, so a BGM volume of 0.7 fades out in about 0.7 seconds.
		while (bgmSource.volume > 0f)
		{
			bgmSource.volume -= Time.deltaTime;
			yield return null;
		}
		bgmSource.Stop();
	}

	public void PlayENV(AudioClip clip)
	{
		AudioSource env;
		if (!envSources.TryGetValue(clip, out env))
		{
			env = gameObject.AddComponent<AudioSource>();
			envSources[clip] = env;
		}
		env.clip = clip;
		env.loop = true;
		env.volume = volume.ENV;
		env.Play();
	}

	public void StopENV(AudioClip clip)
	{
		AudioSource env;
		if (envSources.TryGetValue(clip, out env)) env.Stop();
	}

	// scale is multiplied by the SE or voice volume setting.
	public void PlaySE(AudioClip clip, float scale = 1f, bool isVoice = false, bool loop = false)
	{
		// The first idle source is reused; the pool grows to the most sounds played at once and
		// never shrinks.
		AudioSource source = seSources.Find(s => !s.isPlaying);
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
			seSources.Add(source);
		}
		source.clip = clip;
		source.loop = loop;
		// For example, scale 0.5 with an SE volume of 0.8 plays at 0.4.
		source.volume = scale * (isVoice ? volume.VOICE : volume.SE);
		source.Play();
	}

	public void PlaySE(string name)
	{
		PlaySE(GetSE(name));
	}

	public void StopSE()
	{
		foreach (AudioSource source in seSources) source.Stop();
	}

	public void StopAllSound(bool fadeOut)
	{
		StopBGM(fadeOut);
		foreach (AudioSource env in envSources.Values) env.Stop();
		StopSE();
	}

	// Back to normal speed, e.g. after the app was paused in a slowed battle.
	public void ResetPitchAllSound()
	{
		bgmSource.pitch = 1f;
		foreach (AudioSource env in envSources.Values) env.pitch = 1f;
		foreach (AudioSource source in seSources) source.pitch = 1f;
	}
}
