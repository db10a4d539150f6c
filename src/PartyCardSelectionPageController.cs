/*
 * Builds a scrollable grid of the player's units so one can be chosen for a party slot, then
 * returns the choice to a party edit page. OnEnable reads the user, the unit list and the
 * PartyEditRuntimeModel from the DataBase singleton and rebuilds the grid. It then greys out cards
 * in a fixed order: cards the remaining cost cannot pay for, cards already in the party, and
 * finally the slot's current unit, which is relabelled so a tap removes it. A tap stores a fresh
 * PartyEditRuntimeModel and a UnitSelectedModel, then switches page according to _editMode; a long
 * press fetches full unit data from the server into the detail window. The UICamera event mask is
 * moved between layers to block input while pages switch or popups are open.
 */
using UnityEngine;
using System.Collections;
using System;

public class PartyCardSelectionPageController : UIControllerBase
{
	public GameObject UnitBase;							//ユニット部品
	public UILabel CostLabel;							//のこりコストラベル
	public GameObject HomeButton;						//HOMEボタン
	public GameObject ReturnButton;						//戻るボタン
	public GameObject SwitchButton;						//切り替えボタン
	public GameObject SortButton;						//ソートボタン
	public GameObject PartyEditButton;					//パーティ編集ボタン
	public GameObject UIGrid;							//スクロールパネル内グリッド
	public GameObject WarningWindow;					//警告ウィンドウ
	public GameObject WarningWindowOKButton;			//警告ウィンドウツギヘボタン
	public UICamera NGUICamera;							//UIカメラ
	
	/// <summary>
	/// Taken in Start as the parent of UIGrid; OnSortButtonClicked springs this panel into
	/// position.
	/// </summary>
	private GameObject ScrollPanel;						//スクロールパネル

	public GameObject UnitDetailWindow;					//ユニット詳細ウィンドウ
	public UILabel UnitName;							//ユニット名
	public UILabel UnitCost;							//ユニットコスト
	public UILabel UnitMateria;							//マテリア
	public UILabel UnitSpecialSkill;					//スペシャルスキル名
	public UILabel UnitSpecialSkillStatement;			//スペシャルスキル説明
	public UILabel UnitLeaderSkill;						//リーダースキル名
	public UILabel UnitLeaderSkillStatement;			//リーダースキル説明
	public UILabel UnitSkill1;							//ユニットスキル1名（なしのとき"なし"）
	public UILabel UnitSkill1Statment;					//ユニットスキル1説明（なしのとき"-"）
	public UILabel UnitSkill2;							//ユニットスキル2名（なしのとき"なし"）
	public UILabel UnitSKill2Statment;					//ユニットスキル2説明（なしのとき"-"）
	public GameObject UnitDetailReturnButton;			//ユニット詳細戻るボタン
	
	/// <summary>
	/// Cached in OnEnable from PartyEditRuntimeModel, so the return and edit handlers still know
	/// the destination page after they clear that model.
	/// </summary>
	private int _editMode;								//編集モード
	private PartyModel current_party;					//現在のパーティ
	private JointPartyModel current_joint_party;		//現在の共有パーティ
	private PartyUnitModel current_unit;				//現在のユニット
	private UserDataModel user;							//ユーザーデータ
	private UnitListModel list;							//ユニットリスト
	
	/// <summary>
	/// Cost limit minus the cost of the party's other members, written by UpdateCost and read by
	/// CheckCost; UpdateCost must therefore run first.
	/// </summary>
	private int useable_cost;							//使い可能コスト
	
	//初期設定
	private void Awake()
	{
		// In the first-party tutorial only the switch button is touched; the early return means
		// Home, Return, Edit, Sort and the popup buttons get no click handlers at all.
		if(TutorialManager.IsFirstPartySelect())
		{
			if(SwitchButton != null)
			{
				UnregistUIButton(SwitchButton);
				SwitchButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
			return;
		}
		
		if(HomeButton != null)
		{
			RegistUIButton(HomeButton, "OnHomeButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if(ReturnButton != null)
		{
			RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if(PartyEditButton != null)
		{
			RegistUIButton(PartyEditButton, "OnPartyEditButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if(SwitchButton != null)
		{
			RegistUIButton(SwitchButton, "OnSwitchButtonClicked", UIButtonMessage.Trigger.OnClick);
			// Resets the tint to white, because the tutorial branch above greys the same sprite.
			SwitchButton.GetComponentInChildren<UISprite>().color = Color.white;
		}
		if(SortButton != null)
		{
			RegistUIButton(SortButton, "OnSortButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if(WarningWindowOKButton != null)
		{
			RegistUIButton(WarningWindowOKButton, "OnWarningWindowOKButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if(UnitDetailReturnButton != null)
		{
			RegistUIButton(UnitDetailReturnButton, "OnUnitDetailReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
	}
	
	private void Start()
	{
		// Requires UIGrid to sit directly under the scroll panel object.
		ScrollPanel = UIGrid.transform.parent.gameObject;
	}
	
	private void Update()
	{
		// Runs every frame, so the sort collider is on only outside the tutorial and only while
		// the camera mask is exactly the default layer bit. Whenever a handler moves the mask to
		// the none or popup layer, sorting stops taking taps until the mask is restored.
		if(!TutorialManager.IsFirstPartySelect() && NGUICamera != null && NGUICamera.GetComponent<UICamera>().eventReceiverMask == 1 << Config.LAYER_DEFAULT)
		{
			SortButton.GetComponent<BoxCollider>().enabled = true;
		}
		else
		{
			SortButton.GetComponent<BoxCollider>().enabled = false;
		}
	}
	
	/// <summary>
	/// Tutorial-only helper: one second after it starts, it gives input back to the default layer.
	/// </summary>
	IEnumerator EnableCamera()
	{
		yield return new WaitForSeconds(1);
		
		if(NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
	}
	
	void OnEnable()
	{
		// In the tutorial, the overlay page is loaded additively after one second and input
		// returns one second after that, about two seconds after enabling.
		if(TutorialManager.IsFirstPartySelect())
		{
			Singleton<CoroutineUtility>.Instance.WaitAndExecute(1,delegate
			{
				Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
				
				StartCoroutine(EnableCamera());
			});
		}
		
		//モデルデータを取得
		user = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		list = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		_editMode = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>().editMode;
		current_party = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>().CurrentPartyModel;
		current_joint_party = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>().CurrentJointPartyModel;
		current_unit = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>().CurrentUnitModel;
		
		// If any model is missing, the method returns before touching the grid, so the previous
		// cards and their states stay as they were.
		if(user == null || list == null || ((current_party == null && current_joint_party == null) || current_unit == null))
		{
			return;
		}
		
		foreach (Transform card in UIGrid.transform)
		{
			Destroy(card.gameObject);
		}
		
		// One card per entry of list.unitList, in list order; the sort page can reorder them
		// later.
		for(int i = 0, end = list.unitList.Length; i < end; i++)
		{
			GameObject obj = CreateScrollItem();
			if(obj != null)
			{
				UnitBaseController con = obj.GetComponent<UnitBaseController>();
				if(con != null)
				{
					con.UnitModel = list.unitList[i];
					con.showParty = false;
					con.Init();
				}
			}
		}
		
		// Every card sends taps to OnUnitButtonClicked. Outside the tutorial, its LongPressTrigger
		// is also pointed at this controller.
		foreach (Transform child in UIGrid.transform)
		{
			RegistUIButton(child.gameObject, "OnUnitButtonClicked", UIButtonMessage.Trigger.OnClick);
			
			LongPressTrigger trigger = child.gameObject.GetComponent<LongPressTrigger>();
			if(trigger != null && !TutorialManager.IsFirstPartySelect())
			{
				trigger.targets = new GameObject[1];
				trigger.targets[0] = this.gameObject;
			}
		}
		
		// Asks the NGUI grid to lay out the newly added children.
		UIGrid.GetComponent<UIGrid>().repositionNow = true;
		
		// Order matters: CheckCost needs useable_cost from UpdateCost. CheckCurrnenUnit runs last
		// so it can relabel the current unit's card and register OnCurrentUnitClicked, even if an
		// earlier check disabled that card and unregistered it.
		UpdateCost();
		
		CheckCost();
		
		CheckCurrentParty();
		
		CheckCurrnenUnit();
		
		UnitDetailWindow.SetActive(false);
		
		// Tutorial mode greys every navigation button and turns off its collider, leaving only the
		// unit cards usable.
		if(TutorialManager.IsFirstPartySelect())
		{
			if(HomeButton != null)
			{
				HomeButton.GetComponent<BoxCollider>().enabled = false;
				HomeButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
			if(PartyEditButton != null)
			{
				PartyEditButton.GetComponent<BoxCollider>().enabled = false;
				PartyEditButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
			if(SortButton != null)
			{
				SortButton.GetComponent<BoxCollider>().enabled = false;
				SortButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
			if(SwitchButton != null)
			{
				SwitchButton.GetComponent<BoxCollider>().enabled = false;
				SwitchButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
		}
	}
	
	//ユニット部品作成
	public GameObject CreateScrollItem()
	{
		// Instantiates the UnitBase prefab as a child of UIGrid; the caller fills in its
		// UnitBaseController.
		GameObject item = NGUITools.AddChild(UIGrid, UnitBase);
		
		return item;
	}
	
	//HOMEボタン
	public void OnHomeButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"home_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Clean,
			new HomePagePretask(true)
			);
	}
	
	//戻るボタン
	public void OnReturnButtonClicked()
	{
		// Clears the shared runtime model before leaving, so this page hands back no selection.
		Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel>(null);
		
		switch(_editMode)
		{
			case PartyEditRuntimeModel.EditMode.QuestAssist:
				Singleton<PageSwitchManager>.Instance.SwitchPage(
					"party_edit_page",
					PageSwitchManager.Effect.Loading, 
					PageSwitchManager.LoadType.Normal,
					new PartyEditPagePretask(PartyEditRuntimeModel.EditMode.QuestAssist, false));
				break;
			// The joint party page is opened with a pretask given the QuestAssist mode, not
			// JointQuestAssist.
			case PartyEditRuntimeModel.EditMode.JointQuestAssist:
				Singleton<PageSwitchManager>.Instance.SwitchPage(
					"joint_party_edit_page",
					PageSwitchManager.Effect.Loading, 
					PageSwitchManager.LoadType.Normal,
					new JointPartyEditPagePretask(PartyEditRuntimeModel.EditMode.QuestAssist));
				break;
			default:
				Singleton<PageSwitchManager>.Instance.SwitchPage(
					"party_edit_page",
					PageSwitchManager.Effect.Loading, 
					PageSwitchManager.LoadType.Normal);
				break;
		}
	}
	
	//パーティ編集ボタン
	public void OnPartyEditButtonClicked()
	{
		// Same routing as the return button, except the default case passes
		// PartyEditPagePretask(1, false) instead of no pretask.
		Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel>(null);
		
		switch(_editMode)
		{
			case PartyEditRuntimeModel.EditMode.QuestAssist:
				Singleton<PageSwitchManager>.Instance.SwitchPage(
					"party_edit_page",
					PageSwitchManager.Effect.Loading, 
					PageSwitchManager.LoadType.Normal,
					new PartyEditPagePretask(PartyEditRuntimeModel.EditMode.QuestAssist, false));
				break;
			case PartyEditRuntimeModel.EditMode.JointQuestAssist:
				Singleton<PageSwitchManager>.Instance.SwitchPage(
					"joint_party_edit_page",
					PageSwitchManager.Effect.Loading, 
					PageSwitchManager.LoadType.Normal,
					new JointPartyEditPagePretask(PartyEditRuntimeModel.EditMode.QuestAssist));
				break;
			default:
				Singleton<PageSwitchManager>.Instance.SwitchPage(
					"party_edit_page",
					PageSwitchManager.Effect.Loading, 
					PageSwitchManager.LoadType.Normal,
					new PartyEditPagePretask(1, false));
				break;
		}
	}
	
	//ユニットボタン
	public void OnUnitButtonClicked(GameObject sender)
	{
		// Ignores card taps while the detail window is open.
		if(UnitDetailWindow.activeSelf)
		{
			return;
		}
		
		if(NGUICamera != null)
		{
			// Moves the camera mask to the none layer, blocking all input until the next page
			// takes over.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}		
		
		// Only IsLeader is carried over from the old model. A new PartyEditRuntimeModel holding
		// the tapped card's unit replaces it, so other fields of the old model are dropped.
		PartyEditRuntimeModel model = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
		bool isLeader = model.IsLeader;
		model = ScriptableObject.CreateInstance<PartyEditRuntimeModel>();
		model.UnitModel = sender.GetComponent<UnitBaseController>().UnitModel;
		model.IsLeader = isLeader;
		Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel>(model);
		
		// Records both the tapped card object and its unit model for the next page.
		UnitSelectedModel unitSelectedModel = ScriptableObject.CreateInstance<UnitSelectedModel>();
		unitSelectedModel.unit = sender;
		unitSelectedModel.unitModel = model.UnitModel;
		Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(unitSelectedModel);
		
		// In the tutorial, a tap advances only when the current ppt_id and the unit's unitMstId
		// form one of the three listed pairs; any other tap causes no page switch.
		if(TutorialManager.IsFirstPartySelect())
		{
			if(TutorialManager.ppt_id == 9216)
			{
				if(model.UnitModel.unitMstId==721)
				{
					TutorialManager.ppt_id=9217;
					Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask(3, false));
				}
			}
			else if(TutorialManager.ppt_id == 9218)
			{
				if(model.UnitModel.unitMstId==791)
				{
					TutorialManager.ppt_id=9221;
					Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask(3, false));
				}
			}
			else if(TutorialManager.ppt_id == 9220)
			{
				if(model.UnitModel.unitMstId==781)
				{
					TutorialManager.ppt_id=9221;
					Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask(3, false));
				}
			}
		}
		else
		{
			// Outside the tutorial, routing matches the party edit button, except the default case
			// passes PartyEditPagePretask(3, false).
			switch(_editMode)
			{
				case PartyEditRuntimeModel.EditMode.QuestAssist:
					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"party_edit_page",
						PageSwitchManager.Effect.Loading, 
						PageSwitchManager.LoadType.Normal,
						new PartyEditPagePretask(PartyEditRuntimeModel.EditMode.QuestAssist, false));
					break;
				case PartyEditRuntimeModel.EditMode.JointQuestAssist:
					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"joint_party_edit_page",
						PageSwitchManager.Effect.Loading, 
						PageSwitchManager.LoadType.Normal,
						new JointPartyEditPagePretask(PartyEditRuntimeModel.EditMode.QuestAssist));
					break;
				default:
					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"party_edit_page",
						PageSwitchManager.Effect.Loading, 
						PageSwitchManager.LoadType.Normal,
						new PartyEditPagePretask(3,false));
					break;
			}
		}
	}
	
	//切り替えボタン
	public void OnSwitchButtonClicked(GameObject sender)
	{
		foreach (Transform child in UIGrid.transform)
		{
			UnitBaseController unit = child.GetComponent<UnitBaseController>();
			
			if(unit != null)
			{
				// Cycles each card's display type through five values with wraparound: type 3
				// becomes 4, and type 4 gives RepeatIndex(5, 5) = 0.
				unit.showType = (UnitBaseController.ShowPropertyType)NGUIMath.RepeatIndex ((int)unit.showType + 1, 5);
				
				unit.Init();
			}
		}
	}
	
	//ソートボタン
	public void OnSortButtonClicked()
	{
		// Blocks input and disables the sort collider before the sort page opens; Update turns the
		// collider back on once the mask returns to the default layer.
		if(NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		SortButton.GetComponent<BoxCollider>().enabled = false;
		
		// Springs the scroll panel to (-480, 5, 0) with strength 50.
		SpringPanel.Begin(ScrollPanel, new Vector3(-480f,5f,0), 50f);
		
		//ソートウィンドウの状態を保存
		UnitSortIndicatorModel unitSortIndicatorModel = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>();
		// Creates the indicator model if none is stored yet, then flags it and stores it, so the
		// flag survives for the sort page.
		if(unitSortIndicatorModel == null)
		{
			unitSortIndicatorModel = ScriptableObject.CreateInstance("UnitSortIndicatorModel") as UnitSortIndicatorModel;
		}
		unitSortIndicatorModel.unitSortIndicator = true;
		Singleton<DataBase>.Instance.SetModel<UnitSortIndicatorModel>(unitSortIndicatorModel);
		
		Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sort_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
	}
	
	//ソート
	public void ExecuteSortMessage(object param)
	{
		// Started by name with a single argument, so param must be an int[] with at least two
		// entries.
		StartCoroutine("ActualExecuteSortMessage",param);
	}
	
	//ソート
	IEnumerator ActualExecuteSortMessage(object param)
	{
		NetUIController NetUICon = FindObjectOfType<NetUIController>();
		
		// Polls once per frame until the loading net UI reports active; the sort runs only after
		// that.
		while(!NetUICon.IsNetUIActive(NetUIController.NetUIType.Loading_Type))
		{
			yield return new WaitForSeconds(0);
		}
		
		int[] obj = (int[])param;
		
		// Sorts the grid's cards by the first two values of param.
		UISortUtility.SortUnits(UIGrid, UnitBase, obj[0], obj[1]);
		
		UIDraggablePanel drg = UIGrid.transform.parent.GetComponent<UIDraggablePanel>();
		
		// Resets the draggable panel's scroll position after a 0.1 s delay instead of at once.
		System.Action act = drg.ResetPosition;
		
		Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.1f, act);
	}
	
	//残りコストを計算
	public void UpdateCost()
	{
		// Adds up deckCost over slots with a non-zero unitMstId and isPartnerUnit not equal to 1;
		// a regular party is used in preference to a joint one.
		int cost = 0;
		
		if(current_party != null)
		{
			foreach(PartyUnitModel unit in current_party.partyUnit)
			{
				if(unit.isPartnerUnit != 1 && unit.unitMstId != 0)
				{
					cost += unit.deckCost;
				}
			}
		}
		else if(current_joint_party != null)
		{
			foreach(PartyUnitModel unit in current_joint_party.partyUnit)
			{
				if(unit.isPartnerUnit != 1 && unit.unitMstId != 0)
				{
					cost += unit.deckCost;
				}
			}
		}
		
		// Removes the slot's current unit, because it is the one being replaced. Example: slots
		// costing 20, 30 and 15, with 15 as the current unit, give cost 50 and label "50/100" for
		// a limit of 100. useable_cost is then 50.
		cost -= current_unit.deckCost;
		
		CostLabel.text = string.Format("{0}/{1}", cost, user.deckCost);
		
		useable_cost = user.deckCost - cost;
	}
	
	//残りコストと、ユニットのコストのチェック
	public void CheckCost()
	{
		// A card is disabled only when its master cost is strictly greater than useable_cost: with
		// 50 left, a 50-cost unit stays usable and a 51-cost one shows "コストオーバー". Every grid child
		// must carry a UnitBaseController.
		foreach (Transform child in UIGrid.transform)
		{
			UnitBaseController unit = child.gameObject.GetComponent<UnitBaseController>();
			
			if(unit.UnitModel.unitMst.deckCost > useable_cost)
			{
				DisableUnit(child.gameObject, "コストオーバー");
			}
		}
	}
	
	//現在のパーティと各ユニットのチェック
	public void CheckCurrentParty()
	{
		foreach (Transform child in UIGrid.transform)
		{
			UnitBaseController unit = child.gameObject.GetComponent<UnitBaseController>();
			
			if(current_party != null)
			{
				foreach (PartyUnitModel party_unit in current_party.partyUnit)
				{
					// First case: this exact owned unit (same unitDataId) is already in a filled,
					// non-partner slot. The card whose unitDataId equals the current unit's is
					// never disabled here.
					if(party_unit.unitMstId != 0 && party_unit.isPartnerUnit != 1 &&party_unit.unitDataId == unit.UnitModel.unitDataId && unit.UnitModel.unitDataId != current_unit.unitDataId)
					{
						DisableUnit(child.gameObject, string.Format("パーティに{0}加入中",System.Environment.NewLine));
					}
					else if(party_unit.unitMstId != 0 && party_unit.isPartnerUnit != 1 && party_unit.unitUniqueId == unit.UnitModel.unitMst.unitUniqueId && unit.UnitModel.unitDataId != current_unit.unitDataId && unit.UnitModel.unitMst.unitUniqueId != current_unit.unitUniqueId)
					{
						DisableUnit(child.gameObject, string.Format("同ユニットは{0}パーティに1体のみ", System.Environment.NewLine));
					}
				}
			}
			else if(current_joint_party != null)
			{
				foreach (PartyUnitModel party_unit in current_joint_party.partyUnit)
				{
					if(party_unit.unitMstId != 0 && party_unit.isPartnerUnit != 1 && party_unit.unitDataId == unit.UnitModel.unitDataId && unit.UnitModel.unitDataId != current_unit.unitDataId)
					{
						DisableUnit(child.gameObject, string.Format("パーティに{0}加入中",System.Environment.NewLine));
					}
					else if(party_unit.unitMstId != 0 && party_unit.isPartnerUnit != 1 && party_unit.unitUniqueId == unit.UnitModel.unitMst.unitUniqueId && unit.UnitModel.unitDataId != current_unit.unitDataId && unit.UnitModel.unitMst.unitUniqueId != current_unit.unitUniqueId)
					{
						DisableUnit(child.gameObject, string.Format("同ユニットは{0}パーティに1体のみ", System.Environment.NewLine));
					}
				}
			}
		}
	}
	
	//現在のユニットのチェック
	public void CheckCurrnenUnit()
	{
		foreach (Transform child in UIGrid.transform)
		{
			UnitBaseController unit = child.gameObject.GetComponent<UnitBaseController>();
			
			// Applies only when the slot holds a unit (unitMstId non-zero). It finds the card with
			// the same unitDataId as the slot's unit.
			if(current_unit.unitMstId != 0 && unit.UnitModel.unitDataId == current_unit.unitDataId)
			{
				// Red NGUI colour markup; both placeholders are Environment.NewLine, so the text
				// spans three lines.
				unit.DisableLabel.text = string.Format("[ff0000]選択中{1}タップで{0}パーティから解除[-]",System.Environment.NewLine, System.Environment.NewLine);
				unit.DisableSprite.SetActive(true);
				//何もないと灰色なので解除処理を追加
				RegistUIButton(child.gameObject, "OnCurrentUnitClicked", UIButtonMessage.Trigger.OnClick);
			}
		}
	}
	
	//ユニットを無効化
	public void DisableUnit(GameObject UnitBase, string message)
	{
		UnitBaseController unit = UnitBase.GetComponent<UnitBaseController>();
		
		// Removes the card's tap handler but leaves its collider enabled, so the card still
		// receives input, including long presses, while showing the disable overlay.
		UnregistUIButton(UnitBase);
		
		UnitBase.GetComponent<BoxCollider>().enabled = true;
		unit.DisableLabel.text = message;
		unit.DisableSprite.SetActive(true);
	}
	
	//現在のユニットボタン
	public void OnCurrentUnitClicked(GameObject sender)
	{
		// Ignores taps while the detail window is open, as OnUnitButtonClicked does.
		if(UnitDetailWindow.activeSelf)
		{
			return;
		}
		
		if(NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		
		// Unlike a normal card tap, this reads the existing runtime model and keeps its UnitModel
		// as the selected unit.
		PartyEditRuntimeModel model = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
		
		UnitSelectedModel unitSelectedModel = ScriptableObject.CreateInstance<UnitSelectedModel>();
		unitSelectedModel.unit = sender;
		unitSelectedModel.unitModel = model.UnitModel;
		Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(unitSelectedModel);
		
		// When model.IsLastUnit is set, removal is refused: the warning popup opens, the popup
		// layer receives input and the footer moves to the default layer. No page switch happens.
		if(model.IsLastUnit)
		{
			if(!UnitDetailWindow.activeSelf)
			{
				WarningWindow.SetActive(true);
				if(NGUICamera != null)
				{
					NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
				}
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			}
		}
		else
		{
			// Removal sends back a new model whose unit is empty. UnitModel, unitMst and
			// leaderSkill are all created, so each level of that chain is a real object rather
			// than null.
			model = ScriptableObject.CreateInstance<PartyEditRuntimeModel>();
			
			model.UnitModel = ScriptableObject.CreateInstance<UnitSimpleModel>();
			model.UnitModel.unitMst = ScriptableObject.CreateInstance<UnitMstModel>();
			model.UnitModel.unitMst.leaderSkill = ScriptableObject.CreateInstance<UnitLeaderSkillMst>();
			
			Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel>(model);
			
			switch(_editMode)
			{
				case PartyEditRuntimeModel.EditMode.QuestAssist:
					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"party_edit_page", 
						PageSwitchManager.Effect.Loading, 
						PageSwitchManager.LoadType.Normal,
						new PartyEditPagePretask(PartyEditRuntimeModel.EditMode.QuestAssist, false));
					break;
				case PartyEditRuntimeModel.EditMode.JointQuestAssist:
					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"joint_party_edit_page", 
						PageSwitchManager.Effect.Loading, 
						PageSwitchManager.LoadType.Normal,
						new JointPartyEditPagePretask(PartyEditRuntimeModel.EditMode.QuestAssist));
					break;
				default:
					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"party_edit_page", 
						PageSwitchManager.Effect.Loading, 
						PageSwitchManager.LoadType.Normal,
						new PartyEditPagePretask(3,false));
					break;
			}
		}
	}
	
	//警告ウィンドウの「はい」ボタン
	public void OnWarningWindowOKButtonClicked()
	{
		// Undoes the popup state: hides the warning, gives input back to the Default layer and
		// returns the footer to its own layer.
		WarningWindow.SetActive(false);
		
		if(NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	//ロングタップ
	public void OnLongPressWithSender(GameObject sender)
	{
		UnitBaseController unit = sender.GetComponent<UnitBaseController>();
		if(unit == null)
		{
			return;
		}
		
		// Requests the full data for the pressed unit by its unitDataId. The reply arrives in
		// OnReceiveEntireUnitInfo.
		MsgPackDataAPI msg = MsgPackDataAPI.CreateConnection<EntireUnitRes>("/unit/get_entire_unit" + "?unit_data_id=" + unit.UnitModel.unitDataId,OnReceiveEntireUnitInfo);
		Singleton<BasicConnectionUtility>.Instance.StartConnection(msg);
	}
	
	//ユニット詳細戻るボタン
	public void OnUnitDetailReturnButtonClicked()
	{
		// Mirror of the lock in OnReceiveEntireUnitInfo. It re-enables each card's collider,
		// button message and drag component, and restores stickyPress.
		UnitDetailWindow.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		
		foreach (Transform child in UIGrid.transform)
		{			
			BoxCollider boxCollider = child.gameObject.GetComponent<BoxCollider>();
			if(boxCollider != null)
			{
				boxCollider.enabled = true;
			}

			UICustomButtonMessage sendMessage = child.gameObject.GetComponent<UICustomButtonMessage>();
			if(sendMessage != null)
			{
				sendMessage.enabled = true;
			}

			
			UIDragPanelContents contents = child.gameObject.GetComponent<UIDragPanelContents>();
			if(contents != null)
			{
				contents.enabled = true;
			}
		}
		NGUICamera.stickyPress = true;
	}
	
	//ユニット詳細情報表示
	private void OnReceiveEntireUnitInfo(EntireUnitRes res)
	{
		// On success, every card's collider, button message and drag component is turned off, so
		// the grid cannot be tapped or scrolled behind the window.
		if(res.header.IsSuccess())
		{
			foreach (Transform child in UIGrid.transform)
			{
				BoxCollider boxCollider = child.gameObject.GetComponent<BoxCollider>();
				if(boxCollider != null)
				{
					boxCollider.enabled = false;
				}
				
				UICustomButtonMessage sendMessage = child.gameObject.GetComponent<UICustomButtonMessage>();
				if(sendMessage != null)
				{
					sendMessage.enabled = false;
				}

				UIDragPanelContents contents = child.gameObject.GetComponent<UIDragPanelContents>();
				if(contents != null)
				{
					contents.enabled = false;
				}
			}
			NGUICamera.stickyPress = false;
			
			UnitName.text = res.unit.unitMst.name;
			UnitCost.text = res.unit.unitMst.deckCost + "";
			// Names are passed to ReplaceNewLine with an empty string, while the statements below
			// pass "nl".
			UnitMateria.text = UILabelUtility.ReplaceNewLine(res.unit.materiaMst.name, string.Empty);
			UnitSpecialSkill.text = UILabelUtility.ReplaceNewLine(res.unit.unitMst.superSkillMst.name, string.Empty);
			UnitSpecialSkillStatement.text = UILabelUtility.ReplaceNewLine(res.unit.unitMst.superSkillMst.statement, "nl");
			UnitLeaderSkill.text = UILabelUtility.ReplaceNewLine(res.unit.unitMst.leaderSkill.name, string.Empty);
			UnitLeaderSkillStatement.text = UILabelUtility.ReplaceNewLine(res.unit.unitMst.leaderSkill.statement, "nl");
			
			// protectUnitSkill equal to 1 becomes clearLevel 0, shown as locked; any other value
			// becomes 1, shown as learned.
			setUnitSkill(1, res.unit.protectUnitSkill1 == 1 ? 0 : 1, res.unit.unitMst.unitSkill1.name, res.unit.unitMst.unitSkill1.statement);
			setUnitSkill(2, res.unit.protectUnitSkill2 == 1 ? 0 : 1, res.unit.unitMst.unitSkill2.name, res.unit.unitMst.unitSkill2.statement);

			UnitDetailWindow.SetActive(true);
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		}
		else
		{
			// On failure only a warning is logged; the window stays closed and the grid stays
			// interactive.
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	/// <summary>
	/// idx selects the label pair for skill 1 or 2; other values change nothing. An empty skill
	/// name shows "なし" and "-" whatever clearLevel is. clearLevel 0 shows the locked title and the
	/// unlock hint; otherwise the name and trimmed statement are shown.
	/// </summary>
	private void setUnitSkill(int idx, int clearLevel, string skill, string skill_statement = "")
	{
		string noneSkill = "なし";
		string noneStatement = "-";
		string skillTitle = "未獲得";
		string skillStatement = "ユニットストーリーをクリアで開放";
		
		switch(idx)
		{
		case 1://ユニットスキル1
			if(skill == string.Empty)
			{
				UnitSkill1.text = noneSkill;
				UnitSkill1Statment.text = noneStatement;
			}
			else
			{
				//ユニットストーリーをクリアで習得可能
				if(clearLevel == 0)
				{
					UnitSkill1.text = skillTitle;
					UnitSkill1Statment.text = skillStatement;
				}
				else
				{
					UnitSkill1.text = skill;
					UnitSkill1Statment.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(), "nl");
				}
			}
			break;
		case 2://ユニットスキル２
			if(skill == string.Empty)
			{
				UnitSkill2.text = noneSkill;
				UnitSKill2Statment.text = noneStatement;
			}
			else
			{
				//ユニットストーリーをクリアで習得可能
				if(clearLevel == 0)
				{
					UnitSkill2.text = skillTitle;
					UnitSKill2Statment.text = skillStatement;
				}
				else
				{
					UnitSkill2.text = skill;
					UnitSKill2Statment.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(), "nl");
				}
			}
			break;
		}
	}
}
