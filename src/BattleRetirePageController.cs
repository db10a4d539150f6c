/*
 * Runs a three-step retire dialog over a battle. Enabling the panel resets it to the confirm step,
 * replays a scale-in tween and routes UI input to the popup layer. Each OK press moves confirm to
 * warning to commit, and ApplyButtonActivity and ApplyRetireText then redraw the buttons and
 * message from the shared state field. Cancel in the first two steps hides the panel, restores the
 * input layers, resumes time and returns to the battle page. Only the commit step shows Home,
 * which records a lost battle result, marks the battle retired and loads the home scene.
 */
using UnityEngine;

public class BattleRetirePageController : UIControllerBase
{
	public enum RetireState
	{
		STATE_CONFIRM = 0,
		STATE_WARNING,
		STATE_COMMIT,
	}


	public Camera NGUICamera;

	public GameObject OKButton;
	public GameObject CancelButton;
	public GameObject HomeButton;

	public UILabel RetireTextLabel;

	public GameObject PopUpPanel;

	public RetireState state;



	public string RetireConfirmText;

	public string RetireWarningText;

	public string RetireCommitText;



	/// <summary>
	/// When the tutorial does not allow Home, the button is unregistered and greyed so it cannot be
	/// used; otherwise it is wired. Buttons left unassigned are skipped here.
	/// </summary>
	void Awake() {
		if (HomeButton != null) {
			if (!TutorialManager.CanOpenHome()) {
				UnregistUIButton(HomeButton);
				HomeButton.GetComponentInChildren<UISprite>().color = Color.gray;
			} else {
				RegistUIButtonWithoutDelay(HomeButton, "OnHomeButtonClicked");
			}
		}

		if (OKButton != null) {
			RegistUIButtonWithoutDelay(OKButton, "OnOKButtonClicked");
		}
		if (CancelButton != null) {
			RegistUIButtonWithoutDelay(CancelButton, "OnCancelButtonClicked");
		}
	}

	void OnEnable() {
		state = RetireState.STATE_CONFIRM;
		ApplyButtonActivity();
		ApplyRetireText();

		// Turning the panel off and then on makes its enable callbacks run again even if it was
		// already active.
		PopUpPanel.SetActive(false);
		PopUpPanel.SetActive(true);
		if (NGUICamera != null) {
			// Shifting 1 by the layer index gives a single-bit mask, so only objects on the popup
			// layer get input while the dialog is open.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}


		TweenScale tweenScale = this.PopUpPanel.GetComponent<TweenScale>();

		// The curve is read before Begin and set again on the returned tween, so the curve
		// configured on the component is kept.
		AnimationCurve curve = tweenScale.animationCurve;

		tweenScale = TweenScale.Begin(this.PopUpPanel, tweenScale.duration, tweenScale.to);

		tweenScale.animationCurve = curve;
		tweenScale.from = Vector3.zero;
		// The panel grows from zero to its configured scale even while game time is stopped.
		tweenScale.ignoreTimeScale = true;
		tweenScale.Play();
	}

	void OnDisable() {
		// Resets the step and gives input back to the Default layer, so the next opening starts at
		// confirm.
		state = RetireState.STATE_CONFIRM;
		PopUpPanel.SetActive(false);

		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
	}

	public  void ShowPopUpPanel() {
		// Runs the enable setup directly without toggling the component.
		OnEnable();
	}

    public void UnShowPopUpPanel()
    {
		OnDisable();
    }


	public void OnHomeButtonClicked() {
		if (NGUICamera != null) {
			// Blocks all input on this camera while the scene switch runs.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}

		//---------------------	ライブ配信終了

		Singleton<EveryplayManager>.Instance.Dispose();

		Singleton<TimeManager>.Instance.SetTimeScale(1.0f);
		Singleton<TimeManager>.Instance.Resume();


		var commonPretask = new CommonPretaskProxy();

		var result = ScriptableObject.CreateInstance<BattleResultModel>();

		var battleData = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();

		// Without battle data, the result carries only win = false. The unitStatus array is sized
		// to the party, but this code leaves its entries empty. Competition and joint distances
		// are recorded as 0.
		if (battleData!=null){
			result.battleId = battleData.battleId;
			result.questId = battleData.questId;
			result.questStepId = battleData.questStepId;
			result.massId = battleData.massId;
			result.partyDataId = battleData.partyDataId;
			result.unitGainExp = battleData.unitGainExp;
			result.strengthenPoint = battleData.strengthenPoint;
			result.unitStatus = new PartyUnitStatusModel[battleData.partyUnit.Length];

			if ((BattleType)battleData.battleType==BattleType.DAY_QUEST){
				result.dayQuestId = battleData.dayQuestId;
				result.dayQuestDifficulty = battleData.dayQuestDifficulty;
			}else if ((BattleType)battleData.battleType==BattleType.COMPETITION){
				result.competitionQuestId = battleData.competitionQuestId;
				result.competitionDistance = 0;
			}else if ((BattleType)battleData.battleType==BattleType.JOINT){
				result.jointQuestId = battleData.jointQuestId;
				result.jointDistance = 0;
			}


		}

		result.win = false;

		// The pretasks are added in order: the battle-end result first, then the home page and
		// footer.
		commonPretask.AddPreTask(new BattleEndPreTask(result));
		commonPretask.AddPreTask(new HomePagePretask(true));
		commonPretask.AddPreTask(new FooterMenuPagePretask(true));

		GameObject battle_page = GameObject.Find("/battle_scene/battle_page");
		if (battle_page!=null){
			BattleMainPage battleMainPage = battle_page.GetComponent<BattleMainPage>();

			if (battleMainPage!=null){
				// The retired flag is set before the battle page is deactivated.
				battleMainPage.battleContext.isRetired = true;
			}

			battle_page.SetActive(false);
		}


		Singleton<SoundManager>.Instance.StopAllSound(false);


		Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "home_page", PageSwitchManager.Effect.Loading, commonPretask);
	}

	/// <summary>
	/// At commit, OK leaves the state unchanged and only redraws the dialog.
	/// </summary>
	public void OnOKButtonClicked() {

		if (this.state == RetireState.STATE_CONFIRM) {
			this.state = RetireState.STATE_WARNING;
		} else if (this.state == RetireState.STATE_WARNING) {
			this.state = RetireState.STATE_COMMIT;
		}
		ApplyButtonActivity();
		ApplyRetireText();
	}

	public void OnCancelButtonClicked() {

		switch (this.state) {
		case RetireState.STATE_CONFIRM:
		case RetireState.STATE_WARNING:
			PopUpPanel.SetActive(false);

			if (NGUICamera != null) {
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
			}

			// Gives input back to the battle UI camera on the 2D GUI layer.
			GameObject.FindGameObjectWithTag("BattleUICamera").GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DGUI;

			Singleton<TimeManager>.Instance.Resume();

			Singleton<PageSwitchManager>.Instance.SwitchPage("battle_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal, null, null);


			break;

		// At commit, Cancel is hidden, so this step only redraws the dialog.
		case RetireState.STATE_COMMIT:

			break;
		}

		ApplyButtonActivity();
		ApplyRetireText();

	}

	public void ApplyRetireText() {
		switch (state) {
		case RetireState.STATE_CONFIRM:
			RetireTextLabel.text = RetireConfirmText;
			break;
		case RetireState.STATE_WARNING:
			// The warning text comes from BattleSelectedModel's battle type. Competition and joint
			// battles get fixed messages, and other types use RetireWarningText.
			BattleSelectedModel battleSelectedModel = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
			if ((BattleType)battleSelectedModel.battleType == BattleType.COMPETITION) {
				RetireTextLabel.text = "競争をリタイアすると、\n到達した距離や報酬は[FF0000]全て無効[-]になります。\n本当にリタイアしますか？";
			} else if ((BattleType)battleSelectedModel.battleType == BattleType.JOINT) {
				RetireTextLabel.text = "共闘をリタイアすると、\n到達した距離や報酬は[FF0000]全て無効[-]になります。\n本当にリタイアしますか？";
			} else {
				RetireTextLabel.text = RetireWarningText;
			}
			break;
		case RetireState.STATE_COMMIT:
			RetireTextLabel.text = RetireCommitText;
			break;
		}
	}

	/// <summary>
	/// The confirm and warning steps show OK and Cancel, and the commit step shows only Home.
	/// </summary>
	public void ApplyButtonActivity() {
		switch (state) {
		case RetireState.STATE_CONFIRM:
			OKButton.SetActive(true);
			CancelButton.SetActive(true);
			HomeButton.SetActive(false);
			break;
		case RetireState.STATE_WARNING:
			OKButton.SetActive(true);
			CancelButton.SetActive(true);
			HomeButton.SetActive(false);
			break;

		case RetireState.STATE_COMMIT:
			OKButton.SetActive(false);
			CancelButton.SetActive(false);
			HomeButton.SetActive(true);
			break;
		}
	}
}
