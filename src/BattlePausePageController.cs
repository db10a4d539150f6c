/*
 * Pause overlay for a battle. When enabled it stops the battle UI camera from taking input and
 * shows the elapsed battle time read from the main battle page. Back gives input to the 2D GUI
 * layer again, resumes time, hides this page and switches to the battle page. Retire hides it and
 * loads the retire page on top, unless the tutorial forbids retiring.
 */
using UnityEngine;

public class BattlePausePageController : UIControllerBase
{
	public Camera NGUICamera;
	
	public GameObject BackButton;
	public GameObject RetireButton;
	public UILabel TimeLabel;

	private void Awake()
	{
		if (BackButton != null)
		{
			RegistUIButtonWithoutDelay(BackButton, "OnBackButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		
		if (RetireButton != null)
		{
			RegistUIButtonWithoutDelay(RetireButton, "OnRetireButtonClicked", UIButtonMessage.Trigger.OnClick);
			
			if (TutorialManager.CanRetireBattle() == false)
			{
				// Graying is only visual: the button is still registered, so OnRetireButtonClicked
				// checks the same condition again.
				RetireButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
		}
	}
	
	
	private void OnEnable()
	{
		SetAtlasTexture();
		
		GameObject BattleUI = GameObject.FindGameObjectWithTag("BattleUICamera");
		// Pointing the mask at the none layer keeps taps from reaching the battle behind the pause
		// page.
		BattleUI.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_NONE;
		
		BattleMainPage battleMain = Singleton<PageLoader>.Instance.GetPage("battle_page") as BattleMainPage;
		if (battleMain != null)
		{
			var time = battleMain.battleContext.BattleTime;
			// The float is cast to int before the division, so 125.5 seconds gives 2 and 5.5,
			// shown as "002:05.50".
			TimeLabel.text = string.Format("{0:000}:{1:00.00}", (int)time / 60, time % 60);
		}
	}

	private void OnDisable()
	{
	}

	public void ShowPopUpPanel()
	{
		OnEnable();
	}

	public void UnShowPopUpPanel()
	{
		OnDisable();
	}
	
	public void OnBackButtonClicked()
	{
		GameObject BattleUI = GameObject.FindGameObjectWithTag("BattleUICamera");
		// Input is restored before time resumes and the pause page hides.
		BattleUI.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_2DGUI;
		
		Singleton<TimeManager>.Instance.Resume();
		
		Singleton<PageLoader>.Instance.SetPageActive("battle_scene_pages/battle_pause_page", false);

		Singleton<PageSwitchManager>.Instance.SwitchPage("battle_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal);
	}
	
	public void OnRetireButtonClicked()
	{
		if (TutorialManager.CanRetireBattle() == false)
		{
			return;
		}
		
		Singleton<PageLoader>.Instance.SetPageActive("battle_scene_pages/battle_pause_page", false);
		Singleton<PageSwitchManager>.Instance.SwitchPage("battle_scene_pages/battle_retire_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
	}
}
