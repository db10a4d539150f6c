/*
 * Drives a screen for editing five parties of five unit slots each. It keeps a working copy of the
 * stored PartyModel array in party_model and binds each slot's PartySelectBaseController, found
 * through fixed child names such as Unit_1..Unit_5 and Unit_Sprite_BG, to a unit model. OnEnable
 * clones the stored parties, applies any unit chosen on the unit selection page through the static
 * InChangeUnit, fills in missing leaders and partners, then refreshes arrows, cost and skills
 * through CheckIndex. Handlers share lockType, isUnitDrag and the UICamera event masks as a guard
 * against overlapping actions; EnableCamera lifts the camera part after a delay. OnUpdateParty
 * compares the slots with the stored parties and keeps the result in
 * PartyEditRuntimeModel.saveParties, which SaveParty posts to /party/saveParties when the page is
 * disabled or left. In the first party tutorial most controls are greyed and only the tutorial
 * slot button that matches TutorialManager.ppt_id is wired.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PartyEditPageController : UIControllerBase
{
	/// <summary>
	/// Page layout modes for the static PageSettings; OnEnable copies the current value into
	/// SkillGroup, and the return button resets it to DEFAULT_SETTINGS.
	/// </summary>
	public const int   DEFAULT_SETTINGS     = 0;
	public const int   MAP_SETTINGS         = 1;
	public const int   PARTY_SELECT_SETTINGS = 2;
	/// <summary>
	/// Values for the static sendType; with SEND_TYPE_DEFAULT, RegisterUIButtons hides the return
	/// button instead of wiring it.
	/// </summary>
	public const int   SEND_TYPE_DEFAULT    = 0;
	public const int   SEND_TYPE_QUEST_EDIT = 1;
	// PartyEditPagePretask "from" values: back from the unit choice, and from training.
	public const int   EDIT_MODE_2          = 2;
	public const int   EDIT_MODE_3          = 3;
	private const int  VIEW_TYPE_BASE  = 1;
	private const int  VIEW_TYPE_CHANGE  = 2;

	/// <summary>
	/// NormalBG is the frame sprite name written onto a slot when it stops being the leader.
	/// </summary>
	public string NormalBG;
	public string FriendBG;
	public string LeaderBG;
	
	/// <summary>
	/// The event masks of these two cameras also act as an input lock: handlers set them to
	/// Config.LAYER_NONE, several handlers return early while MainCamera has that mask, and
	/// EnableCamera restores them.
	/// </summary>
	public UICamera MainCamera;
	public UICamera Front2DCamera;
	public GameObject LeaderChangeButton;
	public GameObject LeaderCancellButton;
	public GameObject MaskPanel;
	public GameObject ReturnButton;
	public GameObject ClearButton;
	public UIGradientLabel ReturnButtonLabel;
	public UIGradientLabel SaleButtonLabel;
	public UIGradientLabel ClearButtonLabel;
	public UIGradientLabel SkillButtonLabel;
	public UIGradientLabel LeaderChangeButtonLabel;
	/// <summary>
	/// One root per party, indexed like party_model. Under its first child are the slots
	/// Unit_1..Unit_5, and each slot has a Unit_Sprite_BG child that carries the slot controller.
	/// </summary>
	public GameObject[] Parties;
	/// <summary>
	/// Party tab buttons. partyDic maps their names to party indices, and CheckIndex toggles on the
	/// tab of the selected party.
	/// </summary>
	public GameObject [] PartyButton;
	public GameObject StatusButton;
	/// <summary>
	/// Arrow icons indexed by slot 0..4, shown over the units that may become leader during a
	/// leader change.
	/// </summary>
	public GameObject[] UpIcons;
	public GameObject SkillButton;
	public GameObject LeftButton;
	public GameObject RightButton;
	/// <summary>
	/// Rebuilt by RegisterUIButtons from the objects tagged PartyEditUnit; each one opens unit
	/// selection for its slot.
	/// </summary>
	public GameObject[] ChangeUnitButtons;
	public GameObject DecisionPopupWindow;
	public GameObject DecisionOkButton;
	public UILabel DecisionLabel;
	public GameObject ClearPopupWindow;
	public GameObject ClearYesButton;
	public GameObject ClearNoButton;
	public UILabel ClearLabel;
	public UIGradientLabel PartyClearLabel;

	/// <summary>
	/// Slot buttons used in the first party tutorial; entries 0..2 are registered or greyed one at
	/// a time according to ppt_id.
	/// </summary>
	public GameObject[] TutorialButton;
	public GameObject TutorialButtonLeader;

	public UILabel CostLabel;


	public UICamera NGUICamera;
	public GameObject Panel;
	/// <summary>
	/// Holding area during a leader change. Eligible slots are reparented here, and OnLeaderSelect
	/// moves them back under the selected party.
	/// </summary>
	public GameObject TempPanel;

	/// <summary>
	/// Set while a leader change is open so a second press of the leader button is ignored;
	/// OnLeaderSelect and OnSaveParty clear it.
	/// </summary>
	private bool inLeaderChange = false;
	public int DefaultIndex { get; set; }
	/// <summary>
	/// Slot index 0..4 of the selected party's frame_leader and frame_partner slots, set by
	/// GetCurrentLeaderAndFriend and kept at -1 until a match is found.
	/// </summary>
	private int currentLeaderIndex = -1;
	private int currentFriendIndex = -1;
	private GameObject currentLeader = null;
	private GameObject currentFriend = null;
	/// <summary>
	/// Working copy of the stored parties, one clone per stored PartyModel made in OnEnable; the
	/// slot controllers are bound to the stored unit models, not to these clones.
	/// </summary>
	public PartyModel[] party_model;
	private UserDataModel user_data;
	/// <summary>
	/// The slot in the changed unit's party whose model has isPartnerUnit == 1. After the selection
	/// page returns, its status is corrected against the new leader's level.
	/// </summary>
	private Transform InChangePartyPartner;
	/// <summary>
	/// Static so it survives the trip to the unit selection page. While it is non-null, OnEnable
	/// keeps the existing slot bindings, and UpdateChangedUnit applies the chosen unit to this slot
	/// and then sets it back to null.
	/// </summary>
	public 	static  GameObject InChangeUnit = null;
	/// <summary>
	/// While true, OnDisable posts pending changes. The return path clears it once it has saved, or
	/// once it has found nothing to save.
	/// </summary>
	private bool needSaveParty = false;
	/// <summary>
	/// Maps tab button names to party index 0..4. It is filled only outside the first party
	/// tutorial, and TryGetValue leaves a lookup at 0 when the name is missing.
	/// </summary>
	private  Dictionary<string, int> partyDic = new Dictionary<string, int>();
	private bool mustSwitchPage = true;
	/// <summary>
	/// Status view page shared by all slots; OnChangeUnitStatus alternates it between 1 and 2.
	/// </summary>
	private int NowStatus = 1;
	/// <summary>
	/// Gates the status rotation in Update; OnLeaderChangeButtonClicked turns it off and
	/// OnLeaderSelect turns it back on.
	/// </summary>
	private bool isTimer = true;
	public 	static int PageSettings = 0;
	private bool batleIcon = false;
	public static  int  sendType = 0;
	/// <summary>
	/// Seconds counted toward the next status rotation, reset to 0 after each rotation.
	/// </summary>
	private float timer = 0;

	public PartySkillGroup SkillGroup;
	public GameObject SelectionShortPage;

	/// <summary>
	/// Which action holds the input lock. Each guarded handler sets it on entry and puts it back to
	/// None before returning, except the clear flow, which keeps it until Yes or No is pressed.
	/// </summary>
	public enum LockType
	{
		None,
		UnitDrag,
		PartyChange,
		LeaderChange,
		PartyClear,
		ViewChange,
		UnitChange
	}

	private LockType lockType = LockType.None;
	/// <summary>
	/// True between OnLock and OnUnLock while a unit is being dragged; the other guarded handlers
	/// do nothing while it is set.
	/// </summary>
	private bool isUnitDrag = false;
	/// <summary>
	/// Makes the ppt_id 9221 block in Update run only once for this component, since nothing sets
	/// it back to false.
	/// </summary>
	private bool passedPptId9222 = false;

	/// <summary>
	/// In the first party tutorial, turns off every slot collider and greys the leader change and
	/// skill buttons. Otherwise it fills partyDic, moves the selector to party 0 immediately and
	/// deletes the stored PageHistoryRuntimeModel.
	/// </summary>
	void  Awake()
	{
		// チュートリアルの初回パーティ編成の場合
		if (TutorialManager.IsFirstPartySelect())
		{
			// The argument is the enabled state given to the colliders, so false switches them
			// off.
			DisableAllUnit(false);
			UnregistUIButton(LeaderChangeButton);
			LeaderChangeButton.GetComponent<BoxCollider>().enabled = false;
			LeaderChangeButton.GetComponentInChildren<UISprite>().color = Color.gray;
			LeaderChangeButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
			if (SkillButton != null) {
				UnregistUIButton(SkillButton);
				SkillButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
		}
		else
		{
			partyDic.Add ("Button_Party_1",0);
			partyDic.Add ("Button_Party_2",1);
			partyDic.Add ("Button_Party_3",2);
			partyDic.Add ("Button_Party_4",3);
			partyDic.Add ("Button_Party_5",4);
			DefaultIndex = 0;

			if (Panel != null)
	                {
	                    Panel.GetComponent<SelectorPanel>().GoIndex(DefaultIndex, true);
	                }

			Singleton<DataBase>.Instance.DeleteModel<PageHistoryRuntimeModel>();
		}
	}

	/// <summary>
	/// Wires the page's buttons to their handler names. OnEnable calls it only outside the first
	/// party tutorial, and it also re-enables the leader change, return, clear and skill buttons.
	/// </summary>
	private void RegisterUIButtons()
	{
		RegistUIButton(LeaderChangeButton,"OnLeaderChangeButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		LeaderChangeButton.GetComponentInChildren<UISprite>().color = Color.white;
		LeaderChangeButton.GetComponent<UIButton>().isEnabled = true;

		// The return button is wired only when the page was opened with a non-default sendType;
		// with the default it is hidden.
		if (PartyEditPageController.sendType == PartyEditPageController.SEND_TYPE_DEFAULT)
		{
			ReturnButton.SetActive(false);
		}
		else if (ReturnButton != null)
		{
			RegistUIButton(ReturnButton,"OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			ReturnButton.GetComponent<UIButton>().isEnabled = true;
		}

		if (ClearButton != null)
		{
			RegistUIButton(ClearButton,"OnClearButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			ClearButton.GetComponent<UIButton>().isEnabled = true;
		}

		if (SkillButton != null)
		{
			RegistUIButton(SkillButton,"OnSkillButtonClicked", UIButtonMessage.Trigger.OnClick, 0.0f);
			SkillButton.GetComponent<UIButton>().isEnabled = true;
		}

		if (PartyButton != null) {
			foreach (GameObject party in PartyButton) {
				RegistUIButton (party, "OnPartyButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			}
		}

		if (LeftButton != null) {
			RegistUIButton (LeftButton, "OnLeftButtonClicked", UIButtonMessage.Trigger.OnClick, 0.0f);
		}

		if (RightButton != null) {
			RegistUIButton (RightButton, "OnRightButtonClicked", UIButtonMessage.Trigger.OnClick, 0.0f);
		}

		if (ClearNoButton != null) {
			 RegistUIButton (ClearNoButton, "OnClearNoButtonClicked",UIButtonMessage.Trigger.OnClick,0.5f,"cancel01");;
		}

		if (ClearYesButton != null) {
			RegistUIButton (ClearYesButton, "OnClearYesButtonClicked",UIButtonMessage.Trigger.OnClick,0.5f);;
		}

		if (DecisionOkButton != null) {
			RegistUIButton (DecisionOkButton, "OnDecisionOkButtonClicked",UIButtonMessage.Trigger.OnClick,0.5f,"close01");;
		}

		// FindGameObjectsWithTag returns only active objects, so a slot button that is inactive at
		// this moment gets no handler and is missing from ChangeUnitButtons.
		ChangeUnitButtons = GameObject.FindGameObjectsWithTag ("PartyEditUnit");

		if (LeaderCancellButton != null) {
			RegistUIButton (LeaderCancellButton, "OnLeaderCancellButtonClicked",UIButtonMessage.Trigger.OnClick,0.5f);
		}

		foreach (GameObject button in ChangeUnitButtons) {
			RegistUIButton (button, "OnChangeUnitButtonClicked",UIButtonMessage.Trigger.OnClick,0.5f);
		}
	}

	/// <summary>
	/// Sets up the page on every activation: wires buttons or applies the tutorial restrictions,
	/// loads the user and party data, binds the slots, applies a returned unit choice, refreshes
	/// the display, and arms the save on disable.
	/// </summary>
	void OnEnable() 
	{
		if (MainCamera != null)
		{
		    MainCamera.gameObject.SetActive(true);
		}
		SetAtlasTexture();

		// Tutorial branch: slot grids, clear, leader change and tab buttons are shut off. Two
		// frames later one tutorial slot button is wired according to ppt_id, and the overlay page
		// is loaded on top.
		if(TutorialManager.IsFirstPartySelect())
		{
			setEnebledUnitGridCollider(false);
			ClearButton.GetComponent<UIButton>().isEnabled = false;
			ClearButton.GetComponentInChildren<UIGradientLabel>().color = Color.gray;
			LeaderChangeButton.GetComponent<UIButton>().isEnabled = false;
			LeaderChangeButton.GetComponentInChildren<UIGradientLabel>().color = Color.gray;
			foreach ( GameObject party in PartyButton )
			{
				party.GetComponent<UIToggle>().enabled =false;
				UnregistUIButton(party);
			}

			Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(2, () => {
				// Each ppt_id branch leaves one of TutorialButton[0..2] registered and greys the
				// others; the 9221 branch greys all three and wires only the decision OK button.
				if(TutorialManager.ppt_id==215)
				{
					RegistUIButton (TutorialButton[1], "OnChangeUnitButtonClicked",UIButtonMessage.Trigger.OnClick,0.5f);
					UnregistUIButton(TutorialButton[0]);
					TutorialButton[0].GetComponent<UISprite>().color = Color.gray;
					UnregistUIButton(TutorialButton[2]);
					TutorialButton[2].GetComponent<UISprite>().color = Color.gray;
					UnregistUIButton(TutorialButtonLeader);
					TutorialButtonLeader.GetComponent<UISprite>().color = Color.gray;
					// The step moves on before the overlay loads, so a later enable takes the 9217
					// branch.
					TutorialManager.ppt_id = 9217;
					FooterMenuRuntimeModel uiTabModel = FooterMenuRuntimeModel.Get();
					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"tutorial_overlay_page",
						PageSwitchManager.Effect.None,
						PageSwitchManager.LoadType.Additional
					);
				}
				else if(TutorialManager.ppt_id==9217)
				{
					RegistUIButton (TutorialButton[1], "OnChangeUnitButtonClicked",UIButtonMessage.Trigger.OnClick,0.5f);
					TutorialButton[1].GetComponent<UISprite>().color = Color.white;
					UnregistUIButton(TutorialButton[0]);
					TutorialButton[0].GetComponent<UISprite>().color = Color.gray;
					UnregistUIButton(TutorialButton[2]);
					TutorialButton[2].GetComponent<UISprite>().color = Color.gray;
					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"tutorial_overlay_page",
						PageSwitchManager.Effect.None,
						PageSwitchManager.LoadType.Additional
					);
				}
				else if(TutorialManager.ppt_id==9219)
				{
					RegistUIButton (TutorialButton[2], "OnChangeUnitButtonClicked",UIButtonMessage.Trigger.OnClick,0.5f);
					TutorialButton[2].GetComponent<UISprite>().color = Color.white;
					UnregistUIButton(TutorialButton[0]);
					TutorialButton[0].GetComponent<UISprite>().color = Color.gray;
					UnregistUIButton(TutorialButton[1]);
					TutorialButton[1].GetComponent<UISprite>().color = Color.gray;
					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"tutorial_overlay_page",
						PageSwitchManager.Effect.None,
						PageSwitchManager.LoadType.Additional
					);
				}
				else if(TutorialManager.ppt_id==9221)
				{
					UnregistUIButton(TutorialButton[0]);
					TutorialButton[0].GetComponent<UISprite>().color = Color.gray;
					UnregistUIButton(TutorialButton[1]);
					TutorialButton[1].GetComponent<UISprite>().color = Color.gray;
					UnregistUIButton(TutorialButton[2]);
					TutorialButton[2].GetComponent<UISprite>().color = Color.gray;

					if (DecisionOkButton != null) {
						RegistUIButton (DecisionOkButton, "OnDecisionOkButtonClicked",UIButtonMessage.Trigger.OnClick,0.5f);
					}

					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"tutorial_overlay_page",
						PageSwitchManager.Effect.None,
						PageSwitchManager.LoadType.Additional
					);
				}
			});
		}
		else {
			setEnebledUnitGridCollider(true);
			RegisterUIButtons ();
		}

		// The user record supplies the deck cost limit for UpdateCost. The rest of the setup runs
		// only when at least one stored party exists.
		this.user_data = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		PartyModel[] partyModel = Singleton<DataBase>.Instance.GetModel<PartyModel[]>();

		if (partyModel != null && partyModel.Length>0)
		{
			// A fresh entry clones the stored parties into party_model and binds every slot
			// controller to the stored unit model. When returning from unit selection
			// (InChangeUnit set), the existing bindings and working copy are kept.
			if(InChangeUnit==null)
			{
				party_model = new PartyModel[5];
				int i = 0;

				foreach(PartyModel model in Singleton<DataBase>.Instance.GetModel<PartyModel[]>())
				{
					PartyModel PModel = ScriptableObject.CreateInstance <PartyModel> ();
					PModel = model.Clone();
					party_model[i] = PModel;
					i++;
				}

				// モデルのセット、グローバルなデータとしたいので、変更を加えたらシステムを見直します。
				int j = 0;
				int k = 0;
				// j walks the parties and k the slots; k is declared outside the inner loop, so it
				// is reset to 0 after each party.
				foreach(GameObject party in Parties)
				{
					for(;k<5;k++)
					{
						Transform item = party.transform.GetChild(0).FindChild("Unit_"+(k+1)).FindChild("Unit_Sprite_BG");
						item.gameObject.GetComponent<PartySelectBaseController>().ShowPartner = PartyRuntimeModel.Get().ShowPartner;
						item.gameObject.GetComponent<PartySelectBaseController>().isEditPage = true;
						item.gameObject.GetComponent<PartySelectBaseController>().model = Singleton<DataBase>.Instance.GetModel<PartyModel[]>()[j].partyUnit[k];
						item.gameObject.GetComponent<PartySelectBaseController>()._init=false;
					}
					j++;
					k=0;
				}

			}

			// Order matters: the returned unit is applied first, then missing leaders and partners
			// are filled in, then CheckIndex refreshes the selected party.
			UpdateChangedUnit();
			CheckLeaderAndPartner();
			CheckIndex();
		}

		SkillGroup.CachedPageSettings = PageSettings;
		InitPartySkillGroup();


		// Arms saving on disable for this activation.
		needSaveParty = true;
		mustSwitchPage = true;
		// The leader lookup runs 0.1 s later and is retried every 0.1 s by
		// initCurrentLeaderAndFriend until a frame_leader slot is found.
		Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.1f, () => {
			initCurrentLeaderAndFriend();
		});

		// In the tutorial the return, clear, skill and arrow buttons also lose their colliders and
		// turn grey, so they ignore touches as well as looking disabled.
		if (TutorialManager.IsFirstPartySelect()) {
			if (ReturnButton != null) {
				ReturnButton.GetComponent<BoxCollider> ().enabled = false;
				ReturnButton.GetComponentInChildren<UISprite> ().color = Color.gray;
				ReturnButtonLabel.GetComponent<UIGradientLabel> ().color = Color.gray;
			}

			if (ClearButton != null) {
				ClearButton.GetComponent<BoxCollider> ().enabled = false;
				ClearButton.GetComponentInChildren<UISprite> ().color = Color.gray;
				ClearButtonLabel.GetComponent<UIGradientLabel> ().color = Color.gray;
			}

			if (SkillButton != null) {
				SkillButton.GetComponent<BoxCollider> ().enabled = false;
				SkillButton.GetComponentInChildren<UISprite> ().color = Color.gray;
				SkillButtonLabel.GetComponent<UIGradientLabel> ().color = Color.gray;
			}

			if (LeftButton != null) {
				LeftButton.GetComponent<BoxCollider> ().enabled = false;
				LeftButton.GetComponentInChildren<UISprite> ().color = Color.gray;
				LeftButton.GetComponent<UIButton>().enabled = false;
			}

			if (RightButton != null) {
				RightButton.GetComponent<BoxCollider> ().enabled = false;
				RightButton.GetComponentInChildren<UISprite> ().color = Color.gray;
				RightButton.GetComponent<UIButton>().enabled = false;
			}
		}

		// Applies the saved name display mode to every status view in the scene.
		SetSkillPreferences();

		// Each activation starts with both input guards released.
		this.lockType = LockType.None;
		this.isUnitDrag = false;
	}

    public void Update()
    {
		// Once per component, when the tutorial reaches ppt_id 9221 and no page switch is running,
		// the tab buttons are disabled. Four frames later, if ppt_id is still 9221, the tutorial
		// slot buttons are greyed and only the decision OK button is wired.
		if(!this.passedPptId9222
			&& TutorialManager.IsFirstPartySelect()
			&& TutorialManager.ppt_id == 9221
			&& !Singleton<PageSwitchManager>.Instance.IsPageSwitching()
		){
			this.passedPptId9222 = true;
			foreach ( GameObject party in PartyButton )
			{
				party.GetComponent<UIToggle>().enabled =false;
				UnregistUIButton(party);
			}

			Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(4, () => {
				if(TutorialManager.ppt_id == 9221){
					UnregistUIButton(TutorialButton[0]);
					TutorialButton[0].GetComponent<UISprite>().color = Color.gray;
					UnregistUIButton(TutorialButton[1]);
					TutorialButton[1].GetComponent<UISprite>().color = Color.gray;
					UnregistUIButton(TutorialButton[2]);
					TutorialButton[2].GetComponent<UISprite>().color = Color.gray;

					if (DecisionOkButton != null) {
						RegistUIButton (DecisionOkButton, "OnDecisionOkButtonClicked",UIButtonMessage.Trigger.OnClick,0.5f);
					}
				}
			});
		}

        // The status view rotates on a timer. Math.Floor(timer) % 3 == 2 first holds once timer
        // reaches 2.0 (for example 2.01 s floors to 2), so the view switches about every two
        // seconds and timer restarts from 0.
        if (isTimer == true)
        {
            timer += Time.deltaTime;
            if (Math.Floor(timer) % 3 == 2)
            {
                OnChangeUnitStatus();
                timer = 0;
            }
        }
    }

	/// <summary>
	/// Flips NowStatus between 1 and 2 and passes it to the UnitStatusBaseController under every
	/// slot of every party.
	/// </summary>
	void OnChangeUnitStatus()
    {
        if (NowStatus == 1)
        {
            NowStatus = 2;
        }
        else
        {
            NowStatus = 1;
        }

        foreach (GameObject party in Parties)
        {
            for (int k = 0; k < 5; k++)
            {
                Transform item = party.transform.GetChild(0).FindChild("Unit_" + (k + 1)).FindChild("Unit_Sprite_BG").FindChild("Sprite_Status_Bg");
                UnitStatusBaseController unitStatusBaseController = item.gameObject.GetComponent<UnitStatusBaseController>();
                unitStatusBaseController.OnChangeStatus(NowStatus);
            }
        }
    }

	/// <summary>
	/// Polls every 0.1 s and stops only once GetCurrentLeaderAndFriend has set currentLeaderIndex,
	/// so it keeps rescheduling for as long as the selected party shows no leader frame.
	/// </summary>
	private void initCurrentLeaderAndFriend(){
		GetCurrentLeaderAndFriend();
		if(this.currentLeaderIndex == -1){
			Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.1f, () => {
				initCurrentLeaderAndFriend();
			});
		}
	}

	void Start()
	{
		// The stored value is index+1, so "never saved" gives -1 and party 0 gives 0. Only indices
		// above 0 click a tab, one frame later, because party 0 is already shown after Awake.
		int lastindex = GetLastSelectedParty();

		if (lastindex > 0 && Singleton<CoroutineUtility>.Instance !=null){
			Singleton<CoroutineUtility>.Instance.WaitOneFrame(() => {
				OnPartyButtonClicked(PartyButton[lastindex]);
			});
		}
	}

	/// <summary>
	/// Posts pending edits when the page goes away; needSaveParty stays true until the return path
	/// clears it.
	/// </summary>
	void OnDisable()
	{
		if (TutorialManager.IsFirstPartySelectStart()){
			if (needSaveParty){
				OnSaveParty();
			}
		}

		if(needSaveParty){
			OnSaveParty();
		}
	}

	/// <summary>
	/// PlayerPrefs holds index+1 (written by OnReturnButtonClicked), so subtracting 1 gives 0..4,
	/// or -1 when nothing was saved.
	/// </summary>
	public int GetLastSelectedParty()
	{
		return PlayerPrefs.GetInt ("LastSelectedParty", 0) - 1;
	}		

	/// <summary>
	/// Reads party_model. Returns true when the party at index 0..4 has a leader slot holding a
	/// real unit (unitMstId &gt; 0); indices outside 0..4 give false.
	/// </summary>
	public bool CheckPartyNotCleard(int index)
	{
		if (index < 0 || index > 4) return false;
		for (int i = 0; i < this.party_model[index].partyUnit.Length; ++i) {
			if (party_model[index].partyUnit[i].isLeaderUnit == 1 && party_model[index].partyUnit[i].unitMstId > 0) {
				return true;
			}
		}
		return false;		
	}

	/// <summary>
	/// Blocks NGUICamera events for time seconds and then restores the default layer mask; it must
	/// be started as a coroutine for the restore to run.
	/// </summary>
	private IEnumerator DisableNguiCameraTemporary(float time) {
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
		yield return new WaitForSeconds(time);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
	}

	/// <summary>
	/// Opens leader-change mode: mutes both cameras, stops the status rotation, moves eligible
	/// slots into TempPanel through DisableButtonInLeaderChange, and swaps the change button for
	/// the cancel button. The cameras come back after 1 s, and OnLeaderSelect or the cancel button
	/// ends the mode.
	/// </summary>
	public void OnLeaderChangeButtonClicked()
	{
	    
		if (isUnitDrag == false && lockType == LockType.None) 
		{
			lockType = LockType.LeaderChange;

			// A muted MainCamera means another transition is still running, so the press is
			// dropped and the lock released.
			if (MainCamera != null && MainCamera.GetComponent<UICamera>().eventReceiverMask == 1 << Config.LAYER_NONE)
			{
				lockType = LockType.None;
				return;
			}

			MainCamera.eventReceiverMask = (1 << Config.LAYER_NONE);
			Front2DCamera.eventReceiverMask = (1 << Config.LAYER_NONE);
			isTimer = false;
	        // With no known leader, or with a change already open, only the camera restore is
	        // scheduled.
	        if (currentLeaderIndex == -1 || inLeaderChange == true)
			{
				StartCoroutine(EnableCamera(1.0f));
				lockType = LockType.None;
	            return;
	        }
	        inLeaderChange = true;

	        // Re-reads leader and partner so that DisableButtonInLeaderChange hides the arrows on
	        // the right slots.
	        GetCurrentLeaderAndFriend();
	        DisableButtonInLeaderChange();
			// Footer input is switched off here; OnLeaderSelect restores it.
			FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, true);
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
			StartCoroutine(EnableCamera(1.0f));


	        LeaderChangeButton.SetActive(false);
	        LeaderCancellButton.SetActive(true);
	        MaskPanel.SetActive(true);
			lockType = LockType.None;
    	}
	}

	/// <summary>
	/// A stored -1 means OnSkillButtonClicked has not saved a mode yet. Otherwise the stored int is
	/// cast back to ShowNameType and applied to every status view in the scene.
	/// </summary>
	public void SetSkillPreferences()
	{
        int preference = PlayerPrefs.GetInt("party_edit_page_preference", -1);
        if (preference == -1)
        {
            return;
        }
        UnitStatusBaseController[] controllers = UnityEngine.Object.FindObjectsOfType<UnitStatusBaseController>();
        foreach (UnitStatusBaseController c in controllers)
        {
            c.showType = (UnitStatusBaseController.ShowNameType)preference;
            c.SetNameType(c.showType);
        }
	}

    /// <summary>
    /// Advances every status view's name mode through RefreshNameType and saves the mode of the
    /// first view found, so SetSkillPreferences can restore it on the next enable. With no views
    /// found, -1 is saved, which reads as unset.
    /// </summary>
    public void OnSkillButtonClicked()
    {
        if (isUnitDrag == false && lockType == LockType.None)
        {
			lockType = LockType.ViewChange;
            int prefer = -1;
            //リストのStatusのSkill表示を全消し
            UnitStatusBaseController[] controllers = UnityEngine.Object.FindObjectsOfType<UnitStatusBaseController>();
            foreach (UnitStatusBaseController c in controllers)
            {
                c.RefreshNameType();
                if (prefer == -1)
                {
                    prefer = (int)c.showType;
                }
            }
			PlayerPrefs.SetInt("party_edit_page_preference", prefer);
			lockType = LockType.None;
        }

    }

    /// <summary>
    /// After time seconds, puts the main camera back on the default layer and the front 2D camera
    /// on its own layer. Handlers that mute input start this to end the lock.
    /// </summary>
    IEnumerator EnableCamera(float time = 0.8f)
    {
        yield return new WaitForSeconds(time);
	
        if (MainCamera != null)
        {
            MainCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        }

        if (Front2DCamera != null)
        {
            Front2DCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_FRONT2D);
        }
    }

	/// <summary>
	/// Sets every slot's Unit_Sprite_BG collider to the given value, so the default true enables
	/// them and false disables them.
	/// </summary>
	public void DisableAllUnit(bool disable=true)
	{
		foreach(GameObject party in Parties)
		{
			for(int k=0;k<5;k++)
			{
				Transform item = party.transform.GetChild(0).FindChild("Unit_"+(k+1)).FindChild("Unit_Sprite_BG");
				item.gameObject.GetComponent<BoxCollider>().enabled = disable;
			}
		}
	}

    /// <summary>
    /// Moves the selector to the party mapped from the tab's name; a tab for the party already
    /// shown does nothing. Input is muted, and EnableCamera restores it 0.8 s later.
    /// </summary>
    public void OnPartyButtonClicked(GameObject sender)
    {
        if (isUnitDrag == false && lockType == LockType.None)
        {
			lockType = LockType.PartyChange;

			int PartyId = 0;
	        // A name missing from partyDic leaves PartyId at 0.
	        partyDic.TryGetValue(sender.name, out PartyId);
	        int selectParty = getSelectorIndex();
	        if (PartyId == selectParty)
			{
				lockType = LockType.None;
	            return;
	        }

			if (MainCamera != null)
	        {
	            MainCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
	        }

	        if (Front2DCamera != null)
	        {
	            Front2DCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
	        }

			// All tabs are enabled first, then only the pressed one is disabled.
			foreach (GameObject party in PartyButton)
			{
	            party.GetComponent<UIButton>().isEnabled = true;
	        }
	        sender.GetComponent<UIButton>().isEnabled = false;

	        int partyIndex = 0;
	        partyDic.TryGetValue(sender.name, out partyIndex);

	        if (Panel != null)
	        {
	            Panel.GetComponent<SelectorPanel>().GoIndex(partyIndex, false);
	        }

	        CheckIndex();
	        StartCoroutine(EnableCamera(0.8f));

			lockType = LockType.None;
    	}
	}

	/// <summary>
	/// Slot colliders stay off until SelectorPanel calls the GoLeft callback, so units cannot be
	/// grabbed while the panel moves. CheckIndex runs as soon as GoLeft returns and reads whatever
	/// Index the selector reports then.
	/// </summary>
	public void OnLeftButtonClicked()
	{
		if (isUnitDrag == false && lockType == LockType.None)
		{
			lockType = LockType.PartyChange;
			setEnebledUnitGridCollider(false);

			if (Panel != null)
	        {
				Panel.GetComponent<SelectorPanel>().GoLeft(()=>{setEnebledUnitGridCollider(true);});
	        }

	        CheckIndex();

			lockType = LockType.None;
		}
	}

	/// <summary>
	/// Mirror of OnLeftButtonClicked using GoRight.
	/// </summary>
	public void OnRightButtonClicked()
	{
		if (isUnitDrag == false && lockType == LockType.None)
		{
			lockType = LockType.PartyChange;
			setEnebledUnitGridCollider(false);

			if (Panel != null)
	        {
				Panel.GetComponent<SelectorPanel>().GoRight(()=>{setEnebledUnitGridCollider(true);});
	        }

	        CheckIndex();

			lockType = LockType.None;
		}
	}

	/// <summary>
	/// Enables or disables the collider on the first child of every slot in every party.
	/// </summary>
	private void setEnebledUnitGridCollider(bool enabled)
	{
		foreach(GameObject party in Parties)
		{
			for(int k=1;k<=5;k++)
			{
				Transform item = party.transform.GetChild(0).FindChild("Unit_"+k).GetChild(0);
				item.gameObject.GetComponent<BoxCollider>().enabled = enabled;
			}
		}
	}

	/// <summary>
	/// Central refresh for the selected party. It sets arrow availability at the ends (index 0 and
	/// 4), checks the matching tab, recomputes skills, cost and leader/clear availability, and
	/// stores the index in PartyEditRuntimeModel.SelectPartyIndex, which OnLock and OnUnLock read
	/// back.
	/// </summary>
	public void CheckIndex()
	{
	   	int selectIndex = getSelectorIndex();

        if (selectIndex == 0)
        {
            LeftButton.GetComponent<UIButton>().isEnabled = true;
            RightButton.GetComponent<UIButton>().isEnabled = false;
            RightButton.GetComponent<UIButton>().UpdateColor(false, true);
        }
        else if (selectIndex == 4)
        {
            LeftButton.GetComponent<UIButton>().isEnabled = false;
            RightButton.GetComponent<UIButton>().isEnabled = true;
            LeftButton.GetComponent<UIButton>().UpdateColor(false, true);
        }
        else
        {
            LeftButton.GetComponent<UIButton>().isEnabled = true;
            RightButton.GetComponent<UIButton>().isEnabled = true;
        }

        foreach (GameObject party in PartyButton)
        {
            party.GetComponent<UIButton>().isEnabled = true;
        }
        PartyButton[selectIndex].GetComponent<UIToggle>().value = true;

        UpdateSkillStatus();
		UpdateCost();
		CheckUnitNum();

		// A missing runtime model is created here, so a PartyEditRuntimeModel exists after the
		// first refresh.
		PartyEditRuntimeModel model = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
		if (model == null) {
			model = ScriptableObject.CreateInstance<PartyEditRuntimeModel>();
		}
		model.SelectPartyIndex = getSelectorIndex();
		Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel>(model);

		// In the tutorial both arrows stay disabled whatever the index is.
		if (TutorialManager.IsFirstPartySelect()) {
			RightButton.GetComponent<UIButton>().isEnabled = false;
			LeftButton.GetComponent<UIButton>().isEnabled = false;
		}
    }

    /// <summary>
    /// Ends leader-change mode. With a sender slot, it moves the leader frame and flag to that
    /// slot, clears them from the old leader on both the slot models and party_model, and corrects
    /// the partner's shown status. With null (cancel), only the restoration runs. Slots then return
    /// from TempPanel, the grid is refreshed, and OnUpdateParty records the change.
    /// </summary>
    public void OnLeaderSelect(GameObject sender)
    {
        // Dropped while MainCamera is muted, for example during the first second after the mode
        // opens.
        if (MainCamera != null && MainCamera.GetComponent<UICamera>().eventReceiverMask == 1 << Config.LAYER_NONE)
        {
            return;
        }
		if (MainCamera != null)
		{
		    MainCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
		}
		if (Front2DCamera != null)
		{
		    Front2DCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
		}
        isTimer = true;
        inLeaderChange = false;
        EnableButtonAfterLeaderChange();

        if (sender != null)
        {
            // The new leader is set up before the old one is reset, so currentLeader must still
            // point at the previous leader at this point.
            GameObject bg = sender.transform.FindChild("Unit_Sprite_BG").gameObject;
            bg.GetComponent<UISprite>().spriteName = "frame_leader";

            PartySelectBaseController newLeaderController = bg.GetComponent<PartySelectBaseController>();
            newLeaderController.model.isLeaderUnit = 1;
            newLeaderController.Init();

            currentLeader.transform.FindChild("Unit_Sprite_BG").gameObject.GetComponent<UISprite>().spriteName = NormalBG;
            currentLeader.transform.FindChild("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController>().model.isLeaderUnit = 0;
            currentLeader.transform.FindChild("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController>().Init();

            // Indices come from the last character of object names: an old leader under Party_3
            // gives 2, and a sender named Unit_4 gives 3. The names must therefore end in a single
            // digit 1..9.
            int partyIndex = int.Parse(currentLeader.transform.parent.parent.name.Substring(currentLeader.transform.parent.parent.name.Length - 1)) - 1;
            int unitIndex = int.Parse(sender.transform.name.Substring(sender.transform.name.Length - 1)) - 1;
            // The working copy gets the same swap, with currentLeaderIndex marking the old
            // leader's slot.
            party_model[partyIndex].partyUnit[unitIndex].isLeaderUnit = 1;
            party_model[partyIndex].partyUnit[currentLeaderIndex].isLeaderUnit = 0;

            PartySelectBaseController friendController = currentFriend.transform.FindChild("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController>();
            UnitStatusBaseController friendStatusController = friendController.transform.FindChild("Sprite_Status_Bg").gameObject.GetComponent<UnitStatusBaseController>();
            // A partner whose original level is above the new leader's level is shown at the
            // leader's level. For example, a level 60 partner under a level 40 leader is corrected
            // to 40; otherwise the original status is shown.
            if (friendController.model.originUnitLevel > newLeaderController.model.unitLevel)
            {
				friendStatusController.CorrectUnitStatus(newLeaderController.model.unitLevel);
                friendStatusController.UpdateCorrectStatus();
            }
            else
            {
                friendStatusController.UpdateOriginStatus();
            }
        }

        int selectIndex = getSelectorIndex();
        // Marks the party so that OnUpdateParty and WaitSaveParty count every slot as changed,
        // even when the unit ids match.
        party_model[selectIndex].leaderChanged = 1;
		if (selectIndex < 0) {
			selectIndex = 0;
		}

		Transform selectedParty = Panel.transform.GetChild(0).FindChild("Party_" + (selectIndex + 1)).GetChild(0);
		List<Transform> units = new List<Transform> ();

		//一時的なパネルからユニットを移動
        for(int i = 0, n = TempPanel.transform.childCount; i < n; i++) {
            // Units are collected first and reparented after the loop so that TempPanel's child
            // indices do not shift while it is being read; children that are not slots are
            // destroyed.
            Transform child = TempPanel.transform.GetChild(i);
            if (child.name.StartsWith ("Unit_")) {
                units.Add(child);
				UnregistUIButton (child.gameObject);

				if (child.gameObject.GetComponent<BoxCollider> () != null) {
					child.gameObject.GetComponent<BoxCollider> ().enabled = false;
				}

				child.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<BoxCollider>().enabled = true;
            } else {
                GameObject.Destroy(child.gameObject);
            }
        }

		foreach (Transform t in units) {
			t.parent = selectedParty;
		}

        TempPanel.SetActive(false);
        MaskPanel.SetActive(false);

		//一時的なパネルのユニットを全て戻す
		for (int i = 0; i < selectedParty.childCount; i++) {
			// Restores every slot of the selected party: the slot-level handler and collider are
			// removed or turned off, the Unit_Sprite_BG collider is turned on, and the card sprite
			// greyed by DisableButtonInLeaderChange is tinted white again.
			Transform unit = selectedParty.FindChild("Unit_" + (i + 1));
			if(unit != null){
				UnregistUIButton (unit.gameObject);

				if (unit.gameObject.GetComponent<BoxCollider> () != null) {
					unit.gameObject.GetComponent<BoxCollider> ().enabled = false;
				}

				unit.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<BoxCollider>().enabled = true;
				Transform card = unit.FindChild ("Unit_Sprite_BG/Unit");
				if(card.childCount > 0){
					SpriteRenderer sprite = card.GetChild( 0 ).GetComponentInChildren<SpriteRenderer>();
					if( sprite != null ){
						sprite.color = Color.white;
					}
				}
			}
		}

		// Change buttons become visible again, except the one on the partner slot, found when the
		// button's parent or grandparent is a Unit_Sprite_BG with the frame_partner sprite.
		foreach (GameObject button in ChangeUnitButtons) {
			GameObject parent = button.transform.parent.gameObject;
			if (parent != null && parent.name != "Unit_Sprite_BG") {
				parent = parent.transform.parent.gameObject;
				if (parent != null && parent.name == "Unit_Sprite_BG" && parent.GetComponent<UISprite> ().spriteName == "frame_partner") {
					button.SetActive (false);
					continue;
				}
			} else if (parent != null && parent.name == "Unit_Sprite_BG" && parent.GetComponent<UISprite> ().spriteName == "frame_partner") {
				button.SetActive (false);
				continue;
			}

			button.SetActive (true);
		}

        UpdateSkillStatus();
        // Deactivating and reactivating Panel makes Unity call OnDisable and OnEnable on the
        // components in its hierarchy.
        Panel.SetActive(false);
        Panel.SetActive(true);

		// Footer input, muted when the mode opened, is restored here.
		FooterMenuUtility.SetFooterCameraEventMask( Config.LAYER_FOOTERMENU, true );
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
        LeaderChangeButton.SetActive(true);
        LeaderCancellButton.SetActive(false);
        OnUpdateParty();
        StartCoroutine(EnableCamera(0.8f));
    }
	
	/// <summary>
	/// Opens unit selection for one slot. It mutes input, unregisters every change button,
	/// remembers the slot in InChangeUnit and its party's partner slot, and publishes a
	/// PartyEditRuntimeModel describing the slot. On return, OnEnable applies the choice through
	/// UpdateChangedUnit.
	/// </summary>
	public void OnChangeUnitButtonClicked(GameObject sender)
	{		
		if (isUnitDrag == false && lockType == LockType.None)
		{
			lockType = LockType.UnitChange;
			if (MainCamera.eventReceiverMask == 1 << Config.LAYER_NONE)
			{
				lockType = LockType.None;
				return;
			}

			if (MainCamera != null)
	        {
	            MainCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
	        }

	        if (Front2DCamera != null)
	        {
	            Front2DCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
	        }

			foreach (GameObject button in ChangeUnitButtons) {
				UnregistUIButton (button);
			}

			// Two parents above the button is the object carrying the slot controller; four
			// parents above is the party grid whose children are the slots.
			InChangeUnit = sender.transform.parent.parent.gameObject;
			foreach (Transform t in sender.transform.parent.parent.parent.parent) {
				if (t.GetChild (0).GetComponent<PartySelectBaseController> ().model.isPartnerUnit == 1) {
					InChangePartyPartner = t;
					break;
				}
			}

			// A new runtime model is created each time, replacing any stored one when it is set
			// below.
			PartyEditRuntimeModel model = ScriptableObject.CreateInstance <PartyEditRuntimeModel>();
			if (model == null) {
				model = ScriptableObject.CreateInstance <PartyEditRuntimeModel>();
			}

			int index = getSelectorIndex();
            model.CurrentPartyModel = party_model[index];
			model.CurrentUnitModel = InChangeUnit.GetComponent<PartySelectBaseController>().model;
		    // The slot's name, for example Unit_3, gives Substring(5, 1) = "3" and index 2.
		    model.SelectUnitIndex = int.Parse(sender.transform.parent.parent.parent.name.Substring(5, 1)) - 1;
		    model.IsLastUnit = IsLastUnit();
			model.IsLeader = (InChangeUnit.GetComponent<PartySelectBaseController>().model.isLeaderUnit == 1) ? true : false;
		    // 2 is the same value as EDIT_MODE_2.
		    model.editMode = 2;
		    model.SelectPartyIndex = index;
			Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel >(model);

			// Each slot tap moves the tutorial on one step: 9215 to 9216, 9217 to 9218, 9219 to
			// 9220.
			if(TutorialManager.IsFirstPartySelect()){
				if(TutorialManager.ppt_id==9215) {
					TutorialManager.ppt_id = 9216;
				}else if(TutorialManager.ppt_id==9217) {
					TutorialManager.ppt_id = 9218;
				}else if(TutorialManager.ppt_id==9219) {
					TutorialManager.ppt_id = 9220;
				}
			}

			// The selection page opens only when a UnitListModel is stored.
			if (Singleton<DataBase>.Instance.GetModel<UnitListModel>() != null) {
				OpenSelectionShortPage ();
			}

			lockType = LockType.None;
		}
	}

	/// <summary>
	/// Greys and disables the page controls, arrows, tabs and footer while a unit is dragged. Every
	/// referenced button is used directly, so all of them must be assigned.
	/// </summary>
	public void DisableButtonInDrag()
	{
		ReturnButton.GetComponent<UIButton>().isEnabled = false;
		ReturnButton.GetComponent<UIButton>().UpdateColor(false, true);
		SkillButton.GetComponent<UIButton>().isEnabled = false;
		SkillButton.GetComponent<UIButton>().UpdateColor(false, true);
		SkillButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
		ClearButton.GetComponent<UIButton>().isEnabled = false;
		ClearButton.GetComponent<UIButton>().UpdateColor(false, true);
		ClearButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
		LeaderChangeButton.GetComponent<BoxCollider>().enabled = false;
		LeaderChangeButton.GetComponent<UIButton>().isEnabled = false;
		LeaderChangeButton.GetComponent<UIButton>().UpdateColor(false, true);
		LeaderChangeButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;

		LeftButton.GetComponent<BoxCollider>().enabled = false;
		LeftButton.GetComponentInChildren<UISprite>().color = Color.gray;
		LeftButton.GetComponent<UIButton>().enabled = false;
		RightButton.GetComponent<BoxCollider>().enabled = false;
		RightButton.GetComponentInChildren<UISprite>().color = Color.gray;
		RightButton.GetComponent<UIButton>().enabled = false;
		foreach ( GameObject party in PartyButton ){
			party.GetComponent<BoxCollider>().enabled = false;
		}

		FooterMenuUtility.SetFooterCameraEventMask( Config.LAYER_NONE, true );
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
	}

	/// <summary>
	/// Re-enables the controls turned off for a drag, then CheckIndex and OnUpdateParty refresh the
	/// selected party and the pending save, and the footer input comes back.
	/// </summary>
	public void EnableButtonAfterDrag()
	{
		ReturnButton.GetComponent<UIButton>().isEnabled = true;
		ReturnButton.GetComponent<UIButton>().UpdateColor(true, true);
		SkillButton.GetComponent<UIButton>().isEnabled = true;
		SkillButton.GetComponent<UIButton>().UpdateColor(true, true);
		SkillButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
		ClearButton.GetComponent<UIButton>().isEnabled = true;
		ClearButton.GetComponent<UIButton>().UpdateColor(true, true);
		ClearButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
		LeaderChangeButton.GetComponent<BoxCollider>().enabled = true;
		LeaderChangeButton.GetComponent<UIButton>().isEnabled = true;
		LeaderChangeButton.GetComponent<UIButton>().UpdateColor(true, true);
		LeaderChangeButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;

		LeftButton.GetComponent<BoxCollider>().enabled = true;
		LeftButton.GetComponentInChildren<UISprite>().color = Color.white;
		LeftButton.GetComponent<UIButton>().enabled = true;
		RightButton.GetComponent<BoxCollider>().enabled = true;
		RightButton.GetComponentInChildren<UISprite>().color = Color.white;
		RightButton.GetComponent<UIButton>().enabled = true;

		if (LeftButton != null) {
			LeftButton.GetComponent<BoxCollider>().enabled = false;
			LeftButton.GetComponentInChildren<UISprite>().color = Color.gray;
			LeftButton.GetComponent<UIButton>().enabled = false;
		}

		if (RightButton != null) {
			RightButton.GetComponent<BoxCollider>().enabled = false;
			RightButton.GetComponentInChildren<UISprite>().color = Color.gray;
			RightButton.GetComponent<UIButton>().enabled = false;
		}

		foreach ( GameObject party in PartyButton ){
			party.GetComponent<BoxCollider>().enabled = true;
		}

		CheckIndex ();
		OnUpdateParty ();
		FooterMenuUtility.SetFooterCameraEventMask( Config.LAYER_FOOTERMENU, true );
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// Start of a unit drag; it is ignored while a popup is open or a drag is already running. It
	/// disables the page buttons and tabs, greys and freezes every other slot of the selected party
	/// so only dragDropParent stays movable, hides each slot's Panel_Edit, and mutes the footer.
	/// </summary>
	public void OnLock(Transform dragDropParent)
	{
		if (IsOpenPopup () == false) {
			if (isUnitDrag == false) {
				isUnitDrag = true;

				if (ReturnButton != null) {
					ReturnButton.GetComponent<UIButton> ().isEnabled = false;
					ReturnButton.GetComponent<UIButton> ().UpdateColor (false, true);
				}

				if (SkillButton != null) {
					SkillButton.GetComponent<UIButton> ().isEnabled = false;
					SkillButton.GetComponent<UIButton> ().UpdateColor (false, true);
					SkillButtonLabel.GetComponent<UIGradientLabel> ().color = Color.gray;
				}

				if (ClearButton != null) {
					ClearButton.GetComponent<UIButton> ().isEnabled = false;
					ClearButton.GetComponent<UIButton> ().UpdateColor (false, true);
					ClearButtonLabel.GetComponent<UIGradientLabel> ().color = Color.gray;
				}

				if (LeaderChangeButton != null) {
					LeaderChangeButton.GetComponent<BoxCollider> ().enabled = false;
					LeaderChangeButton.GetComponent<UIButton> ().isEnabled = false;
					LeaderChangeButton.GetComponent<UIButton> ().UpdateColor (false, true);
					LeaderChangeButtonLabel.GetComponent<UIGradientLabel> ().color = Color.gray;
				}

				if (LeftButton != null) {
					LeftButton.GetComponent<BoxCollider> ().enabled = false;
					LeftButton.GetComponentInChildren<UISprite> ().color = Color.gray;
					LeftButton.GetComponent<UIButton> ().enabled = false;
				}

				if (RightButton != null) {
					RightButton.GetComponent<BoxCollider> ().enabled = false;
					RightButton.GetComponentInChildren<UISprite> ().color = Color.gray;
					RightButton.GetComponent<UIButton> ().enabled = false;
				}

				foreach (GameObject party in PartyButton) {
					party.GetComponent<BoxCollider> ().enabled = false;
				}

				PartyEditRuntimeModel model = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
				if (model != null && dragDropParent != null) {
					// Uses the index stored by CheckIndex rather than the selector, so CheckIndex
					// must have run since the last party change.
					GameObject selectedParty = Parties[model.SelectPartyIndex];
					for (int j = 0; j < 5; j++) {
						Transform unit = selectedParty.transform.GetChild (0).FindChild ("Unit_" + (j + 1)).transform;

						if (unit != null && unit != dragDropParent) {
							unit.FindChild ("Unit_Sprite_BG").gameObject.GetComponentInChildren<UISprite>().color = Color.gray;
							unit.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController>().isEnable = false;
							unit.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<DragDropUnit>().enabled = false;
						}

						Transform panelEdit = unit.FindChild ("Unit_Sprite_BG").FindChild ("Panel_Edit");

						if (panelEdit != null) {
							panelEdit.gameObject.SetActive (false);
						}
					}
				}
				FooterMenuUtility.SetFooterCameraEventMask (Config.LAYER_NONE, true);
				FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
			}
		}
	}

	/// <summary>
	/// Ends a drag started by OnLock: re-enables the buttons and the slots of the party stored in
	/// PartyEditRuntimeModel, shows Panel_Edit again, refreshes through CheckIndex, records changes
	/// with OnUpdateParty, and restores the footer before releasing isUnitDrag.
	/// </summary>
	public void OnUnLock()
	{
		if (isUnitDrag == true) {
			if (ReturnButton != null) {
				ReturnButton.GetComponent<UIButton> ().isEnabled = true;
				ReturnButton.GetComponent<UIButton> ().UpdateColor (true, true);
			}

			if (SkillButton != null) {
				SkillButton.GetComponent<UIButton> ().isEnabled = true;
				SkillButton.GetComponent<UIButton> ().UpdateColor (true, true);
				SkillButtonLabel.GetComponent<UIGradientLabel> ().color = Color.white;
			}

			if (ClearButton != null) {
				ClearButton.GetComponent<UIButton> ().isEnabled = true;
				ClearButton.GetComponent<UIButton> ().UpdateColor (true, true);
				ClearButtonLabel.GetComponent<UIGradientLabel> ().color = Color.white;
			}

			if (LeaderChangeButton != null) {
				LeaderChangeButton.GetComponent<BoxCollider> ().enabled = true;
				LeaderChangeButton.GetComponent<UIButton> ().isEnabled = true;
				LeaderChangeButton.GetComponent<UIButton> ().UpdateColor (true, true);
				LeaderChangeButtonLabel.GetComponent<UIGradientLabel> ().color = Color.white;
			}

			if (LeftButton != null) {
				LeftButton.GetComponent<BoxCollider> ().enabled = false;
				LeftButton.GetComponentInChildren<UISprite> ().color = Color.white;
				LeftButton.GetComponent<UIButton> ().enabled = false;
			}

			if (RightButton != null) {
				RightButton.GetComponent<BoxCollider> ().enabled = false;
				RightButton.GetComponentInChildren<UISprite> ().color = Color.white;
				RightButton.GetComponent<UIButton> ().enabled = false;
			}

			foreach (GameObject party in PartyButton) {
				party.GetComponent<BoxCollider> ().enabled = true;
			}

			PartyEditRuntimeModel model = Singleton<DataBase>.Instance.GetModel <PartyEditRuntimeModel>();
			if (model != null) {
				GameObject selectedParty = Parties[model.SelectPartyIndex];

				for (int j = 0; j < 5; j++) {
					Transform unit = selectedParty.transform.GetChild (0).FindChild ("Unit_" + (j + 1)).transform;

					if (unit != null) {
						unit.FindChild ("Unit_Sprite_BG").gameObject.GetComponentInChildren<UISprite>().color = Color.white;
						unit.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController>().isEnable = true;
						unit.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<DragDropUnit>().enabled = true;
					}

					Transform panelEdit = unit.FindChild ("Unit_Sprite_BG").FindChild ("Panel_Edit");

					if (panelEdit != null) {
						panelEdit.gameObject.SetActive (true);
					}
				}
			}

			CheckIndex ();
			OnUpdateParty ();
			FooterMenuUtility.SetFooterCameraEventMask (Config.LAYER_FOOTERMENU, true);
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);

			isUnitDrag = false;
		}
	}

	/// <summary>
	/// Prepares leader selection for the selected party. Each slot holding a unit that is neither
	/// partner nor leader gets an up icon and an OnLeaderSelect handler on the slot object,
	/// receives a collider if it has none, and is moved under TempPanel. The other slots have their
	/// card greyed, and all five Unit_Sprite_BG colliders are turned off.
	/// </summary>
	private void DisableButtonInLeaderChange()
	{
		SkillButton.GetComponent<UIButton>().isEnabled = false;
		SkillButton.GetComponent<UIButton>().UpdateColor(false, true);
		ClearButton.GetComponent<UIButton>().isEnabled = false;
		ClearButton.GetComponent<UIButton>().UpdateColor(false, true);
		ReturnButton.GetComponent<UIButton>().isEnabled = false;
		ReturnButton.GetComponent<UIButton>().UpdateColor(false, true);
		int selectIndex = getSelectorIndex();

		for (int k = 0; k < 5; k++)
		{
			Transform item = Parties[selectIndex].transform.GetChild(0).FindChild("Unit_" + (k+1)).FindChild("Unit_Sprite_BG");
			PartyUnitModel model = item.gameObject.GetComponent<PartySelectBaseController>().model;
			if (model.unitMstId > 0 && model.isPartnerUnit == 0 && model.isLeaderUnit == 0)
			{
				UpIcons[k].SetActive(true);
				RegistUIButton(item.parent.gameObject, "OnLeaderSelect", UIButtonMessage.Trigger.OnClick, 0.5f);
				BoxCollider boxColl = (item.parent.gameObject).GetComponent<BoxCollider>();
				if(boxColl == null)
				{
					boxColl = (item.parent.gameObject).AddComponent<BoxCollider>();
					// A missing slot collider is added at 166 by 315, centred 55 units up.
					boxColl.size = new Vector3(166, 315, 1);
					boxColl.center = new Vector3(0, 55, 0);
				}
               
				boxColl.enabled = true;
                // Reparenting takes the slot out of the party grid; OnLeaderSelect moves it back.
                item.parent.parent = TempPanel.transform;
			}
			else
			{
				Transform card = item.FindChild ("Unit");
				if(card.childCount > 0){
					SpriteRenderer sprite = card.GetChild( 0 ).GetComponentInChildren<SpriteRenderer>();
					if( sprite != null ){
						sprite.color = Color.gray;
					}
				}
			}
			 item.gameObject.GetComponent<BoxCollider>().enabled = false;
		}

        TempPanel.SetActive(true);
        MaskPanel.SetActive(true);
        // Both indices must already be set to 0..4 by GetCurrentLeaderAndFriend before this runs.
        UpIcons[currentLeaderIndex].SetActive(false);
        UpIcons[currentFriendIndex].SetActive(false);
        LeftButton.GetComponent<UIButton>().isEnabled = false ;
        RightButton.GetComponent<UIButton>().isEnabled = false ;

        foreach (GameObject party in PartyButton)
        {
            party.GetComponent<BoxCollider>().enabled = false;
        }

        foreach (GameObject button in ChangeUnitButtons)
        {
            button.SetActive(false);
        }
    }

    /// <summary>
    /// Re-enables what DisableButtonInLeaderChange turned off and hides every up icon. OnSaveParty
    /// also calls it, so leaving during a change restores the buttons.
    /// </summary>
    private void EnableButtonAfterLeaderChange()
    {
        LeaderChangeButton.GetComponent<BoxCollider>().enabled = true;
        LeaderChangeButton.GetComponent<UIButton>().isEnabled = true;
        LeaderChangeButton.GetComponent<UIButton>().UpdateColor(true, true);
        SkillButton.GetComponent<UIButton>().isEnabled = true;
        SkillButton.GetComponent<UIButton>().UpdateColor(true, true);
        ClearButton.GetComponent<UIButton>().isEnabled = true;
        ClearButton.GetComponent<UIButton>().UpdateColor(true, true);
        ReturnButton.GetComponent<UIButton>().isEnabled = true;
        ReturnButton.GetComponent<UIButton>().UpdateColor(true, true);
        LeftButton.GetComponent<UIButton>().isEnabled = true ;
        RightButton.GetComponent<UIButton>().isEnabled = true ;
        foreach (GameObject party in PartyButton)
        {
            party.GetComponent<BoxCollider>().enabled = true;
        }

        foreach(GameObject up in UpIcons)
        {
        	up.SetActive(false);
        }
    }

    /// <summary>
    /// Scans the selected party's slots by frame sprite name. The fields keep their previous values
    /// when no slot matches, and a later match overwrites an earlier one.
    /// </summary>
    private void GetCurrentLeaderAndFriend()
    {
        if (Panel != null)
        {
            int selectIndex = getSelectorIndex();
            Transform item = Panel.transform.GetChild(0).FindChild("Party_" + (selectIndex + 1)).GetChild(0);
            for (int i = 0; i < item.childCount; i++)
            {
                // Loops over childCount but looks each slot up by the name Unit_(i+1), so every
                // child index needs a matching slot name.
                Transform unit = item.FindChild("Unit_" + (i + 1));
                string spireName = unit.FindChild("Unit_Sprite_BG").gameObject.GetComponent<UISprite>().spriteName;
                if ("frame_leader".Equals(spireName))
                {
                    currentLeaderIndex = i;
                    currentLeader = unit.gameObject ;
                }
                else if ("frame_partner".Equals(spireName))
                {
                    currentFriendIndex = i;
                    currentFriend = unit.gameObject ;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the leader and friend skill texts from party_model for the selected party. The
    /// texts are cleared first, so a party without a leader or partner shows nothing. Given
    /// currentParty, it also corrects the partner's status views against the leader's level.
    /// </summary>
    public void UpdateSkillStatus(Transform currentParty = null)
    {
        if (party_model == null || party_model.Length == 0)
        {
            return;
        }

        int index = getSelectorIndex();
        int leaderLevel = 0;
        PartyUnitModel partnerModel = null;
		SkillGroup.LeaderSkillTitleString = string.Empty ;
		SkillGroup.LeaderSkillStatementString = string.Empty;
		SkillGroup.FriendSkillTitleString = string.Empty;
		SkillGroup.FriendSkillStatementString = string.Empty;
		SkillGroup.FriendSkillLabel.text = string.Empty;

		foreach (PartyUnitModel model in party_model[index].partyUnit) {
		    if (model.isLeaderUnit == 1)
		    {
				SkillGroup.LeaderSkillTitleString = model.leaderSkillName;
                if (model.leaderSkillStatement != null)
                {
					// The statement goes through ReplaceNewLine with "nl" and then loses platform
					// newlines so it fits on one label line; the skill name is coloured with an
					// NGUI colour tag.
					SkillGroup.LeaderSkillStatementString  = UILabelUtility.ReplaceNewLine(model.leaderSkillStatement, "nl").Replace(System.Environment.NewLine, string.Empty);
					SkillGroup.LeaderSkillLabel.text = string.Format("[ffd11b]{0}[-]  {1}", model.leaderSkillName, SkillGroup.LeaderSkillStatementString);
                }
		        leaderLevel = model.unitLevel;
		    }

			// The friend skill text is shown only when PartyRuntimeModel shows a partner and marks
			// it as a friend; otherwise a fixed notice replaces the title.
			if (model.isPartnerUnit == 1 && PartyRuntimeModel.Get().ShowPartner) {

			
	            //フレンドのスキルを発動
				if(PartyRuntimeModel.Get().isFriend){
					SkillGroup.FriendSkillTitleString = model.leaderSkillName;
	                if (model.leaderSkillStatement != null){
						SkillGroup.FriendSkillStatementString = UILabelUtility.ReplaceNewLine(model.leaderSkillStatement, "nl").Replace(System.Environment.NewLine, string.Empty);
						SkillGroup.FriendSkillLabel.text = string.Format("[86d1b3]{0}[-]  {1}", model.leaderSkillName, SkillGroup.FriendSkillStatementString);
	                }
	            }else{
                	SkillGroup.FriendSkillTitleString = "フレンドでないため発動しません";
	            }

                partnerModel = model;
		    }
		}

        // The correction needs a leader with a level above 0 and a partner. The children of
        // currentParty are slots whose first child holds the controller.
        if (currentParty != null && leaderLevel > 0 && partnerModel != null)
        {
            foreach (Transform unit in currentParty)
            {
                PartyUnitModel appliedModel = unit.GetChild(0).GetComponent<PartySelectBaseController>().model;
                if (appliedModel != null && appliedModel.isPartnerUnit == 1)
                {
                    UnitStatusBaseController statusController = unit.GetChild(0).FindChild("Sprite_Status_Bg").GetComponent<UnitStatusBaseController>();
                    if( appliedModel.originUnitLevel > leaderLevel)
                    {
                        statusController.CorrectUnitStatus(leaderLevel);
                        statusController.UpdateCorrectStatus();
                    }
                    else{
                        statusController.UpdateOriginStatus();
                    }
                }
            }
        }
    }

	/// <summary>
	/// Adds up deckCost over the selected party's non-partner slots and shows it against the user's
	/// limit. For example, units costing 10, 12 and 8 plus a partner with a limit of 50 show
	/// "30/50". Slots without a model are skipped.
	/// </summary>
	public void UpdateCost()
	{
		int cost = 0;
		int selectIndex = getSelectorIndex();
		for( int i = 0; i < 5; i++ ){
			Transform item = Parties[selectIndex].transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild("Unit_Sprite_BG");
			if(item == null || item.gameObject.GetComponent<PartySelectBaseController>().model == null){
				continue;
			}
			PartyUnitModel model = item.gameObject.GetComponent<PartySelectBaseController>().model;
			if( model.isPartnerUnit == 1){
				// do nothing
			}else{
				// cost 計算、フレンドユニットはコスト計算しない様に修正
				cost += model.deckCost;
			}
		}

		CostLabel.text = string.Format("{0}/{1}",cost,user_data.deckCost);
	}

	/// <summary>
	/// Runs while a unit choice is pending. It totals the selected party, excluding partners and
	/// the slot being replaced, and adds the chosen unit's master cost. If the total exceeds the
	/// user's limit, it discards the pending PartyEditRuntimeModel and shows an error popup.
	/// </summary>
	private void CheckCost()
	{
		int cost = 0;
		int selectIndex = getSelectorIndex();
		for( int i = 0; i < 5; i++ ){
			Transform item = Parties[selectIndex].transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild("Unit_Sprite_BG");
			PartyUnitModel model = item.gameObject.GetComponent<PartySelectBaseController>().model;
			if( model.isPartnerUnit == 1){
				// do nothing
			}else{
				if (InChangeUnit != null && InChangeUnit.GetComponent<PartySelectBaseController>().model.unitMstId != model.unitMstId) {
					cost += model.deckCost;
				}
			}
		}

		PartyEditRuntimeModel model2 = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
		if (model2 != null && model2.UnitModel != null && model2.UnitModel.unitMstId > 0) {
			cost += model2.UnitModel.unitMst.deckCost;
		}

		if (cost > user_data.deckCost) {	// 正常なら、ユニット選択前はチェックすり抜けるのでここのチェックはエラーを返さないはず
			// モデルを不正にしてしまうので先に問題の修正でモデルをnullにしておいて対応する必要がある（受け取りが維持されている保証が無くなる為）
			Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel> (null);
			// Because the model is nulled before the popup, UpdateChangedUnit, which reads it
			// right afterwards, applies nothing. The popup appears 0.3 s later, and the cameras
			// are muted 1 s after that until OnDecisionOkButtonClicked restores them.
			Singleton<CoroutineUtility>.Instance.WaitAndExecute (0.3f, () => {
				Singleton<CoroutineUtility>.Instance.WaitAndExecute (1.0f, () => {
					this.MainCamera.eventReceiverMask = (1 << Config.LAYER_NONE);
					this.Front2DCamera.eventReceiverMask = (1 << Config.LAYER_NONE);
				});
				this.DecisionPopupWindow.SetActive (true);
				this.DecisionLabel.text = "パーティに異常があるためパーティメンバーを変更できませんでした。";
				FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
			});
		}
	}

    /// <summary>
    /// Asks for confirmation before clearing. It mutes input, picks the message by IsOnlyOneParty
    /// (the keep-leader wording when only one party has units) and shows the clear popup. The
    /// PartyClear lock stays held until Yes or No releases it.
    /// </summary>
    public void OnClearButtonClicked()
    {
        if (isUnitDrag == false && lockType == LockType.None)
        {
			lockType = LockType.PartyClear;

	        MainCamera.eventReceiverMask = (1 << Config.LAYER_NONE);
	        Front2DCamera.eventReceiverMask = (1 << Config.LAYER_NONE);

	        bool keepLeader = IsOnlyOneParty() ;
	        if (keepLeader)
	        {
	            ClearLabel.text = string.Format("パーティが１つしか編成されていないため、{0}リーダー以外のユニットをクリアします。{1}よろしいでしょうか？", System.Environment.NewLine, System.Environment.NewLine);
	        }
	        else
	        {
	            ClearLabel.text = string.Format("選択されているパーティをクリアします。{0}よろしいでしょうか？", System.Environment.NewLine);
	        }
	        ClearPopupWindow.SetActive(true);
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
	    }
	}	

	/// <summary>
	/// Closes the decision popup. In the first party tutorial, it records the first quest start
	/// status and, once that connection finishes, loads the area page fresh with AreaPagePretask(1,
	/// 1, false); otherwise it restores camera and footer input.
	/// </summary>
	public void OnDecisionOkButtonClicked()
	{
		DecisionPopupWindow.SetActive(false);

		if (TutorialManager.IsFirstPartySelect ()) {
			TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.FirstQuestStart,
				(api) => {
					Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {

						Singleton<PageSwitchManager>.Instance.SwitchPage(
							"area_page",
							PageSwitchManager.Effect.Loading,
							PageSwitchManager.LoadType.Clean,
							new AreaPagePretask(1, 1, false)
						);
					},PageSwitchManager.Effect.None);
				}
			);
		} else {
			MainCamera.eventReceiverMask = (1 << Config.LAYER_DEFAULT);
			Front2DCamera.eventReceiverMask = (1 << Config.LAYER_FRONT2D);

			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
		}
	}

    /// <summary>
    /// Replaces every slot of the selected party with an empty model that keeps only the detail id,
    /// order and flags. It skips the partner and, when IsOnlyOneParty, the leader. Each removed
    /// unit's UnitSimpleModel is marked as no longer in a party, then cost, buttons and skills are
    /// refreshed, the change is recorded, and the lock is released.
    /// </summary>
    public void OnClearYesButtonClicked()
    {
        int selectIndex = getSelectorIndex();
        int i = 0;
        if (selectIndex < 0)
        {
            selectIndex = 0;
        }

        // Evaluated before any slot is emptied, so it describes the roster as it was.
        bool keepLeader = IsOnlyOneParty();

        for (; i < 5; i++)
        {
            Transform item = Parties[selectIndex].transform.GetChild(0).FindChild("Unit_" + (i+1)).FindChild("Unit_Sprite_BG");
            PartySelectBaseController partyController = item.gameObject.GetComponent<PartySelectBaseController>();
            PartyUnitModel model = partyController.model;

            if (keepLeader == true && model.isLeaderUnit == 1){
                party_model[selectIndex].partyUnit[i] = model;
                continue;
            }else if (model.isPartnerUnit == 1){
                continue;
            }

            PartyUnitModel newModel = ScriptableObject.CreateInstance<PartyUnitModel>();
            newModel.partyDetailDataId = model.partyDetailDataId;
            newModel.unitOrder = model.unitOrder;
            newModel.isPartnerUnit = model.isPartnerUnit;
            newModel.isLeaderUnit = model.isLeaderUnit;

            partyController.model = newModel;
            partyController.Init();
            partyController.PropertyIcon(false);
            party_model[selectIndex].partyUnit[i] = newModel;

            UnitSimpleModel simpleModel = UnitSimpleModel.GetByUnitDataId(model.unitDataId);
            if (simpleModel != null)
            {
                simpleModel.includeParty = false;
            }
        }

		UpdateCost();

		CheckUnitNum();

        UpdateSkillStatus();
        ClearPopupWindow.SetActive(false);
        OnUpdateParty();
        StartCoroutine(EnableCamera(0.8f));
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
		lockType = LockType.None;
    }

    /// <summary>
    /// Dismisses the popup and releases the PartyClear lock; the cameras come back after 0.8 s.
    /// </summary>
    public void OnClearNoButtonClicked()
    {
        ClearPopupWindow.SetActive(false);
        StartCoroutine(EnableCamera(0.8f));
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
		lockType = LockType.None;
    }

    /// <summary>
    /// Counts the parties that have at least one non-partner unit (unitDataId != 0), stopping at
    /// each party's first hit; two or more gives false. For example, units only in parties 1 and 3
    /// count 2 and give false, and an all-empty roster gives true.
    /// </summary>
    private bool IsOnlyOneParty()
    {
        int unitCount = 0;
        foreach (GameObject party in Parties)
        {
            for (int k = 0; k < 5; k++)
            {
                Transform item = party.transform.GetChild(0).FindChild("Unit_" + (k+1)).FindChild("Unit_Sprite_BG");
                PartySelectBaseController itemController = item.gameObject.GetComponent<PartySelectBaseController>();
                if (itemController.model.unitDataId != 0 && itemController.model.isPartnerUnit != 1)
                {
                    unitCount++;
                    break;
                }
            }
        }

        if (unitCount >= 2)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Applies the unit chosen on the selection page to the InChangeUnit slot, reading the choice
    /// from PartyEditRuntimeModel.UnitModel. The slot's controller gets a new PartyUnitModel copied
    /// field by field, and the partner is corrected when the slot was the leader. Emptying the
    /// leader slot promotes another unit. InChangeUnit is then set to null and CheckIndex runs,
    /// whether or not anything was applied.
    /// </summary>
    private void UpdateChangedUnit()
    {
        if (InChangeUnit != null)
        {
			CheckCost ();	// この時点ならコストオーバーの可能性があるのでチェックする
            // Read before the sprite can change below.
            bool changingLeader = false;
            if (InChangeUnit.GetComponent<UISprite>().spriteName.Equals("frame_leader")){
                changingLeader = true;
            }

			PartyEditRuntimeModel model = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
            
			// リーダースキル更新
            bool changedLeader = false;
            // IsPartyEmpty still sees the old unit in the slot being changed, so this holds only
            // when that slot was empty too, for example when filling the first unit into a bare
            // party; the new unit then becomes leader.
            if (model != null && model.UnitModel != null && model.UnitModel.unitMstId > 0 && IsPartyEmpty()){
                changedLeader = true;
                GetCurrentLeaderAndFriend();

                InChangeUnit.GetComponent<UISprite>().spriteName = "frame_leader";
                InChangeUnit.GetComponent<PartySelectBaseController>().model.isLeaderUnit = 1;

                currentLeader.transform.FindChild("Unit_Sprite_BG").gameObject.GetComponent<UISprite>().spriteName = NormalBG;
                currentLeader.transform.FindChild("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController>().model.isLeaderUnit = 0;
                currentLeader.transform.FindChild("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController>().Init();
            }

			if (model != null && model.UnitModel != null) {
                PartySelectBaseController partyController = InChangeUnit.GetComponent<PartySelectBaseController>();
                PartyUnitModel pmodel = partyController.model;

				//更新対象lユニットのパーティに新規ユニットが設定されていたら、上書きする
				if(model.CurrentPartyModel.partyUnit[model.SelectUnitIndex].unitDataId != model.UnitModel.unitDataId){
					model.CurrentPartyModel.partyUnit[model.SelectUnitIndex].updateData(model, changedLeader);
				}else{
					PartyUnitModel newModel = ScriptableObject.CreateInstance<PartyUnitModel>();
					newModel.partyDetailDataId = pmodel.partyDetailDataId;
					newModel.unitOrder = pmodel.unitOrder;
                        
					model.CurrentPartyModel.partyUnit[model.SelectUnitIndex] = newModel;
				}
	            
				// A new instance is assigned rather than editing pmodel, so the model the slot
				// pointed at before keeps its values.
				partyController.model = ScriptableObject.CreateInstance<PartyUnitModel>();
				partyController.model.unitMstId = model.UnitModel.unitMstId;
				partyController.model.unitDataId = model.UnitModel.unitDataId;
				partyController.model.hp = model.UnitModel.hp;
				partyController.model.attack = model.UnitModel.attack;
				partyController.model.defense = model.UnitModel.defense;
				partyController.model.originHp = model.UnitModel.originHp;
				partyController.model.originAttack = model.UnitModel.originAttack;
				partyController.model.originDefense = model.UnitModel.originDefense;
				partyController.model.unitLevel = model.UnitModel.unitLevel;
				partyController.model.unitUniqueId = model.UnitModel.unitMst.unitUniqueId;
				partyController.model.name = model.UnitModel.unitMst.name;
				partyController.model.shortName = model.UnitModel.unitMst.shortName;
				partyController.model.teamName = model.UnitModel.unitMst.teamName;
				partyController.model.jobName = model.UnitModel.unitMst.jobName;
				partyController.model.assetName = model.UnitModel.unitMst.assetName;
				partyController.model.img = model.UnitModel.unitMst.img;
				partyController.model.attribute = model.UnitModel.unitMst.attribute;
				partyController.model.rarity = model.UnitModel.unitMst.rarity;
				partyController.model.deckCost = model.UnitModel.unitMst.deckCost;
				partyController.model.battleType = model.UnitModel.unitMst.battleType;
				partyController.model.jobType = model.UnitModel.unitMst.jobType;
				partyController.model.moveType = model.UnitModel.unitMst.moveType;
				// The chosen unit's master record must carry a leaderSkill for these two reads.
				partyController.model.leaderSkillName = model.UnitModel.unitMst.leaderSkill.name;
				partyController.model.leaderSkillStatement = model.UnitModel.unitMst.leaderSkill.statement;
				partyController.model.limitBreakLevel = model.UnitModel.limitBreakLevel;
				partyController.model.evolutionLevel = model.UnitModel.evolLevel;
                
				if (changedLeader){
	                partyController.model.isLeaderUnit = 1;
				}else{
	                partyController.model.isLeaderUnit = model.IsLeader ? 1 : 0;
				}

                partyController.model.partyDetailDataId = pmodel.partyDetailDataId;
                partyController.model.unitOrder = pmodel.unitOrder;
                partyController.Init();

                // InChangePartyPartner was found when the slot button was pressed; the partner's
                // status is corrected against the new leader's level, as in OnLeaderSelect.
                if (model.IsLeader)
                {
                    UnitStatusBaseController friendStatus = InChangePartyPartner.GetChild(0).FindChild("Sprite_Status_Bg").GetComponent<UnitStatusBaseController>();
                    if (friendStatus != null && friendStatus.model.isPartnerUnit == 1)
                    {
                        if (friendStatus.model.originUnitLevel > model.UnitModel.unitLevel)
                        {
                            friendStatus.CorrectUnitStatus(model.UnitModel.unitLevel);
                            friendStatus.UpdateCorrectStatus();
                        }
                        else
                        {
                            friendStatus.UpdateOriginStatus();
                        }
                    }
                }
            }

			if (model != null && model.UnitModel != null) {
				// unitMstId 0 means the leader slot was emptied, so MakeAnotherLeader gives the
				// role to another unit.
				if (model.UnitModel.unitMstId == 0 && changingLeader) {
					MakeAnotherLeader ();
				}
			}

			OnUpdateParty ();
        }

		InChangeUnit = null;
		CheckIndex ();
    }

    /// <summary>
    /// Builds five PartyModel snapshots from the slot controllers. A party counts as changed when
    /// any slot's unitDataId differs from the stored party or its leaderChanged flag is 1, and
    /// unchanged parties get an empty five-slot array. saveParties receives the snapshots only if
    /// something changed and is null otherwise, so SaveParty posts only real changes.
    /// </summary>
    public void OnUpdateParty()
    {
        if (party_model == null || party_model.Length == 0)
        {
            return;
        }

		CheckIndex();
        PartyModel[] models = new PartyModel[5];
        int party = 0;
        int i = 0;
        int updatedUnitCount = 0;
        foreach (GameObject p in Parties)
        {
			models[party] = ScriptableObject.CreateInstance<PartyModel>() ;
            models[party].partyDataId = party_model[party].partyDataId;
            models[party].partyName = "Party" + party;
            models[party].partyUnit = new PartyUnitModel[5];
            for (; i < 5; i++)
            {
                models[party].partyUnit[i] = ScriptableObject.CreateInstance<PartyUnitModel>();
                Transform item = p.transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild("Unit_Sprite_BG");
                // The slot's own model object is stored, not a copy, so setting unitOrder also
                // changes the model bound to the slot.
                models[party].partyUnit[i] = item.gameObject.GetComponent<PartySelectBaseController>().model;
				models[party].partyUnit[i].unitOrder = i;

                if(Singleton<DataBase>.Instance.GetModel<PartyModel[]>()[party].partyUnit[i].unitDataId != models[party].partyUnit[i].unitDataId
                    ||party_model[party].leaderChanged  == 1){
                    updatedUnitCount++;
                    models[party].partyChanged = 1 ;
                    models[party].saveBattle = 1;
                    // Also sets needGetApi on the stored UnitListModel, which must exist when any
                    // party has changed.
                    Singleton<DataBase>.Instance.GetModel<UnitListModel>().needGetApi = true;
                }
            }
			if (models[party].partyChanged != 1) {
                models[party].partyUnit = new PartyUnitModel[5];
			}
            party++;
            i = 0;
        }

        PartyEditRuntimeModel model = Singleton<DataBase>.Instance.GetModel <PartyEditRuntimeModel>();
        if (model == null) {
            model = ScriptableObject.CreateInstance <PartyEditRuntimeModel>();
        }

        if (updatedUnitCount > 0) {
            model.saveParties = models;
        } else {
            model.saveParties = null;
        }
        Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel >(model);
    }

    /// <summary>
    /// Closes leader-change mode and restores its buttons before saving, whatever state the page
    /// was in.
    /// </summary>
    public void OnSaveParty()
    {
		inLeaderChange = false;
		EnableButtonAfterLeaderChange();
        SaveParty();
    }

    /// <summary>
    /// Posts saveParties to /party/saveParties only when OnUpdateParty left a snapshot;
    /// OnReceivePartiesInfo handles the response.
    /// </summary>
    public void SaveParty()
    {
        PartyEditRuntimeModel model = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
		if( model != null && model.saveParties != null ){
			CheckIndex();
	        SavePartiesReq request = new SavePartiesReq(model.saveParties);
	        MsgPackDataAPI request2 = MsgPackDataAPI.CreatePostConnection<SavePartiesReq, PartyRes>("/party/saveParties", request, OnReceivePartiesInfo);
	        Singleton<APIManager>.Instance.StartConnection(request2);
		}
	}

    /// <summary>
    /// Performs the same comparison as OnUpdateParty, but sends the result at once with
    /// GoToPartySelect as the callback. With no change, it clears needSaveParty and switches to
    /// party_select_page directly, destroying any loaded instance of that page first.
    /// </summary>
    private void WaitSaveParty()
    {
		CheckIndex();
        PartyModel[] models = new PartyModel[5];
        int party = 0;
        int i = 0;
        int updatedUnitCount = 0;
        foreach (GameObject p in Parties)
        {
			models[party] = ScriptableObject.CreateInstance<PartyModel>() ;
            models[party].partyDataId = party_model[party].partyDataId;
            models[party].partyName = "Party" + party;
            models[party].partyUnit = new PartyUnitModel[5];
            for (; i < 5; i++)
            {
                models[party].partyUnit[i] = ScriptableObject.CreateInstance<PartyUnitModel>();
                Transform item = p.transform.GetChild(0).FindChild("Unit_" + (i + 1)).FindChild("Unit_Sprite_BG");
                models[party].partyUnit[i] = item.gameObject.GetComponent<PartySelectBaseController>().model;
				models[party].partyUnit[i].unitOrder = i;

                if(Singleton<DataBase>.Instance.GetModel<PartyModel[]>()[party].partyUnit[i].unitDataId != models[party].partyUnit[i].unitDataId
                    ||party_model[party].leaderChanged  == 1){
                    updatedUnitCount++;
                    models[party].partyChanged = 1 ;
                    models[party].saveBattle = 1;
                }
            }
			if (models[party].partyChanged != 1) {
                models[party].partyUnit = new PartyUnitModel[5];
			}
			
            party++;
            i = 0;
        }

        if (updatedUnitCount > 0) {
            SavePartiesReq request = new SavePartiesReq(models);
            MsgPackDataAPI request2 = MsgPackDataAPI.CreatePostConnection<SavePartiesReq, PartyRes>("/party/saveParties", request, GoToPartySelect);
            Singleton<APIManager>.Instance.StartConnection(request2);
        } else{
            needSaveParty = false;
            PageRoot page = Singleton<PageLoader>.Instance.GetPage("party_select_page");
            if ( page != null )
            {
                Singleton<PageLoader>.Instance.DestroyPage("party_select_page");
            }

            Singleton<PageSwitchManager>.Instance.SwitchPage(
                "party_select_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.Additional,
                new PartySelectPagePretask(PartyRuntimeModel.Get().Uid, PartyRuntimeModel.Get().UnitDataId)
            );
        }
    }


    /// <summary>
    /// On success, stores the returned parties, clears needSaveParty and opens party_select_page as
    /// WaitSaveParty does when nothing changed. On failure, it logs the status and restores camera
    /// input so the page can be used again.
    /// </summary>
    private void GoToPartySelect(PartyRes res)
    {
        if (res.header.IsSuccess())
        {
			Singleton<DataBase>.Instance.SetModel<PartyModel[]>(res.partyList);
            needSaveParty = false;
            PageRoot page = Singleton<PageLoader>.Instance.GetPage("party_select_page");
            if ( page != null )
            {
                Singleton<PageLoader>.Instance.DestroyPage("party_select_page");
            }

            Singleton<PageSwitchManager>.Instance.SwitchPage(
                "party_select_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.Additional,
                new PartySelectPagePretask(PartyRuntimeModel.Get().Uid, PartyRuntimeModel.Get().UnitDataId)
            );

        } else {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);

			if (MainCamera != null)
	        {
	            MainCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
	        }

	        if (Front2DCamera != null)
	        {
	            Front2DCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_FRONT2D);
	        }
        }
    }

    /// <summary>
    /// Stores the server's party list on success, and in both cases clears saveParties so the same
    /// snapshot is not posted again.
    /// </summary>
    private void OnReceivePartiesInfo(PartyRes res)
    {
        if (res.header.IsSuccess())
        {
			Singleton<DataBase>.Instance.SetModel<PartyModel[]>(res.partyList);
        } else {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
        PartyEditRuntimeModel model = Singleton<DataBase>.Instance.GetModel <PartyEditRuntimeModel>();
        if (model != null) {
            model.saveParties = null;
        }
        Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel >(model);
    }

    /// <summary>
    /// Saves pending edits, resets the page settings, and walks the page history back past the
    /// editing and unit pages to choose where to go.
    /// </summary>
    public void OnReturnButtonClicked()
    {
        this.OnSaveParty();

		SkillGroup.CachedPageSettings = DEFAULT_SETTINGS;
		PartyEditPageController.PageSettings = PartyEditPageController.DEFAULT_SETTINGS;

		//パーティ選択画面から引き継おきしているので、CardSelect-> クエスト選択を２度押しした際は、クエスト選択画面へ戻る
		string historyPage = PageRoot.PopHistory();
		// Pops entries until one is outside this flow. For example, a history ending
		// [quest_selection_page, party_edit_page, unit_top_page] pops unit_top_page, then
		// party_edit_page, and stops at quest_selection_page.
		while(
				historyPage != null && (
					"party_card_selection_page".Equals(historyPage) 
					|| "party_edit_page".Equals(historyPage)
                    || "login_bonus_list_page".Equals(historyPage)
					|| "unit_sort_page".Equals(historyPage) 
					|| "unit_top_page".Equals(historyPage) 
					|| "unit_detail_page".Equals(historyPage) 
					|| "unit_sale_page".Equals(historyPage) 
				)
			){
			historyPage = PageRoot.PopHistory();
		}

		//クエスト解放ポップアップからの場合は、page historyのチェキ
		if(historyPage == "tutorial_overlay_page"){
			historyPage = "party_select_page";
		}

		if (historyPage != null && !historyPage.Equals("party_select_page") && !historyPage.Equals("enhancement_base_card_selection_page") && needSaveParty) {
			this.mustSwitchPage = false;
		}

		if (MainCamera != null)
        {
            MainCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
        }

        if (Front2DCamera != null)
        {
            Front2DCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
        }

		// With no history left, input is restored and the page stays.
		if( historyPage == null ){
			if (MainCamera != null)
	        {
	            MainCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
	        }

	        if (Front2DCamera != null)
	        {
	            Front2DCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_FRONT2D);
	        }
			return ;
		}else if ("party_select_page".Equals(historyPage)) {
			int index = getSelectorIndex();
			index = Mathf.Clamp (index, 0, 4);
			PlayerPrefs.SetInt ("LastSelectedParty", index + 1);
			PlayerPrefs.Save ();
			WaitSaveParty ();
		} else {
			// Other destinations get the pretask that matches the page; quest selection falls back
			// to the home page when no battle selection is stored. A page not listed here switches
			// with a null task.
			ConnectionTask ct = null;
			BattleSelectedModel battleSelect = BattleSelectedModel.Get ();
			if (historyPage == "evolution_base_card_selection_page"){
				ct = new EvolutionPagePretask ();
			} else if (historyPage == "enhancement_base_card_selection_page"){
				ct = new EnhancementPagePretask ();
			} else if (historyPage == "evolution_material_page"){
                ct = new EvolutionMaterialPagePretask();
			} else if (historyPage == "quest_selection_page") {
				if (battleSelect != null) {
					ct = new QuestSelectionPagePretask (battleSelect.areaId, false, 0);	// region未保存
				} else {
					historyPage = "home_page";
					ct = new HomePagePretask (true);
				}
			} else if (historyPage == "area_page") {
				// battleSelect is used directly here, so a stored BattleSelectedModel is required
				// for this destination.
				ct = new AreaPagePretask (battleSelect.fieldId, battleSelect.worldId, false);
			} else if (historyPage == "enhancement_page") {
				ct = new EnhancementPagePretask();
				ct.SetUnloadAssetBundleAll(false);
			} else if (historyPage == "events/event_quest_detail_page")
			{
				ct = new EventQuestDetailPagePretask();
			}

			Singleton<PageSwitchManager>.Instance.SwitchPage(
				historyPage,
				PageSwitchManager.Effect.Loading,
				PageSwitchManager.LoadType.Clean,
				ct
			);
		}
		// One more history entry is popped after the switch has been requested.
		PageRoot.PopHistory();
	}

	/// <summary>
	/// Gives each party at least one slot flagged leader and one flagged partner, assigning them
	/// through CreateLeader and CreatePartner when none exists.
	/// </summary>
	private void CheckLeaderAndPartner()
	{
		foreach (GameObject party in Parties) {
			if (IsNoLeader (party)) {
				CreateLeader (party);
			}

			if (IsNoPartner (party)) {
				CreatePartner (party);
			}
		}
	}

	/// <summary>
	/// Flags the first slot that is not the partner as leader, whether or not it holds a unit.
	/// </summary>
	private void CreateLeader(GameObject Party)
	{
		for (int k = 0; k < 5; k++) {
			Transform item = Party.transform.GetChild (0).FindChild ("Unit_"+(k+1)).FindChild ("Unit_Sprite_BG");
			PartySelectBaseController partyController = item.gameObject.GetComponent<PartySelectBaseController>();
			if(partyController.model.isPartnerUnit != 1){
				partyController.model.isLeaderUnit = 1;
				partyController.Init();
				break;
			}
		}
	}

	/// <summary>
	/// Flags the first slot that is not the leader as partner. CheckLeaderAndPartner calls it after
	/// CreateLeader, so the two flags do not land on the same slot.
	/// </summary>
	private void CreatePartner(GameObject Party)
	{
		for (int k = 0; k < 5; k++) {
			Transform item = Party.transform.GetChild (0).FindChild ("Unit_"+(k+1)).FindChild ("Unit_Sprite_BG");
			PartySelectBaseController partyController = item.gameObject.GetComponent<PartySelectBaseController>();
			if(partyController.model.isLeaderUnit != 1){
				partyController.model.isPartnerUnit = 1;
				partyController.Init();
				break;
			}
		}
	}

	/// <summary>
	/// True when none of the five slot models has isLeaderUnit == 1.
	/// </summary>
	private bool IsNoLeader(GameObject Party)
	{
		for (int k = 0; k < 5; k++) {
			Transform item = Party.transform.GetChild (0).FindChild ("Unit_"+(k+1)).FindChild ("Unit_Sprite_BG");
			PartySelectBaseController partyController = item.gameObject.GetComponent<PartySelectBaseController>();
			if(partyController.model.isLeaderUnit == 1){
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// True when none of the five slot models has isPartnerUnit == 1.
	/// </summary>
	private bool IsNoPartner(GameObject Party)
	{
		for (int k = 0; k < 5; k++) {
			Transform item = Party.transform.GetChild (0).FindChild ("Unit_"+(k+1)).FindChild ("Unit_Sprite_BG");
			PartySelectBaseController partyController = item.gameObject.GetComponent<PartySelectBaseController>();
			if(partyController.model.isPartnerUnit == 1){
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// True when no slot in the selected party other than the partner holds a unit (unitMstId &gt;
	/// 0).
	/// </summary>
	private bool IsPartyEmpty()
	{
		int selectIndex = getSelectorIndex ();
		int i = 0;
		if (selectIndex < 0)
		{
			selectIndex = 0;
		}

		for (; i < 5; i++)
		{
			Transform item = Parties[selectIndex].transform.GetChild(0).FindChild("Unit_" + (i+1)).FindChild("Unit_Sprite_BG");
			PartyUnitModel model = item.gameObject.GetComponent<PartySelectBaseController>().model;
			if (model.unitMstId > 0 && model.isPartnerUnit == 0)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Promotes the first non-partner slot holding a unit in the selected party to leader, setting
	/// both its flag and its frame sprite.
	/// </summary>
	private void MakeAnotherLeader()
	{
		int selectIndex = getSelectorIndex ();
		int i = 0;

		if (selectIndex < 0)
		{
			selectIndex = 0;
		}

		int existLeaderCount = 0;
		for (; i < 5; i++)
		{
			Transform item = Parties[selectIndex].transform.GetChild(0).FindChild("Unit_" + (i+1)).FindChild("Unit_Sprite_BG");
			PartyUnitModel model = item.gameObject.GetComponent<PartySelectBaseController>().model;
			if (model.unitMstId > 0 && model.isPartnerUnit == 0)
			{
				existLeaderCount++;
			}
		}

		i = 0;
		GetCurrentLeaderAndFriend();
		for (; i < 5; i++)
		{
			Transform item = Parties[selectIndex].transform.GetChild(0).FindChild("Unit_" + (i+1)).FindChild("Unit_Sprite_BG");
			PartyUnitModel model = item.gameObject.GetComponent<PartySelectBaseController>().model;
			if (model.unitMstId > 0 && model.isPartnerUnit == 0)
			{
				model.isLeaderUnit = 1;
				item.gameObject.GetComponent<UISprite>().spriteName = "frame_leader";
				item.gameObject.GetComponent<PartySelectBaseController>().Init();
				break;
			}
		}
	}

	/// <summary>
	/// Counts non-partner units in the selected party. Leader change needs at least two and clear
	/// needs at least one, so a party with only a leader and a partner disables leader change but
	/// keeps clear. The tutorial leaves both buttons untouched.
	/// </summary>
	private void CheckUnitNum()
	{
		if (TutorialManager.IsFirstPartySelect ()) { //初回パーティ編成の場合はクリア不可に
			return;
		}

		int selectIndex = getSelectorIndex ();
		int unitCount = 0;
		int i = 0;

		if (selectIndex < 0)
		{
			selectIndex = 0;
		}

		for (; i < 5; i++)
		{
			Transform item = Parties[selectIndex].transform.GetChild(0).FindChild("Unit_" + (i+1)).FindChild("Unit_Sprite_BG");
			if(item == null || item.gameObject.GetComponent<PartySelectBaseController>().model == null){
				continue;
			}

			PartyUnitModel model = item.gameObject.GetComponent<PartySelectBaseController>().model;
			if (model.unitMstId > 0 && model.isPartnerUnit == 0)
			{
				unitCount++;
			}
		}

		if (unitCount <= 1) {
			LeaderChangeButton.GetComponent<BoxCollider>().enabled = false;
			LeaderChangeButton.GetComponent<UIButton>().isEnabled = false;
			LeaderChangeButton.GetComponent<UIButton>().UpdateColor(false, true);
			LeaderChangeButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
		} else {
			LeaderChangeButton.GetComponent<BoxCollider>().enabled = true;
			LeaderChangeButton.GetComponent<UIButton>().isEnabled = true;
			LeaderChangeButton.GetComponent<UIButton>().UpdateColor(true, true);
			LeaderChangeButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
		}

		if (unitCount == 0) {
			ClearButton.GetComponent<UIButton>().isEnabled = false;
			ClearButton.GetComponent<UIButton>().UpdateColor(false, true);
			PartyClearLabel.GetComponent<UIGradientLabel>().color = Color.gray;
		} else {
			ClearButton.GetComponent<UIButton>().isEnabled = true;
			ClearButton.GetComponent<UIButton>().UpdateColor(true, true);
			PartyClearLabel.GetComponent<UIGradientLabel>().color = Color.white;
		}
	}

	/// <summary>
	/// True when at most one non-partner unit exists across all parties; it stops as soon as a
	/// second is found. The result is passed to the selection page as IsLastUnit.
	/// </summary>
	private bool IsLastUnit()
	{
		int i = 0;
		int existLeaderCount = 0;
		foreach (GameObject party in Parties) {
			for (; i < 5; i++) {
				Transform item = party.transform.GetChild (0).FindChild ("Unit_" + (i + 1)).FindChild ("Unit_Sprite_BG");
				PartySelectBaseController itemController = item.gameObject.GetComponent<PartySelectBaseController>();
				if (itemController.model.unitMstId > 0 && itemController.model.isPartnerUnit == 0) {
					existLeaderCount++;

					if (existLeaderCount > 1) {
						return false;
					}
				}
			}
			i = 0;
		}

		if (existLeaderCount > 1) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Puts the skill panel back on its leader view.
	/// </summary>
	public void InitPartySkillGroup()
	{
		SkillGroup.LeaderState = true;
	}

	/// <summary>
	/// Hides SelectionShortPage, restores camera input, and re-registers the change buttons that
	/// OnChangeUnitButtonClicked unregistered.
	/// </summary>
	public void CloseSelectionShortPage()
	{
		SelectionShortPage.SetActive (false);
		MainCamera.eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		Front2DCamera.eventReceiverMask = (1 << Config.LAYER_FRONT2D);

		foreach (GameObject button in ChangeUnitButtons) {
			RegistUIButton (button, "OnChangeUnitButtonClicked",UIButtonMessage.Trigger.OnClick,0.5f);
		}
	}

	/// <summary>
	/// Opens unit_top_page in select mode with the Normal load type and without unloading asset
	/// bundles or textures.
	/// </summary>
	public void OpenSelectionShortPage()
	{
		UnitTopPretask pretask = new UnitTopPretask(false, 0);
		pretask.SetUnloadAssetBundleAll(false);
		pretask.SetUnloadTextureAll(false, false);
		pretask.ListMode = UnitTopPretask.Mode.Select;

		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"unit_top_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Normal,
			pretask
		);
	}

	/// <summary>
	/// Cancels a leader change by running OnLeaderSelect(null), which restores the slots without
	/// moving the leader; the press is ignored while MainCamera is muted.
	/// </summary>
	public void OnLeaderCancellButtonClicked()
	{
		if (MainCamera != null && MainCamera.GetComponent<UICamera>().eventReceiverMask == 1 << Config.LAYER_NONE)
		{
			return;
		}
		OnLeaderSelect(null);
		LeaderCancellButton.SetActive(false);
		LeaderChangeButton.SetActive(true);
		MaskPanel.SetActive(false);
	}

	/// <summary>
	/// True while the decision or clear popup is showing; OnLock refuses to start a drag then.
	/// </summary>
	private bool IsOpenPopup()
	{
		return DecisionPopupWindow.activeSelf || ClearPopupWindow.activeSelf;
	}

	/// <summary>
	/// Reads SelectorPanel.Index and raises negative values to 0; a missing Panel or SelectorPanel
	/// also gives 0. No upper limit is applied.
	/// </summary>
	private int getSelectorIndex()
	{
		// 存在することが前提となる部分
		int index = 0;
		if (Panel != null) {
			SelectorPanel selectorPanel = Panel.GetComponent<SelectorPanel> ();
			if (selectorPanel != null) {
				index = selectorPanel.Index;
				if (index < 0) {
					index = 0;
				}
			}
		}
		return index;
	}
}
