/*
 * Builds the friend (partner) selection list from the PartnerDataModel array in the DataBase, and
 * sends the player on to party selection or back to the previous page. A UIWrapContent reuses a
 * small set of rows cloned from the FriendSelectBase template and fills each one through
 * onInitializeScrollItem. While the page is enabled, it disables the area page's and quest
 * selection page's cameras and stops the popup camera from taking input; the return handler turns
 * them back on. The switch buttons flip every row between its status and skill containers. The
 * name button cycles each row's shown property through showTypes and saves the choice in
 * PlayerPrefs, so rows built later use the same setting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FriendSelectPageController : UIControllerBase {

	public GameObject Page;
	public GameObject FriendSelectBase;
	public GameObject UIGrid;
	public GameObject ReturnButton;
	public GameObject AnimationObj;
	public UICamera Cam;
	public UIGradientLabel ReturnButtonLabel;
	
	// 表示切り替えボタン
	public GameObject StatusSwitchBtn;     // ステータス
	public GameObject SkillSwitchBtn;      // スキル
	public GameObject NameSwitchBtn;       // 名前
	public GameObject Countion1;           // ステータスチェックボタン
	public GameObject Countion2;           // スキルチェックボタン

    /// <summary>
    /// Loaded in CreatePartners; onInitializeScrollItem indexes into it, so it must be loaded
    /// before the wrap content asks for any item.
    /// </summary>
    PartnerDataModel[] partnerData;
    int loopcount;
	
	/// <summary>
	/// The saved preference is an index into this list, and the name button steps through it in
	/// this order, so reordering it changes what existing saved values mean.
	/// </summary>
	public static List<UnitBaseController.ShowPropertyType> showTypes = new List<UnitBaseController.ShowPropertyType> {
		UnitBaseController.ShowPropertyType.Lv,
		UnitBaseController.ShowPropertyType.JobName,
		UnitBaseController.ShowPropertyType.TeamName,
		UnitBaseController.ShowPropertyType.Limitbreak,
		UnitBaseController.ShowPropertyType.Name
	};

	/// <summary>
	/// Found lazily in OnEnable or OnReturnButtonClicked, then reused.
	/// </summary>
	private QuestSelectionPageController questSelectionPageController = null;
	
	void Awake() {

		if (ReturnButton != null) {
			
	        // When the tutorial does not allow going home, the return button is greyed and
	        // unregistered, so clicking it does nothing.
	        if(!TutorialManager.CanOpenHome()) {
	            //直前のページに戻るボタンを無効化する
	            ReturnButton.GetComponentInChildren<UISprite>().color = Color.gray;
                ReturnButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
					UnregistUIButton(ReturnButton);
	        }
	        else {
	            RegistUIButton(ReturnButton, "OnReturnButtonClicked");   
	    		ReturnButton.GetComponentInChildren<UISprite>().color = Color.white;
                ReturnButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
	        }
        }
        // ステータスに切り替え
        RegistUIButton(StatusSwitchBtn, "OnStatusSwitchBtnClicked");
        // スキルに切り替え
        RegistUIButton(SkillSwitchBtn, "OnSkillSwitchBtnClicked");
        // 名前に切り替え
        RegistUIButton(NameSwitchBtn, "OnNameSwitchBtnClicked", UIButtonMessage.Trigger.OnClick, 0);
        // The page starts in status view, so only the button that switches to skills is left
        // visible.
        StatusSwitchBtn.SetActive(false);
        Countion2.SetActive(false);
	}

	void OnEnable() {

		loopcount = 0;

		//イベント周回用に一応設定しておく
		BattleSelectedModel battleselected = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		if (battleselected != null) {
			// Even when this switches to the event quest top page, the rest of OnEnable still
			// runs.
			if (battleselected.battleType == BattleType.EVENT_QUEST || 
				battleselected.battleType == BattleType.EVENT_PRACTICE_QUEST) {
				OnErrorModel onerrormodel = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
				if (onerrormodel != null && onerrormodel.header != null) {
					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"events/event_quest_top_page",
						PageSwitchManager.Effect.Fade,
						PageSwitchManager.LoadType.Normal,
						new EventQuestTopPagePretask());
				}
			}
		}

		// The list is rebuilt from the DataBase each time the page is enabled.
		CreatePartners();
        
        AreaPageController areapagecontroller = UnityEngine.Object.FindObjectOfType(typeof(AreaPageController)) as AreaPageController;
        if (areapagecontroller != null) {
			areapagecontroller.HideEncounterBattlePopup();
			areapagecontroller.SetMainCameraEnable(false);
			areapagecontroller.SetFooterCameraEnable(false);
        }
		
		if (questSelectionPageController == null) {
			questSelectionPageController = UnityEngine.Object.FindObjectOfType(typeof(QuestSelectionPageController)) as QuestSelectionPageController;    
		}
		if (questSelectionPageController != null) {
			questSelectionPageController.SetMainCameraEnable(false);
			questSelectionPageController.SetBlindnessFront2DCamera();
		}
		
		MassPopupController masspopupcontroller = UnityEngine.Object.FindObjectOfType(typeof(MassPopupController)) as MassPopupController;
		if (masspopupcontroller != null) {
			// The popup camera ignores input while this page is up; OnReturnButtonClicked sets it
			// back to LAYER_2DPOPUP.
			masspopupcontroller.gameObject.transform.FindChild("Popup Camera").GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		
		// CreatePartners has just enabled input, so the first tutorial quest turns it off again.
		// After one second it records the tutorial step and connects, then loads the conversation
		// page on top.
		if(TutorialManager.IsFirstQuest()) {
			DisableCamera();

            Singleton<CoroutineUtility>.Instance.WaitAndExecute(1f, () => {
                TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstQuestFriendSelectStart, api => {
                    Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
                        Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstQuestStart, false));
                    }, PageSwitchManager.Effect.None);
                });
            });
		}else if(TutorialManager.IsSecondQuest()) {
		  //ppt表示
		  Singleton<CoroutineUtility>.Instance.WaitAndExecute(1f, () => {
		    TutorialManager.ppt_id = 236;
		  });
		}
		SetAtlasTexture();
	}

	void OnDisable() {
		// Undoes the SetBlindnessFront2DCamera call made in OnEnable.
		if (questSelectionPageController != null) {
			questSelectionPageController.SetBackFront2DCamera();
		}
	}
	
	public void Start() {
	}
	
	void CreatePartners() {

		var grid = UIGrid.GetComponent<UIGrid>();
		
		grid.Reposition();
		// The grid is repositioned and the drag panel reset before rebuilding, so the list starts
		// at its top.
		UIGrid.transform.parent.gameObject.GetComponent<UIDraggablePanel>().ResetPosition();
		
		// Every row except the template is destroyed. Destroy takes effect at the end of the
		// frame, which is why the grid is laid out again one frame later.
		foreach (Transform child in UIGrid.transform) {
			if (child.gameObject != FriendSelectBase) {
				Destroy(child.gameObject);
			}
		}
		
		partnerData = Singleton<DataBase>.Instance.GetModel<PartnerDataModel[]>();
		
		UIWrapContent script = UIGrid.GetComponent<UIWrapContent>();
		script.Restart();
		// maxCount is the number of partners, but the loop creates at most maxVisibleCount rows.
		// For example, 30 partners with maxVisibleCount 8 gives 8 rows for indices 0–7; the wrap
		// content fills the other indices through onInitializeItem.
		script.maxCount = partnerData.Length;
		script.onInitializeItem = onInitializeScrollItem;
		for (int i = 0; i < partnerData.Length; i++) {
			if (i >= script.maxVisibleCount) {
				break;
			}
			
			GameObject target = NGUITools.AddChild(UIGrid, FriendSelectBase);
			if (target != null) {
				// The initial fill passes -1 as wrapIndex; the callback only uses realIndex.
				onInitializeScrollItem(target, -1, i);
			}
		}
		grid.Reposition();
		script.Restart();
		
		EnableCamera();
		AnimationObj.animation.enabled = true;
		
		// Lays the rows out again after the destroyed children are gone.
		Singleton<CoroutineUtility>.Instance.WaitOneFrame(() => {
			grid.repositionNow = true;
			script.Restart();
		});
	}
	
	void onInitializeScrollItem(GameObject partnerObject, int wrapIndex, int realIndex) {
		if (partnerObject == null)
			return;

		// An index outside partnerData leaves the row unchanged. With an empty array the loop
		// above creates no rows at all.
		if (realIndex < 0 || realIndex >= partnerData.Length) {
			Debug.LogWarning("real index is out of range. " + realIndex);
			return;
		}
		
		PartnerDataModel data = partnerData[realIndex];
		
		var controller = partnerObject.GetComponent<FriendSelectBaseController>();
		controller.model = data;
		controller.Init();
		
		RegistUIButton(partnerObject, "OnFriendSelectButtonClicked");
		partnerObject.SetActive(true);


		// -1 means no preference has been saved, and the row keeps its default display. A saved
		// value must be a valid index (0–4) into showTypes.
		int sortType = PlayerPrefs.GetInt ("friend_select_page_preference", -1);

		if (sortType != -1) {
			var unitBase = partnerObject.GetComponentInChildren<UnitBaseController> ();
			if (unitBase != null) {
				unitBase.showType = showTypes [sortType];
				unitBase.Init ();
			}
		}
	}
	
	public void OnReturnButtonClicked() {
		
		if (Cam != null) {
			// Input is cut off first, so clicks made during the page switch are ignored.
			Cam.eventReceiverMask = 1 << Config.LAYER_NONE;
		}

		AreaPageController areapagecontroller = UnityEngine.Object.FindObjectOfType(typeof(AreaPageController)) as AreaPageController;

		if (areapagecontroller != null) {
			areapagecontroller.SetMainCameraEnable(true);
			areapagecontroller.SetFooterCameraEnable(true);
		}

		if (questSelectionPageController == null) {
			questSelectionPageController = UnityEngine.Object.FindObjectOfType(typeof(QuestSelectionPageController)) as QuestSelectionPageController;
		}
		if (questSelectionPageController != null) {
			questSelectionPageController.SetBackFront2DCamera();
		}
		
		QuestSelectionPageController questselectionpagecontroller = UnityEngine.Object.FindObjectOfType(typeof(QuestSelectionPageController)) as QuestSelectionPageController;
		if (questselectionpagecontroller != null) {
			questselectionpagecontroller.SetBackFront2DCamera();
		}
		
		MassPopupController masspopupcontroller = UnityEngine.Object.FindObjectOfType(typeof(MassPopupController)) as MassPopupController;
		if (masspopupcontroller != null) {
			masspopupcontroller.gameObject.transform.FindChild("Popup Camera").GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		}
		
		// An empty history, or a party or tutorial overlay page, falls back to quest selection.
		string backPage = PageRoot.PopHistory();
		if (backPage == null || backPage == "party_edit_page" || backPage == "party_select_page"
		    || backPage == "tutorial_overlay_page") {
			backPage = "quest_selection_page";
		}

		// マップ
		if (UnityEngine.Object.FindObjectOfType(typeof(AreaPageController)) != null) {
			PageRoot[] pageroots = UnityEngine.Object.FindObjectsOfType(typeof(PageRoot)) as PageRoot[];
			foreach(PageRoot pageRoot in pageroots) {
				if(pageRoot.gameObject.name.StartsWith("area_page")) {
					backPage = pageRoot.name;
				}
			}
		}
		Singleton<PageLoader>.Instance.SetPageActive("friend_select_page", false);

		// The daily quest detail page is reloaded clean with its own pretask; any other page is
		// switched to normally with no effect.
		if(backPage == "events/daily_quest_detail_page") {
			Singleton<PageSwitchManager>.Instance.SwitchPage(
				backPage,
				PageSwitchManager.Effect.Loading,
				PageSwitchManager.LoadType.Clean,
				new DailyQuestDatailPagePretask()
			);
		}else {
			Singleton<PageSwitchManager>.Instance.SwitchPage(
				backPage,
				PageSwitchManager.Effect.None,
				PageSwitchManager.LoadType.Normal);
			
		}
		
		// A second history entry is removed after the switch, so each return consumes two entries.
		PageRoot.PopHistory();
	}
	
	public void OnFriendSelectButtonClicked(GameObject sender) {
		DisableCamera();
		// If quest selection or an area page is loaded, party select is added on top of it with an
		// Additional load; otherwise the scene is loaded clean.
		bool areafields = false;
		
		PageRoot[] pageroots = UnityEngine.Object.FindObjectsOfType(typeof(PageRoot)) as PageRoot[];
		foreach(PageRoot pageRoot in pageroots) {
			if(pageRoot.gameObject.name.Equals("quest_selection_page") ||
			   pageRoot.gameObject.name.StartsWith("area_page")) {
				areafields = true;
			}
		}

		var controller = sender.GetComponent<FriendSelectBaseController>();

		// When the sender is a child control, the controller is taken from the object two levels
		// above it.
		if (controller == null) {
			controller = sender.transform.parent.parent.gameObject.GetComponent<FriendSelectBaseController>();
			
		}
		
		// The chosen user's uid and leader unit id are handed to the party select pretask.
		int uid = controller.model.userData.uid;
		int unit = controller.model.leaderUnit.unitDataId;
		
		//Friendからの呼び出し
		PartyRuntimeModel.Get().isFriend = controller.model.isFriend;
		
		if (areafields) {
			Singleton<PageSwitchManager>.Instance.SwitchPage(
				"party_select_page",
				PageSwitchManager.Effect.Loading,
				PageSwitchManager.LoadType.Additional,
				new PartySelectPagePretask(uid, unit)
			);
		} else {
			Singleton<PageSwitchManager>.Instance.SwitchPage(
				"party_select_page",
				PageSwitchManager.Effect.Loading,
				PageSwitchManager.LoadType.Clean,
				new PartySelectPagePretask(uid, unit)
			);
		}
		
	}
	
	public void OnSortButtonClicked() {
		Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sort_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
	}
	
	public void DisableCamera() {
		// LAYER_NONE blocks all input to this page's camera; EnableCamera restores it with
		// LAYER_2DPOPUP.
		Cam.eventReceiverMask = 1 << Config.LAYER_NONE;
	}
	
	public void EnableCamera() {
		Cam.eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
	}

    // ステータスに切り替えボタン
    private void OnStatusSwitchBtnClicked()
    {
        StatusSwitchBtn.SetActive(false);
        SkillSwitchBtn.SetActive(true);
		Countion1.SetActive (true);
		Countion2.SetActive (false);
		// Every child of the grid, including the template, must carry a
		// FriendSelectBaseController.
		foreach (Transform child in UIGrid.transform) {
			FriendSelectBaseController controller = child.GetComponent<FriendSelectBaseController>();
			controller.SkillContainer.SetActive(false);
			controller.StatusContainer.SetActive(true);
        }
    }

    // スキルに切り替えボタン
    private void OnSkillSwitchBtnClicked()
    {
        StatusSwitchBtn.SetActive(true);
        SkillSwitchBtn.SetActive(false);
        Countion1.SetActive(false);
        Countion2.SetActive(true);
		foreach (Transform child in UIGrid.transform) {
			FriendSelectBaseController controller = child.GetComponent<FriendSelectBaseController>();
			controller.SkillContainer.SetActive(true);
			controller.StatusContainer.SetActive(false);
		}
    }

    // 名前に切り替えボタン
    private void OnNameSwitchBtnClicked()
    {
		// Each row advances one step from its own current type, wrapping with RepeatIndex. For
		// example, Name is index 4, so 4+1=5, RepeatIndex(5,5)=0, and the row shows Lv. A type not
		// in the list gives -1+1=0, which is also Lv.
		int sortType = -1;
		foreach (Transform child in UIGrid.transform) {
			Transform unit = child.FindChild ("Unit");
			if (unit != null) {
				UnitBaseController controller = unit.GetComponentInChildren<UnitBaseController> ();
				if (controller != null) {
					var value = NGUIMath.RepeatIndex (showTypes.FindIndex (type => {
						return type == controller.showType;
					}) + 1, showTypes.Count);
					
					controller.showType = showTypes [value];
					controller.Init ();
					// The first row's new index is the one saved. If no row has a unit, -1 is
					// saved, which clears the preference.
					if (sortType == -1) {
						sortType = value;
					}
				}
			}
		}
		PlayerPrefs.SetInt("friend_select_page_preference", sortType);
    }
	
	private void OnLongPressWithSender(GameObject sender) {
		
		// On a long press, the camera switches to the 2D GUI layer, the pressed row's button
		// message is disabled, and the row is handed to the skill window found by name.
		Cam.eventReceiverMask = 1 << Config.LAYER_2DGUI;
		
		sender.GetComponent<UICustomButtonMessage>().enabled = false;
		
		GameObject.Find("UnitSkillWindowBaseController").GetComponent<UnitSkillWindowBaseController>().OnClickSender = sender;
		
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}
}
