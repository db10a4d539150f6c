using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action after a delay or a number of frames on its own persistent object.
/// </summary>
public class CoroutineUtility : Singleton<CoroutineUtility>
{
	public Coroutine WaitAndExecute(float seconds, Action action)
	{
		return StartCoroutine(waitAndExecute(seconds, action));
	}

	public Coroutine WaitFramesAndExecute(int frames, Action action)
	{
		return StartCoroutine(waitFramesAndExecute(frames, action));
	}

	public Coroutine WaitOneFrame(Action action)
	{
		return WaitFramesAndExecute(1, action);
	}

	// Counts real time, so a paused time scale does not hold the action back.
	public Coroutine WaitIgnoreTimeScaleAndExecute(float seconds, Action action)
	{
		return StartCoroutine(waitIgnoreTimeScaleAndExecute(seconds, action));
	}

	IEnumerator waitAndExecute(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);
		action();
	}

	IEnumerator waitFramesAndExecute(int frames, Action action)
	{
		for (int i = 0; i < frames; i++) yield return null;
		action();
	}

	IEnumerator waitIgnoreTimeScaleAndExecute(float seconds, Action action)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end) yield return null;
		action();
	}
}
