// Stand-in for the Everyplay recorder plug-in: this device records nothing, and its sharing view closes at once.
public static class Everyplay
{
	public delegate void WasClosedDelegate();

	public static event WasClosedDelegate WasClosed;

	public static bool IsRecordingSupported() { return false; }

	public static bool IsRecording() { return false; }

	public static void StartRecording() { }

	public static void StopRecording() { }

	public static void PauseRecording() { }

	public static void ShowSharingModal()
	{
		if (WasClosed != null) WasClosed();
	}
}
