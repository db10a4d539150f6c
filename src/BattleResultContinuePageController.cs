using UnityEngine;

public class BattleResultContinuePageController : UIControllerBase
{
	public GameObject ContinueButton;
	public GameObject GiveUpButton;
	public UILabel MessageLabel;
	public UILabel SummonStoneLabel;

	private void Awake()
	{
		if (ContinueButton != null)
		{
			RegistUIButtonWithoutDelay(ContinueButton, "OnContinueButtonClicked", UIButtonMessage.Trigger.OnClick);
		}

		if (GiveUpButton != null)
		{
			RegistUIButtonWithoutDelay(GiveUpButton, "OnGiveUpButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
	}

	// The offer that the page's pretask (EventBattleResultContinuePagePretask) fetched: its message
	// and the summon stones held.
	private void OnEnable()
	{
		SetAtlasTexture();

		BattleContinueModel continueModel = Singleton<DataBase>.Instance.GetModel<BattleContinueModel>();
		MessageLabel.text = continueModel.message;
		SummonStoneLabel.text = string.Format("[ffd11b]{0}[-]個", continueModel.holdSummonStone);
	}

	public void OnContinueButtonClicked()
	{
		GroupConnectionTask connection = new GroupConnectionTask();
		var request = connection.AddRequestToServer<BattleSummonstoneContinueRequest, SummonstoneContinueModel>(null, false);
		request.SetBattleId(Singleton<DataBase>.Instance.GetModel<BattleResultModel>().battleId);
		request.SetOnError(OnContinueRefused);
		connection.OnSuccess = OnContinued;
		connection.Enqueue(PageSwitchManager.Effect.InPageLoading);
	}

	// A refused continue (status 1: not enough summon stones) leaves the page open with the reason.
	private void OnContinueRefused(MsgPackDataHeader header)
	{
		MessageLabel.text = header.errorMessage;
	}

	// The stones are spent: back to the battle page, whose onResume revives the party
	// (isSelectingContinue was set when the battle was lost).
	private void OnContinued()
	{
		BattleRuntimeModel.Get().useSummonstoneContinued = true;

		Singleton<PageLoader>.Instance.SetPageActive("battle_scene_pages/battle_result_continue_page", false);

		Singleton<PageSwitchManager>.Instance.SwitchPage("battle_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal);
	}

	// The lost result kept by the battle page's lose handler (in a competition, the one it handed the
	// page's pretask) goes to the result page, as the win handler sends a won one.
	public void OnGiveUpButtonClicked()
	{
		BattleResultModel resultModel = Singleton<DataBase>.Instance.GetModel<BattleResultModel>();
		resultModel.win = false;
		resultModel.useSummonstoneContinued = BattleRuntimeModel.Get().useSummonstoneContinued;

		var task = new BattleEndPreTask(resultModel);
		task.SetUnloadAssetBundleAll(false);
		task.SetUnloadTextureAll(false, false);

		Singleton<PageLoader>.Instance.SetPageActive("battle_scene_pages/battle_result_continue_page", false);

		Singleton<PageSwitchManager>.Instance
			 .SwitchPage("battle_scene_pages/quest_result_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, task, null);
	}
}
