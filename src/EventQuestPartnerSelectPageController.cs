/*
 * Partner selection for a joint quest: it lists the partner parties stored in DataBase, lets the
 * player pick two, confirms them and starts the battle. Picks go into the shared
 * BattleSelectedModel as jointPartnerParty1 then jointPartnerParty2, and the matching list entries
 * are marked through isSelected and DispSelectFrame. Tapping an entry opens a popup whose OK
 * button is re-registered each time to either SetPartner or UnsetPartner; filling the second slot
 * opens the confirmation popup, whose cancel, like the back button, empties both slots. Popups
 * narrow camera input to the popup layer, and closing restores the default layer.
 */
using System;
using UnityEngine;

public class EventQuestPartnerSelectPageController : UIControllerBase
{
	public UICamera NGUICamera;
	public UIGrid GridPartnerList;
	public GameObject PartnerSelectBase;
	public GameObject BackBtn;
	public GameObject SelectPartyPopup;
	public GameObject SelectPartyUnitContainer;
	public GameObject SelectPartyUnitBase;
	public UILabel SelectPartyPopupTitle;
	public UILabel SelectPartyPopupComment;
	public UILabel SelectPartyUserName;
	public UILabel SelectPartyDistance;
	public GameObject SelectPartyPopupCancelBtn;
	public GameObject SelectPartyPopupOkBtn;
	public GameObject ConfirmPartyPopup;
	public GameObject ConfirmPartyUnitBase;
	public UILabel ConfirmPartyPopupTitle;
	public UILabel ConfirmPartyPopupComment;
	public GameObject ConfirmParty1UnitContainer;
	public UILabel ConfirmParty1UserName;
	public UILabel ConfirmParty1Distance;
	public GameObject ConfirmParty2UnitContainer;
	public UILabel ConfirmParty2UserName;
	public UILabel ConfirmParty2Distance;
	public GameObject ConfirmPartyPopupCancelBtn;
	public GameObject ConfirmPartyPopupOkBtn;
	/// <summary>
	/// Read once in Awake; each enable rebuilds the list from this same array.
	/// </summary>
	private JointPartnerPartyDataModel[] _partnerModel;
	private JointFriendSelectBaseController _selectObjFriendController;
	/// <summary>
	/// List objects of the first and second picks, kept so their selection frames can be cleared.
	/// </summary>
	private GameObject _selectParty1;
	private GameObject _selectParty2;

	private void Awake()
	{
		RegistUIButton(BackBtn, "OnBackBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		RegistUIButton(SelectPartyPopupCancelBtn, "OnPopupCloseBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		RegistUIButton(ConfirmPartyPopupCancelBtn, "OnConfirmCancelBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		RegistUIButton(ConfirmPartyPopupOkBtn, "GoBattleScene", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		_partnerModel = Singleton<DataBase>.Instance.GetModel<JointPartnerPartyDataModel[]>();
	}

	private void OnEnable()
	{
		SetAtlasTexture();
		OnErrorModel model = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
		// An invalid session sends the player back to the event top page instead of building the
		// list.
		if (model != null && model.category == OnErrorModel.ErrorCategory.InvalidSessionError)
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_top_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new EventQuestTopPagePretask());
		}
		else
		{
			Init();
		}
	}

	private void Init()
	{
		SelectPartyPopupTitle.text = "パートナー選択";
		ConfirmPartyPopupTitle.text = "パートナー選択";
		ConfirmPartyPopupComment.text = "以下のパーティーでバトルを開始しますか？";
		// Old entries are removed before new ones are cloned; Destroy takes effect at the end of
		// the frame.
		foreach (Transform child in GridPartnerList.transform)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		foreach (JointPartnerPartyDataModel model in _partnerModel)
		{
			GameObject partnerObj = NGUITools.AddChild(GridPartnerList.gameObject, PartnerSelectBase);
			RegistUIButton(partnerObj, "OnPartySelected", UIButtonMessage.Trigger.OnClick, 0.5f, null);
			// Turns each clone's collider on so it receives the click even when the template's
			// collider is off.
			if (!partnerObj.collider.enabled)
			{
				partnerObj.collider.enabled = true;
			}
			JointFriendSelectBaseController controller = partnerObj.GetComponent<JointFriendSelectBaseController>();
			controller.model = model;
			partnerObj.SetActive(true);
		}
	}

	/// <summary>
	/// Called by the button message with the tapped entry. The popup shows only the first party in
	/// partyList. The OK target depends on whether the entry is already picked, and the entry is
	/// kept in _selectObjFriendController for that handler.
	/// </summary>
	public void OnPartySelected(GameObject sender)
	{
		JointFriendSelectBaseController selected = sender.GetComponent<JointFriendSelectBaseController>();
		SelectPartyUserName.text = selected.model.userData.name;
		SelectPartyDistance.text = "[ff0000]" + selected.model.userDistance + "[-]m";
		foreach (Transform child in SelectPartyUnitContainer.transform)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		PartyUnitModel[] partyUnit = selected.model.partyList[0].partyUnit;
		foreach (PartyUnitModel model in partyUnit)
		{
			GameObject unitObj = NGUITools.AddChild(SelectPartyUnitContainer, SelectPartyUnitBase);
			JointQuestPartnerPartyUnitBaseController unitController = unitObj.GetComponent<JointQuestPartnerPartyUnitBaseController>();
			unitController.model = model;
			unitController.Init();
			unitObj.SetActive(true);
		}
		SelectPartyUnitContainer.GetComponent<UIGrid>().repositionNow = true;
		SelectPartyPopup.SetActive(true);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		_selectObjFriendController = selected;
		if (selected.isSelected)
		{
			SelectPartyPopupComment.text = "選択中のパーティーを解除しますか？";
			RegistUIButton(SelectPartyPopupOkBtn, "UnsetPartner", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		else
		{
			SelectPartyPopupComment.text = "このパーティーを選択しますか？";
			RegistUIButton(SelectPartyPopupOkBtn, "SetPartner", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
	}

	/// <summary>
	/// An empty first slot takes the party; otherwise the second slot takes it if empty and not the
	/// same model as the first, and the confirmation popup opens. With both slots full nothing
	/// changes except a log line.
	/// </summary>
	private void SetPartner()
	{
		Debug.Log("set");
		SelectPartyPopup.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		BattleSelectedModel model = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		if (model.jointPartnerParty1 == null)
		{
			model.jointPartnerParty1 = _selectObjFriendController.model;
			_selectObjFriendController.isSelected = true;
			_selectObjFriendController.DispSelectFrame();
			_selectParty1 = _selectObjFriendController.gameObject;
		}
		else if (model.jointPartnerParty2 == null && model.jointPartnerParty1 != _selectObjFriendController.model)
		{
			model.jointPartnerParty2 = _selectObjFriendController.model;
			_selectObjFriendController.isSelected = true;
			_selectObjFriendController.DispSelectFrame();
			_selectParty2 = _selectObjFriendController.gameObject;
			DispConfirmPartyPopup();
		}
		else
		{
			Debug.Log("これ以上選択できない");
		}
	}

	/// <summary>
	/// Clears whichever slot holds the remembered entry's model, compared by reference; if neither
	/// does, only the popup closes.
	/// </summary>
	private void UnsetPartner()
	{
		Debug.Log("unset");
		SelectPartyPopup.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		BattleSelectedModel model = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		if (model.jointPartnerParty1 != null && model.jointPartnerParty1 == _selectObjFriendController.model)
		{
			model.jointPartnerParty1 = null;
			_selectObjFriendController.isSelected = false;
			_selectObjFriendController.DispSelectFrame();
			_selectParty1 = null;
		}
		else if (model.jointPartnerParty2 != null && model.jointPartnerParty2 == _selectObjFriendController.model)
		{
			model.jointPartnerParty2 = null;
			_selectObjFriendController.isSelected = false;
			_selectObjFriendController.DispSelectFrame();
			_selectParty2 = null;
		}
	}

	/// <summary>
	/// Expects both slots filled, as they are when SetPartner calls it. Each side's unit icons are
	/// rebuilt from its first party.
	/// </summary>
	private void DispConfirmPartyPopup()
	{
		BattleSelectedModel model = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		JointPartnerPartyDataModel party1 = model.jointPartnerParty1;
		JointPartnerPartyDataModel party2 = model.jointPartnerParty2;
		foreach (Transform child in ConfirmParty1UnitContainer.transform)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		foreach (Transform child in ConfirmParty2UnitContainer.transform)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		ConfirmParty1UserName.text = party1.userData.name;
		ConfirmParty1Distance.text = party1.userDistance.ToString();
		foreach (PartyUnitModel unit in party1.partyList[0].partyUnit)
		{
			GameObject unitObj = NGUITools.AddChild(ConfirmParty1UnitContainer, ConfirmPartyUnitBase);
			JointQuestPartnerPartyUnitBaseController unitController = unitObj.GetComponent<JointQuestPartnerPartyUnitBaseController>();
			unitController.model = unit;
			unitController.Init();
			unitObj.SetActive(true);
		}
		ConfirmParty1UnitContainer.GetComponent<UIGrid>().repositionNow = true;
		ConfirmParty2UserName.text = party2.userData.name;
		ConfirmParty2Distance.text = party2.userDistance.ToString();
		foreach (PartyUnitModel unit in party2.partyList[0].partyUnit)
		{
			GameObject unitObj = NGUITools.AddChild(ConfirmParty2UnitContainer, ConfirmPartyUnitBase);
			JointQuestPartnerPartyUnitBaseController unitController = unitObj.GetComponent<JointQuestPartnerPartyUnitBaseController>();
			unitController.model = unit;
			unitController.Init();
			unitObj.SetActive(true);
		}
		ConfirmParty2UnitContainer.GetComponent<UIGrid>().repositionNow = true;
		ConfirmPartyPopup.SetActive(true);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
	}

	private void OnConfirmCancelBtnClicked()
	{
		ClearSelectParties();
		ConfirmPartyPopup.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
	}

	/// <summary>
	/// Empties both slots, stores the model back, and turns off the frames of the remembered list
	/// objects.
	/// </summary>
	private void ClearSelectParties()
	{
		BattleSelectedModel model = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		model.jointPartnerParty1 = null;
		model.jointPartnerParty2 = null;
		Singleton<DataBase>.Instance.SetModel(model);
		if (_selectParty1 != null)
		{
			JointFriendSelectBaseController controller1 = _selectParty1.GetComponent<JointFriendSelectBaseController>();
			controller1.isSelected = false;
			controller1.DispSelectFrame();
		}
		if (_selectParty2 != null)
		{
			JointFriendSelectBaseController controller2 = _selectParty2.GetComponent<JointFriendSelectBaseController>();
			controller2.isSelected = false;
			controller2.DispSelectFrame();
		}
	}

	/// <summary>
	/// Starts the battle only when both partner slots are set; otherwise the tap does nothing.
	/// </summary>
	private void GoBattleScene()
	{
		BattleSelectedModel model = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		if (!(model.jointPartnerParty1 == null) && !(model.jointPartnerParty2 == null))
		{
			PageSwitchUtility.GotoBattleScene();
		}
	}

	/// <summary>
	/// Selections are cleared first so the shared model holds no partner when the detail page loads
	/// again.
	/// </summary>
	private void OnBackBtnClicked()
	{
		ClearSelectParties();
		Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, null);
	}

	/// <summary>
	/// Input returns to the default layer even if the popup was already hidden.
	/// </summary>
	private void OnPopupCloseBtnClicked()
	{
		if (SelectPartyPopup.activeSelf)
		{
			SelectPartyPopup.SetActive(false);
		}
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
	}
}
