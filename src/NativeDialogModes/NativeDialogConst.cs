/// <summary>
/// Callback signatures for recording readiness, start and stop, plus an enum of native dialog
/// modes.
/// </summary>
public delegate void ReadyForRecordingCallback(bool enabled);
public delegate void RecordingStartedCallback();
public delegate void RecordingStoppedCallback();

namespace NativeDialogModes
{
	public enum eModes{
		WEBVIEW_DIALOG_MODE = 0,
		FAST_APP_SWITCH_SHARE_DIALOG = 1,
	};

}
