/*
 * Handles the first world map page. Each area object that is assigned opens the area page for
 * fieldId 1, with the worldId read from the object's name. The home button works only when
 * TutorialManager allows it.
 */
using UnityEngine;
using Master;

public class MapPageWorld1Controller : UIControllerBase
{
    public GameObject  Area1;
    public GameObject  Area2;
    public GameObject  Area3;
    public GameObject  Area4;
    public GameObject  Area5;
    public GameObject  Area6;
    public GameObject  HomeButton;

	private void Awake()
    {
        // タッチイベント登録
        if (Area1 != null)
        {
            RegistUIButton(Area1, "OnAreaClicked", UIButtonMessage.Trigger.OnClick);
        }

        if (Area2 != null)
        {
            RegistUIButton(Area2, "OnAreaClicked", UIButtonMessage.Trigger.OnClick);
        }

        if (Area3 != null)
        {
            RegistUIButton(Area3, "OnAreaClicked", UIButtonMessage.Trigger.OnClick);
        }

        if (Area4 != null)
        {
            RegistUIButton(Area4, "OnAreaClicked", UIButtonMessage.Trigger.OnClick);
        }

        if (Area5 != null)
        {
            RegistUIButton(Area5, "OnAreaClicked", UIButtonMessage.Trigger.OnClick);
        }

        if (Area6 != null)
        {
            RegistUIButton(Area6, "OnAreaClicked", UIButtonMessage.Trigger.OnClick);
        }

        if (HomeButton != null)
        {
            // While the tutorial forbids going home, the button gets no handler and its first
            // child sprite is greyed.
            if (TutorialManager.CanOpenHome() == false)
            {
                UnregistUIButton(HomeButton);
				HomeButton.GetComponentInChildren<UISprite>().color = Color.gray;
            }
            else
            {
                RegistUIButton(HomeButton, "OnHomeButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
        }
    }

    void OnEnable()
    {
    }

	/// <summary>
	/// Every area object shares this handler, so each must be named as an integer. For example, an
	/// object named "3" opens world 3 of field 1, and a non-numeric name makes int.Parse throw.
	/// </summary>
	public void OnAreaClicked(GameObject sender)
    {
 
        int fieldId = 1;
        int worldId = int.Parse(sender.name);

        BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
        // The selection is stored in BattleSelectedModel as well as passed to the pretask.
        battleSelectedModel.fieldId = fieldId;
        battleSelectedModel.worldId = worldId;

        string nextPageName = "area_page";
        Singleton<PageSwitchManager>.Instance.SwitchPage(nextPageName,
                                                         PageSwitchManager.Effect.Loading,
                                                         PageSwitchManager.LoadType.Clean,
                                                         new AreaPagePretask(fieldId, worldId, false));
    }



    public void OnHomeButtonClicked()
    {
        Singleton<PageSwitchManager>.Instance.SwitchPage("home_page",
                                                         PageSwitchManager.Effect.Loading,
                                                         PageSwitchManager.LoadType.Clean,
                                                         new HomePagePretask(true));
    }
}
