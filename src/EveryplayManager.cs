using System;
using UnityEngine;

/// <summary>
/// Battle video recording through Everyplay. A battle may record when the pretask enabled it and
/// the player turned recording on from the loading screen.
/// </summary>
public class EveryplayManager : Singleton<EveryplayManager>
{
	private bool enableMode;
	private bool recordingEnabled;
	private Action onShareClosed;

	public void SetEnableMode(bool enable) { enableMode = enable; }
	public bool GetEnableMode() { return enableMode; }
	public void SetRecordingEnabled(bool enable) { recordingEnabled = enable; }
	public bool GetRecordingEnabled() { return recordingEnabled; }

	public bool IsRecordingSurpported()
	{
		return Everyplay.IsRecordingSupported();
	}

	public bool IsRecording()
	{
		return Everyplay.IsRecording();
	}

	public void StartRecording()
	{
		if (enableMode && recordingEnabled && IsRecordingSurpported() && !IsRecording()) Everyplay.StartRecording();
	}

	public void StopRecording()
	{
		if (IsRecording()) Everyplay.StopRecording();
	}

	// Kept for a continue, which starts recording again.
	public void PauseRecording()
	{
		if (IsRecording()) Everyplay.PauseRecording();
	}

	// Shows the sharing view; onClosed runs once it is closed.
	public void ShareVideo(Action onClosed)
	{
		onShareClosed = onClosed;
		Everyplay.WasClosed += wasClosed;
		Everyplay.ShowSharingModal();
	}

	void wasClosed()
	{
		Everyplay.WasClosed -= wasClosed;
		if (onShareClosed != null) onShareClosed();
	}

	// Ends the recording session of this battle.
	public void Dispose()
	{
		StopRecording();
		Everyplay.WasClosed -= wasClosed;
		onShareClosed = null;
		recordingEnabled = false;
	}
}
