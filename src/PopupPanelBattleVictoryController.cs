/*
 * Shows a battle-victory popup. During tutorial battles three to six, its OK button sends the
 * matching tutorial end status and then loads the area page. Enabling the popup stops battle
 * input, and OK hides the window. Outside those tutorial battles, OK does nothing more.
 */
using UnityEngine;

public class PopupPanelBattleVictoryController : UIControllerBase
{
	/// <summary>
	/// PopupのOKボタンGameObject
	/// </summary>
	public GameObject PopupOKButton;

	/// <summary>
	/// PopupウィンドウGameObject
	/// </summary>
	public GameObject PopupWindow;


	void Awake() {
		//OKボタンにボタンイベント登録
		Debug.Log("Awake PopupPanelBattleVictoryController");

		if (PopupOKButton != null) {
			RegistUIButton(PopupOKButton, "OnPopupOKButtonClicked");
		}
	}

	void OnEnable() {
		Debug.Log("OnEnable PopupPanelBattleVictoryController");

		// Shifting 1 by LAYER_NONE sets the battle UI camera's mask so battle UI stops taking
		// input behind the popup.
		GameObject.FindGameObjectWithTag("BattleUICamera").GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
	}

	//--------------------------	「OK」ボタンをクリックしたときのイベント
	public void OnPopupOKButtonClicked(){

		PopupWindow.SetActive(false);

		// The checks run in order and at most one branch sends a request. Each branch passes the
		// request to StartConnection with OnSetTutorialStatusFinish as its completion callback.
		if (TutorialManager.IsThirdBattle()){
			TutorialManager.SetTutorialStatus( TutorialManager.TutorialStatus.ThirdBattleEnd , delegate ( APIRequestBase api ){
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api, OnSetTutorialStatusFinish, PageSwitchManager.Effect.None);
			});
		}else if (TutorialManager.IsFourthBattle()){
			TutorialManager.SetTutorialStatus( TutorialManager.TutorialStatus.FourthBattleEnd , delegate ( APIRequestBase api ){
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api, OnSetTutorialStatusFinish, PageSwitchManager.Effect.None);
			});
		}else if (TutorialManager.IsFifthBattle()){
			TutorialManager.SetTutorialStatus( TutorialManager.TutorialStatus.FifthBattleEnd , delegate ( APIRequestBase api ){
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api, OnSetTutorialStatusFinish, PageSwitchManager.Effect.None);
			});
		}else if (TutorialManager.IsSixthBattle()){
			TutorialManager.SetTutorialStatus( TutorialManager.TutorialStatus.SixthBattleEnd , delegate ( APIRequestBase api ){
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api, OnSetTutorialStatusFinish, PageSwitchManager.Effect.None);
			});
		}

	}


	private void OnSetTutorialStatusFinish(){

		// Runs only after the tutorial status request finishes, then switches to main_scene's
		// area_page with a loading effect.
		Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "area_page", PageSwitchManager.Effect.Loading, new AreaPagePretask(1,1,false));

	}

}
