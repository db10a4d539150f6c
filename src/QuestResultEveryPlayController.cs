/*
 * Offers to share the recorded video and advances once the share view closes; the step is skipped
 * when recording is disabled.
 */
using UnityEngine;


public class QuestResultEveryPlayController : QuestResultStepController
{
	void Start () {
		Singleton<EveryplayManager>.Instance.ShareVideo(EveryplayWasClosed);
	}

	public override bool IsSkip()
	{
		bool isSkip = !Singleton<EveryplayManager>.Instance.GetRecordingEnabled();
		// When the step is shown, the quick-skip state is cleared.
		if (!isSkip)
			resultPageController.SendMessage("SetQuickSkipState", false, SendMessageOptions.DontRequireReceiver );

		return isSkip;
	}

	/// <summary>
	/// Clicks are ignored; only closing the share view advances.
	/// </summary>
	public override void OnClick()
	{

	}

	public void EveryplayWasClosed()
	{
		Singleton<EveryplayManager>.Instance.Dispose();
		GoNext();
	}
}
