/*
 * Pauses and resumes Unity time, remembering the scale to restore; Start must run before these
 * calls to capture the default fixedDeltaTime.
 */
using UnityEngine;

//APIで提供すると使い辛いので直接行じる部分として提供
public class TimeManager : Singleton<TimeManager>
{
	public float TimeScale;
	public float OverridedTimeScale;
	public float DefaultfixedDeltaTime;
	public bool IsStop;

	public TimeManager(){
	}

	// Use this for initialization
	void Start () {
		DefaultfixedDeltaTime = Time.fixedDeltaTime;
	}
	
	public void SetTimeScale(float timeScale) {
		if (IsStop) {
			// While stopped, the new scale waits for Resume: Stop at 0.5, SetTimeScale(2), then
			// Resume gives 2.
			OverridedTimeScale = timeScale;
		} else {
			TimeScale = timeScale;
			ApplyTimeScale();
		}
	}

	public void Stop() {
		if (IsStop) {
			return;
		}

		IsStop = true;
		OverridedTimeScale = Time.timeScale;
		TimeScale = 0;
		ApplyTimeScale();
	}

	public void Resume() {
		if (!IsStop) {
			return;
		}

		IsStop = false;
		TimeScale = OverridedTimeScale;
		ApplyTimeScale();
	}

	private void ApplyTimeScale() {
		Time.timeScale = TimeScale;
		// At scale 0 the default step is kept instead of multiplying it to zero.
		Time.fixedDeltaTime = (TimeScale == 0) ? DefaultfixedDeltaTime : DefaultfixedDeltaTime * TimeScale;
	}
}
