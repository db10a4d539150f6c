/*
 * Sets a 60 fps target and resets all sound pitch on pause or resume.
 */
using UnityEngine;

public class CommonScene : MonoBehaviour
{
	private void Awake ()
	{
		Application.targetFrameRate = 60;
	}

	void OnApplicationPause( bool pauseStatus ) {
		Singleton<SoundManager>.Instance.ResetPitchAllSound();
	}
}
