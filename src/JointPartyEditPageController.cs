/*
 * Runs a page for editing several joint parties, each shown as four unit slots under a grid. Awake
 * wires the buttons. OnEnable loads the party models from DataBase into the slot controllers,
 * applies any unit picked on the card selection page, and gives each party a leader if it has
 * none. It then refreshes the leader skill text, the cost label and the button states. Leader
 * change moves candidate slots under TempPanel until one is picked. Decision saves every party to
 * the server, and the reply leads back through the page history or to a completion popup. The
 * static InChangeUnit and PageSettings carry state across page switches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JointPartyEditPageController : UIControllerBase
{
	/// <summary>
	/// Values for the static PageSettings. MAP_SETTINGS shows the map button instead of the home
	/// button on the next OnEnable; any other value shows the home button.
	/// </summary>
	public const int DEFAULT_SETTINGS = 0;
	public const int MAP_SETTINGS = 1;
	// JointPartyEditPagePretask "from" value for a return from the unit choice.
	public const int EDIT_MODE_2 = 2;
	public int DefaultIndex { get; set; }
	public UICamera MainCamera;
	public UICamera Front2DCamera;
	public UIGrid Grid;
	public GameObject DecisionButton;
	public GameObject[] LeaderChangeButton;
	public GameObject ReturnButton;
	public GameObject ClearButton;
	public GameObject HomeButton;
	public GameObject UnitTopButton;
	public GameObject MapButton;
	public GameObject[] Parties;
	public GameObject StatusButton;
	public GameObject[] UpIcons;
	public GameObject SkillButton;
	public GameObject SkillPopup;
	public GameObject SkillPopupReturnButton;
	public UILabel LeaderSkillName;
	public UILabel LeaderSkillStatement;
	public GameObject[] ChangeUnitButtons;
	public GameObject DecisionPopupWindow;
	public GameObject DecisionOkButton;
	public UILabel DecisionLabel;
	public GameObject ClearPopupWindow;
	public GameObject ClearYesButton;
	public GameObject ClearNoButton;
	public UILabel ClearLabel;
	public UILabel CostLabel;
	public GameObject Panel;
	public GameObject TempPanel;

	/// <summary>
	/// Slot background object whose unit is being swapped. It is static so it survives the switch
	/// to the card selection page. While it is set, OnEnable skips reloading the party models, and
	/// UpdateChangedUnit writes the chosen unit into this slot and then clears the field.
	/// </summary>
	public static GameObject InChangeUnit = null;

	private bool inLeaderChange;
	private GameObject currentLeader;
	/// <summary>
	/// Slot index of the leader within Grid, filled by GetCurrentLeaderAndFriend.
	/// DisableButtonInLeaderChange uses it to hide that slot's up icon, so the lookup has to run
	/// first.
	/// </summary>
	private int currentLeaderIndex = -1;
	/// <summary>
	/// Party data read from DataBase in OnEnable. Entry i belongs to Parties[i], and its partyUnit
	/// entries belong to that party's slots in order.
	/// </summary>
	private JointPartyModel[] party_model;
	private UserDataModel user_data;
	private bool isFromQuest;
	/// <summary>
	/// Maps party button names to zero-based indices, e.g. Button_Party_3 to 2.
	/// </summary>
	private Dictionary<string, int> partyDic = new Dictionary<string, int> ();

	/// <summary>
	/// Read by OnEnable and then reset to DEFAULT_SETTINGS, so a caller has to set it just before
	/// this page is enabled for it to take effect.
	/// </summary>
	public static int PageSettings;

	private void Awake ()
	{
		if (HomeButton != null) {
			RegistUIButton (HomeButton, "OnHomeButtonClicked");
		}

		if (UnitTopButton != null) {
			RegistUIButton (UnitTopButton, "OnUnitTopButtonClicked");
		}

		// Buttons are found by tag across the loaded scene, and this assignment replaces whatever
		// array the inspector held.
		LeaderChangeButton = GameObject.FindGameObjectsWithTag ("LeaderChangeButton");
		if (LeaderChangeButton != null) {
			foreach (GameObject btn in LeaderChangeButton) {
				RegistUIButton (btn, "OnLeaderChangeButtonClicked");
				btn.GetComponentInChildren<UISprite> ().color = Color.white;
			}
		}

		if (DecisionButton != null) {
			RegistUIButton (DecisionButton, "OnDecisionButtonClicked");
		}

		if (ReturnButton != null) {
			RegistUIButton (ReturnButton, "OnReturnButtonClicked");
		}

		if (ClearButton != null) {
			RegistUIButton (ClearButton, "OnClearButtonClicked");
		}

		if (SkillButton != null) {
			RegistUIButton (SkillButton, "OnSkillButtonClicked");
			SkillButton.GetComponentInChildren<UISprite> ().color = Color.white;
		}

		if (SkillPopupReturnButton != null) {
			RegistUIButton (SkillPopupReturnButton, "OnSkillPopupReturnButtonClicked");
		}

		if (ClearNoButton != null) {
			RegistUIButton (ClearNoButton, "OnClearNoButtonClicked");
		}

		if (ClearYesButton != null) {
			RegistUIButton (ClearYesButton, "OnClearYesButtonClicked");
		}

		if (DecisionOkButton != null) {
			RegistUIButton (DecisionOkButton, "OnDecisionOkButtonClicked");
		}

		// Every object tagged PartyEditUnit opens card selection. OnChangeUnitButtonClicked finds
		// the target slot through the sender's grandparent.
		ChangeUnitButtons = GameObject.FindGameObjectsWithTag ("PartyEditUnit");
		foreach (GameObject btn in ChangeUnitButtons) {
			RegistUIButton (btn, "OnChangeUnitButtonClicked");
		}

		if (MapButton != null) {
			RegistUIButton (MapButton, "OnMapButtonClicked");
		}

		// Dictionary.Add throws if a key is already present, so these entries can only be added
		// once per instance.
		partyDic.Add ("Button_Party_1", 0);
		partyDic.Add ("Button_Party_2", 1);
		partyDic.Add ("Button_Party_3", 2);
		partyDic.Add ("Button_Party_4", 3);
		partyDic.Add ("Button_Party_5", 4);

		// isFromQuest is true only when the history's top entry equals party_select_page; a null
		// entry gives false.
		var backword = PageRoot.PeekHistory ();
		isFromQuest = (backword != null && backword.Equals ("party_select_page"));
	}

	private void OnEnable ()
	{
		// Slot controllers are rebuilt from the stored models only when no unit change is pending.
		// On return from card selection the slots keep their current models, so UpdateChangedUnit
		// can patch just the changed one.
		if (InChangeUnit == null) {
			party_model = Singleton<DataBase>.Instance.GetModel<JointPartyModel[]> ();
			user_data = Singleton<DataBase>.Instance.GetModel<UserDataModel> ();

			// Parties[i] pairs with party_model[i] and grid child j with partyUnit[j], so
			// party_model needs an entry for each party and a unit for each grid child. A party
			// with no UIGrid beneath it is skipped.
			for (int i = 0, max = Parties.Length; i < max; ++i) {
				GameObject party = Parties [i];
				UIGrid UnitGrid = party.GetComponentInChildren<UIGrid> ();

				if (UnitGrid == null) {
					continue;
				}

				for (int j = 0, count = UnitGrid.transform.childCount; j < count; ++j) {
					var ctrl = UnitGrid.transform.GetChild (j).GetComponentInChildren<PartySelectBaseController> ();
					ctrl.ShowPartner = PartyRuntimeModel.Get ().ShowPartner;
					ctrl.isEditPage = true;
					ctrl.model = party_model [i].partyUnit [j];
					ctrl.Init ();
				}
			}
		}

		// Order matters. The returned unit is applied first, missing leaders are filled in next,
		// and only then are skill text, cost and button states computed from the final slot
		// models.
		UpdateChangedUnit ();
		CheckLeaderAndPartner ();
		// Restores input on the front 2D camera, which OnChangeUnitButtonClicked and
		// OnUnitTopButtonClicked set to the none layer before leaving.
		Front2DCamera.eventReceiverMask = (1 << Config.LAYER_FRONT2D);
		CheckIndex ();

		switch (PageSettings) {
		case MAP_SETTINGS:
			MapButton.SetActive (true);
			HomeButton.SetActive (false);
			break;

		case DEFAULT_SETTINGS:
		default:
			MapButton.SetActive (false);
			HomeButton.SetActive (true);
			break;
		}

		PageSettings = DEFAULT_SETTINGS;
	}

	private void Start ()
	{
	}

	public void OnHomeButtonClicked ()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage (
			"home_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Clean,
			new HomePagePretask (true)
		);
	}

	public void OnMapButtonClicked ()
	{
		// The area page opens for the field and world stored in the current battle selection.
		BattleSelectedModel battle_model = BattleSelectedModel.Get ();
		string next_page = "area_page";

		Singleton<PageSwitchManager>.Instance.SwitchPage (
			next_page,
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Clean,
			new AreaPagePretask (battle_model.fieldId, battle_model.worldId)
		);
	}

	public void OnUnitTopButtonClicked ()
	{
		// Input on both cameras is cut to the none layer during the switch; OnEnable restores the
		// front camera on return.
		if (MainCamera != null) {
			MainCamera.GetComponent<UICamera> ().eventReceiverMask = (1 << Config.LAYER_NONE);
		}

		if (Front2DCamera != null) {
			Front2DCamera.GetComponent<UICamera> ().eventReceiverMask = (1 << Config.LAYER_NONE);
		}

		// Reuses the stored PartyEditRuntimeModel when there is one, or creates one, and stores it
		// back with editMode 3.
		var editModel = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel> ();
		if (editModel == null) {
			editModel = ScriptableObject.CreateInstance<PartyEditRuntimeModel> ();
		}
		editModel.editMode = 3;
		Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel> (editModel);

		var prepara = new UnitTopPretask (false, 0);
		prepara.SetUnloadAssetBundleAll (false);
		prepara.SetUnloadTextureAll (false, false);

		Singleton<PageSwitchManager>.Instance.SwitchPage (
			"unit_top_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Normal,
			prepara
		);
	}

	public void OnDecisionButtonClicked ()
	{
		// The mask ends on the none layer, which blocks main camera input while the save request
		// runs. The completion popup's OK button sets it back to the default layer.
		MainCamera.eventReceiverMask = (1 << LayerMask.NameToLayer ("2dPOPUP"));
		inLeaderChange = false;
		MainCamera.eventReceiverMask = (1 << Config.LAYER_NONE);
		EnableButtonAfterLeaderChange ();
		// Saving comes after the buttons are re-enabled. Navigation or the completion popup
		// follows in OnReceivePartiesInfo.
		SaveParty ();
	}

	public void OnLeaderChangeButtonClicked ()
	{
		// GetCurrentLeaderAndFriend must run before DisableButtonInLeaderChange, because that
		// method hides the up icon at currentLeaderIndex.
		inLeaderChange = true;
		GetCurrentLeaderAndFriend ();
		DisableButtonInLeaderChange ();
	}

	public void OnSkillButtonClicked ()
	{
		SkillPopup.SetActive (true);
		// While the skill popup is open, main camera input is limited to the none layer; the
		// popup's return button restores the default layer.
		MainCamera.eventReceiverMask = (1 << Config.LAYER_NONE);
	}

	public void OnSkillPopupReturnButtonClicked ()
	{
		SkillPopup.SetActive (false);
		MainCamera.eventReceiverMask = (1 << Config.LAYER_DEFAULT);
	}

	/// <summary>
	/// Sets the background collider of slots Unit_1 to Unit_4 in every party to the argument's
	/// value.
	/// </summary>
	public void DisableAllUnit (bool disable = true)
	{
		foreach (GameObject Party in Parties) {
			for (int i = 0; i < 4; ++i) {
				Party.transform.GetChild (0).FindChild ("Unit_" + (i + 1)).FindChild ("Unit_Sprite_BG").gameObject.GetComponent<BoxCollider> ().enabled = disable;
			}
		}
	}

	/// <summary>
	/// Refreshes the leader skill text, the cost label, and the leader change, clear and decision
	/// buttons. It is called on enable, after a drag and after a changed unit is applied.
	/// </summary>
	public void CheckIndex ()
	{
		UpdateSkillStatus ();
		UpdateCost ();
		CheckUnitNum ();
	}

	/// <summary>
	/// Raises the leader select event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	public void OnLeaderSelect (GameObject sender)
	{
		// sender is a slot root that DisableButtonInLeaderChange moved under TempPanel and
		// registered for this handler. currentLeader must already hold the old leader's slot,
		// which loses its flag and sprite below.
		inLeaderChange = false;
		EnableButtonAfterLeaderChange ();
		GameObject Unit_Sprite_BG = sender.transform.FindChild ("Unit_Sprite_BG").gameObject;
		Unit_Sprite_BG.GetComponent<UISprite> ().spriteName = "bg_leader";
		PartySelectBaseController changeLeader = Unit_Sprite_BG.GetComponent<PartySelectBaseController> ();
		changeLeader.model.isLeaderUnit = 1;
		changeLeader.Init ();

		// change back the priv leader sprite and set leader flag to 0
		currentLeader.transform.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<UISprite> ().spriteName = "bg_unit";
		currentLeader.transform.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController> ().model.isLeaderUnit = 0;
		currentLeader.transform.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController> ().Init ();

		// store the index of new LEADER
		currentLeaderIndex = int.Parse (sender.name.Substring (currentLeader.name.Length - 1)) - 1;

		// change back the parent
		Transform[] tempUnit = new Transform[TempPanel.transform.childCount];
		// Undoes the temporary setup. Each Unit_ child of TempPanel loses the leader select
		// handler and its root collider, and gets its background collider enabled again.
		for (int i = 0, count = TempPanel.transform.childCount; i < count; i++) {
			Transform temp = TempPanel.transform.GetChild (i);
			if (temp.name.StartsWith ("Unit_")) {
				tempUnit [i] = temp;
				UnregistUIButton (temp.gameObject);
				if (temp.gameObject.GetComponent<BoxCollider> () != null) {
					temp.gameObject.GetComponent<BoxCollider> ().enabled = false;
				}
				temp.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<BoxCollider> ().enabled = true;
			}
		}

		// Reparenting happens only after the index loop, because moving children during that loop
		// would shift TempPanel's child indices.
		foreach (Transform temp in tempUnit) {
			temp.parent = Grid.transform;
		}

		TempPanel.SetActive (false);

		// set unit collider enable
		for (int i = 0; i < Grid.transform.childCount; i++) {
			Transform Temp = Grid.transform.FindChild ("Unit_" + (i + 1));
			if (Temp != null) {
				UnregistUIButton (Temp.gameObject);
				if (Temp.gameObject.GetComponent<BoxCollider> () != null) {
					Temp.gameObject.GetComponent<BoxCollider> ().enabled = false;
				}
				Temp.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<BoxCollider> ().enabled = true;
				var UnitImage_1 = Temp.FindChild ("Unit_Sprite_BG/Unit");
				if (UnitImage_1.childCount > 0) {
					var r = UnitImage_1.GetChild (0).GetComponentInChildren<SpriteRenderer> ();
					if (r != null) {
						r.color = Color.white;
					}
				}
			}
		}

		// the change unit button shold apper but disappear when select leader

		foreach (GameObject changeButton in ChangeUnitButtons) {
			// Toggles each change-unit button back, undoing the toggle made when leader change
			// began, so the two toggles must stay paired.
			changeButton.SetActive (!changeButton.activeSelf);
		}

		// Partner stats are recalculated against the new leader's level.
		UpdateSkillStatus (Grid.transform);
		// Deactivating and reactivating Panel runs its disable and enable handlers, which
		// refreshes it after the reparenting.
		Panel.SetActive (false);
		Panel.SetActive (true);
	}

	/// <summary>
	/// Raises the change unit button clicked event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	public void OnChangeUnitButtonClicked (GameObject sender)
	{
		if (MainCamera != null) {
			MainCamera.GetComponent<UICamera> ().eventReceiverMask = (1 << Config.LAYER_NONE);
		}

		if (Front2DCamera != null) {
			Front2DCamera.GetComponent<UICamera> ().eventReceiverMask = (1 << Config.LAYER_NONE);
		}

		// The sender's grandparent is the slot background object carrying
		// PartySelectBaseController. It stays in the static field while the card selection page is
		// open.
		InChangeUnit = sender.transform.parent.parent.gameObject;
		// A new runtime model replaces any stored one. CurrentJointPartyModel is the party at the
		// selector's current index.
		var editModel = ScriptableObject.CreateInstance<PartyEditRuntimeModel> ();
		editModel.CurrentJointPartyModel = party_model [Panel.GetComponent<SelectorPanel> ().Index];
		editModel.CurrentUnitModel = InChangeUnit.GetComponent<PartySelectBaseController> ().model;
		// IsLastUnit is true when at most one real non-partner unit exists across all parties.
		editModel.IsLastUnit = IsLastUnit ();
		editModel.IsLeader = InChangeUnit.GetComponent<PartySelectBaseController> ().model.isLeaderUnit == 1 ? true : false;
		editModel.editMode = 3;

		Singleton<DataBase>.Instance.SetModel (editModel);

		Singleton<PageSwitchManager>.Instance.SwitchPage (
			"party_card_selection_page",
			PageSwitchManager.Effect.Fade,
			PageSwitchManager.LoadType.Normal,
			new PartyCardSelectionPagePretask ()
		);
	}

	/// <summary>
	/// Pairs with EnableButtonAfterDrag. The enable side also calls CheckIndex, so the leader
	/// change, clear and decision buttons end in the state the unit count allows rather than simply
	/// enabled.
	/// </summary>
	public void DisableButtonInDrag ()
	{
		DecisionButton.GetComponent<UIButton> ().isEnabled = false;
		DecisionButton.GetComponent<UIButton> ().UpdateColor (false, true);
		SkillButton.GetComponent<UIButton> ().isEnabled = false;
		SkillButton.GetComponent<UIButton> ().UpdateColor (false, true);
		ClearButton.GetComponent<UIButton> ().isEnabled = false;
		ClearButton.GetComponent<UIButton> ().UpdateColor (false, true);
		HomeButton.GetComponent<UIButton> ().isEnabled = false;
		HomeButton.GetComponent<UIButton> ().UpdateColor (false, true);
		UnitTopButton.GetComponent<UIButton> ().isEnabled = false;
		UnitTopButton.GetComponent<UIButton> ().UpdateColor (false, true);

		foreach (GameObject btn in LeaderChangeButton) {
			btn.GetComponent<UIButton> ().isEnabled = false;
			btn.GetComponent<UIButton> ().UpdateColor (false, true);
		}
	}

	public void EnableButtonAfterDrag ()
	{
		DecisionButton.GetComponent<UIButton> ().isEnabled = true;
		DecisionButton.GetComponent<UIButton> ().UpdateColor (true, true);
		SkillButton.GetComponent<UIButton> ().isEnabled = true;
		SkillButton.GetComponent<UIButton> ().UpdateColor (true, true);
		ClearButton.GetComponent<UIButton> ().isEnabled = true;
		ClearButton.GetComponent<UIButton> ().UpdateColor (true, true);
		HomeButton.GetComponent<UIButton> ().isEnabled = true;
		HomeButton.GetComponent<UIButton> ().UpdateColor (true, true);
		UnitTopButton.GetComponent<UIButton> ().isEnabled = true;
		UnitTopButton.GetComponent<UIButton> ().UpdateColor (true, true);

		foreach (GameObject btn in LeaderChangeButton) {
			btn.GetComponent<UIButton> ().isEnabled = true;
			btn.GetComponent<UIButton> ().UpdateColor (true, true);
		}

		CheckIndex ();
	}

	/// <summary>
	/// Puts the page into leader selection: the other buttons are disabled, and each slot of the
	/// selected party holding a real non-partner, non-leader unit becomes a candidate.
	/// </summary>
	private void DisableButtonInLeaderChange ()
	{
		foreach (GameObject btn in LeaderChangeButton) {
			btn.GetComponent<UIButton> ().isEnabled = false;
			btn.GetComponent<UIButton> ().UpdateColor (false, true);
		}
		SkillButton.GetComponent<UIButton> ().isEnabled = false;
		SkillButton.GetComponent<UIButton> ().UpdateColor (false, true);
		ClearButton.GetComponent<UIButton> ().isEnabled = false;
		ClearButton.GetComponent<UIButton> ().UpdateColor (false, true);
		HomeButton.GetComponent<UIButton> ().isEnabled = false;
		HomeButton.GetComponent<UIButton> ().UpdateColor (false, true);
		UnitTopButton.GetComponent<UIButton> ().isEnabled = false;
		UnitTopButton.GetComponent<UIButton> ().UpdateColor (false, true);
		if (DecisionButton != null) {
			DecisionButton.GetComponent<UIButton> ().isEnabled = false;
			DecisionButton.GetComponent<UIButton> ().UpdateColor (false, true);
		}

		int partyIndex = Panel.GetComponent<SelectorPanel> ().Index;

		for (int i = 0; i < 4; i++) {
			Transform unit = Parties [partyIndex].transform.GetChild (0).FindChild ("Unit_" + (i + 1)).FindChild ("Unit_Sprite_BG");
			GameObject UnitImage = unit.gameObject;
			PartyUnitModel unitModel = UnitImage.GetComponent<PartySelectBaseController> ().model;
			// A candidate shows its up icon and gets OnLeaderSelect on its slot root, with a
			// fixed-size collider added if the root has none. It then moves under TempPanel until
			// OnLeaderSelect returns it to Grid.
			if (unitModel.unitMstId > 0 && unitModel.isPartnerUnit == 0 && unitModel.isLeaderUnit == 0) {
				UpIcons [i].SetActive (true);
				RegistUIButton (unit.parent.gameObject, "OnLeaderSelect");

				BoxCollider col = unit.parent.gameObject.GetComponent<BoxCollider> ();
				if (col == null) {
					col = unit.parent.gameObject.AddComponent<BoxCollider> ();
					col.size = new Vector3 (166f, 352f, 1f);
					col.center = new Vector3 (0f, 75f, 0f);
				}
				col.enabled = true;
				unit.parent.parent = TempPanel.transform;
			} else {
				// Non-candidates, meaning empty, partner or leader slots, have their unit sprite
				// greyed.
				var u = unit.FindChild ("Unit");
				if (u.childCount > 0) {
					var r = u.GetChild (0).GetComponentInChildren<SpriteRenderer> ();
					if (r != null) {
						r.color = Color.gray;
					}
				}
			}

			// Background colliders are disabled on all four slots, so only the candidate root
			// colliders receive clicks.
			UnitImage.GetComponent<BoxCollider> ().enabled = false;
		}

		TempPanel.SetActive (true);

		// Needs currentLeaderIndex set by GetCurrentLeaderAndFriend; its initial -1 is not a valid
		// UpIcons index.
		UpIcons [currentLeaderIndex].SetActive (false);

		// the change unit button shold apper but disappear when select leader
		foreach (GameObject changeButton in ChangeUnitButtons) {
			changeButton.SetActive (!changeButton.activeSelf);
		}
	}

	/// <summary>
	/// Re-enables the buttons disabled for leader change and hides every up icon. Slot reparenting
	/// is undone separately in OnLeaderSelect.
	/// </summary>
	private void EnableButtonAfterLeaderChange ()
	{
		foreach (GameObject btn in LeaderChangeButton) {
			btn.GetComponent<UIButton> ().isEnabled = true;
			btn.GetComponent<UIButton> ().UpdateColor (true, true);
		}
		SkillButton.GetComponent<UIButton> ().isEnabled = true;
		SkillButton.GetComponent<UIButton> ().UpdateColor (true, true);
		ClearButton.GetComponent<UIButton> ().isEnabled = true;
		ClearButton.GetComponent<UIButton> ().UpdateColor (true, true);
		HomeButton.GetComponent<UIButton> ().isEnabled = true;
		HomeButton.GetComponent<UIButton> ().UpdateColor (true, true);
		UnitTopButton.GetComponent<UIButton> ().isEnabled = true;
		UnitTopButton.GetComponent<UIButton> ().UpdateColor (true, true);

		if (DecisionButton != null) {
			DecisionButton.GetComponent<UIButton> ().isEnabled = true;
			DecisionButton.GetComponent<UIButton> ().UpdateColor (true, true);
		}

		foreach (GameObject UpIcon in UpIcons) {
			UpIcon.SetActive (false);
		}
	}

	/// <summary>
	/// Gets the current leader.
	/// </summary>
	private void GetCurrentLeaderAndFriend ()
	{
		// The leader is found by its model's leader flag; currentLeader keeps its last value when no
		// slot matches.
		for (int i = 0; i < Grid.transform.childCount; i++) {
			// Slot i is looked up by the name Unit_(i+1), so index 0 is Unit_1. If several slots
			// carry the flag, the last one wins.
			Transform Unit = Grid.transform.FindChild ("Unit_" + (i + 1));
			PartyUnitModel Temp = Unit.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController> ().model;
			if (Temp.isLeaderUnit == 1) {
				currentLeaderIndex = i;
				currentLeader = Unit.gameObject;
			}
		}
	}

	/// <summary>
	/// Updates the skill status.
	/// </summary>
	public void UpdateSkillStatus (Transform currentParty = null)
	{
		// A negative selector index is treated as the first party.
		int index = Panel.GetComponent<SelectorPanel> ().Index;
		if (index < 0) {
			index = 0;
		}
		// Leader skill
		int leaderLevel = 0;
		PartyUnitModel leader = null;
		LeaderSkillName.text = string.Empty;
		LeaderSkillStatement.text = string.Empty;
		// With several flagged units the last one's skill is shown. With none, both labels stay
		// empty and leaderLevel stays 0, which skips partner correction.
		foreach (PartyUnitModel unit in party_model[index].partyUnit) {
			if (unit.isLeaderUnit == 1) {
				LeaderSkillName.text = unit.leaderSkillName;
				if (unit.leaderSkillStatement != null) {
					LeaderSkillStatement.text = UILabelUtility.ReplaceNewLine (unit.leaderSkillStatement, "nl");
				}
				leaderLevel = unit.unitLevel;
				leader = unit;
			}
		}
		// Partners above the leader's level get stats capped to it. E.g. leader level 30 and a
		// partner with origin level 45 calls CorrectUnitStatus(30), while a partner at 25 shows
		// its origin stats.
		if (currentParty != null && leaderLevel > 0 && leader != null) {
			foreach (Transform tempUnit in currentParty) {
				PartyUnitModel unit = tempUnit.GetChild (0).GetComponent<PartySelectBaseController> ().model;
				if (unit != null && unit.isPartnerUnit == 1) {
					UnitStatusBaseController status = tempUnit.GetChild (0).FindChild ("Sprite_Status_Bg").GetComponent<UnitStatusBaseController> ();
					if (unit.originUnitLevel > leaderLevel) {
						status.CorrectUnitStatus (leaderLevel);
						status.UpdateCorrectStatus ();
					} else {
						status.UpdateOriginStatus ();
					}
				}
			}
		}
	}

	/// <summary>
	/// Updates the cost.
	/// </summary>
	public void UpdateCost ()
	{
		// Sums deckCost over the four slots of Parties[0], skipping partner units, and shows it
		// against the user's deck cost. E.g. costs 12, 15 and 0 with a cap of 40 show 27/40.
		int Cost = 0;
		for (int i = 0; i < 4; i++) {

			Transform p = Parties [0].transform.GetChild (0);
			Transform unit = p.FindChild ("Unit_" + (i + 1));
			Transform unitBg = unit.FindChild ("Unit_Sprite_BG");

			Transform unit2 = Parties [0].transform.GetChild (0).FindChild ("Unit_" + (i + 1)).FindChild ("Unit_Sprite_BG");
			GameObject UnitImage1 = unit2.gameObject;
			PartyUnitModel unitModel = UnitImage1.GetComponent<PartySelectBaseController> ().model;
			if (unitModel.isPartnerUnit != 1) {
				Cost += unitModel.deckCost;
			}
		}
		CostLabel.text = string.Format ("{0}/{1}", Cost, user_data.deckCost);
	}

	public void OnClearButtonClicked ()
	{
		bool isOnlyOnePary = IsOnlyOneParty ();

		if (isOnlyOnePary) {
			// With at most one party holding units, the text says units other than the leader will
			// be cleared; otherwise it says the selected party will be cleared. Both ask for
			// confirmation on a second line.
			ClearLabel.text = string.Format ("リーダー以外のユニットをクリアします。{0}よろしいでしょうか？", System.Environment.NewLine);
		} else {
			ClearLabel.text = string.Format ("選択されているパーティをクリアします。{0}よろしいでしょうか？", System.Environment.NewLine);
		}

		ClearPopupWindow.SetActive (true);
		// Blocks main camera input while the popup is open; both popup answers restore the default
		// layer.
		MainCamera.eventReceiverMask = (1 << Config.LAYER_NONE);
	}

	public void OnDecisionOkButtonClicked ()
	{
		DecisionPopupWindow.SetActive (false);
		MainCamera.eventReceiverMask = (1 << Config.LAYER_DEFAULT);
	}

	public void OnClearYesButtonClicked ()
	{
		int index = Panel.GetComponent<SelectorPanel> ().Index;
		if (index < 0) {
			index = 0;
		}

		int Count = 0;

		bool isOnlyOnePary = IsOnlyOneParty ();

		for (; Count < 4; Count++) {

			Transform Unit_Image = Parties [index].transform.GetChild (0).FindChild ("Unit_" + (Count + 1)).FindChild ("Unit_Sprite_BG");
			PartySelectBaseController changeUnit = Unit_Image.gameObject.GetComponent<PartySelectBaseController> ();
			PartyUnitModel unitModel = changeUnit.model;

			// When only one party holds units, its leader slot is kept, so that party still has a
			// leader after clearing.
			if (isOnlyOnePary && unitModel.isLeaderUnit == 1) {
				continue;
			}

			// Partner slots stay as they are. Other slots get a fresh model that keeps only slot
			// id, order and the two flags, leaving unit fields at the new model's defaults.
			if (unitModel.isPartnerUnit != 1) {
				PartyUnitModel onceModel = ScriptableObject.CreateInstance<PartyUnitModel> ();
				onceModel.partyDetailDataId = unitModel.partyDetailDataId;
				onceModel.unitOrder = unitModel.unitOrder;
				onceModel.isPartnerUnit = unitModel.isPartnerUnit;
				onceModel.isLeaderUnit = unitModel.isLeaderUnit;
				changeUnit.model = onceModel;
				changeUnit.Init ();
				// party_model and the slot controller end up holding the same new object.
				party_model [index].partyUnit [Count] = onceModel;
			}
		}

		// Only cost and button states are refreshed here; the leader skill text is not.
		UpdateCost ();
		CheckUnitNum ();

		ClearPopupWindow.SetActive (false);
		MainCamera.eventReceiverMask = (1 << Config.LAYER_DEFAULT);
	}

	public void OnClearNoButtonClicked ()
	{
		ClearPopupWindow.SetActive (false);
		MainCamera.eventReceiverMask = (1 << Config.LAYER_DEFAULT);
	}

	private bool IsOnlyOneParty ()
	{
		// Counts parties with at least one non-partner slot whose unitDataId is nonzero, stopping
		// at the first such slot per party. E.g. three parties with units in two of them gives 2
		// and returns false.
		int numCount = 0;
		foreach (GameObject Party in Parties) {
			for (int i = 0; i < 4; ++i) {
				Transform unit = Party.transform.GetChild (0).FindChild ("Unit_" + (i + 1)).FindChild ("Unit_Sprite_BG");
				PartySelectBaseController changeUnit = unit.gameObject.GetComponent<PartySelectBaseController> ();
				if (changeUnit.model.unitDataId != 0 && changeUnit.model.isPartnerUnit != 1) {
					numCount += 1;
					break;
				}
			}
		}
		Debug.Log ("PartyNum:" + numCount);
		if (numCount >= 2) {
			return false;
		} else {
			return true;
		}
	}

	/// <summary>
	/// Applies the card selection result to InChangeUnit, then clears it and refreshes the page.
	/// Without a pending slot it only clears the field and refreshes.
	/// </summary>
	private void UpdateChangedUnit ()
	{
		if (InChangeUnit != null) {
			bool selectedUnitIsLeader = false;
			// Whether the slot led its party is read from its background sprite name before
			// anything changes it.
			if (InChangeUnit.GetComponent<UISprite> ().spriteName.Equals ("bg_leader")) {
				selectedUnitIsLeader = true;
			}

			PartyEditRuntimeModel runtimeModel = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel> ();
			bool isPartyEmpty = false;
			// Filling a party that held no real non-partner unit makes the new unit leader. The
			// flag and sprite are cleared on the slot GetCurrentLeaderAndFriend found as leader.
			if (runtimeModel != null && runtimeModel.UnitModel != null && runtimeModel.UnitModel.unitMstId > 0 && IsPartyEmpty ()) {
				isPartyEmpty = true;
				GetCurrentLeaderAndFriend ();
				InChangeUnit.GetComponent<UISprite> ().spriteName = "bg_leader";
				InChangeUnit.GetComponent<PartySelectBaseController> ().model.isLeaderUnit = 1;

				currentLeader.transform.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<UISprite> ().spriteName = "bg_unit";
				currentLeader.transform.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController> ().model.isLeaderUnit = 0;
				currentLeader.transform.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController> ().Init ();
			}

			// Copies the chosen unit's ids, stats and master data into the slot's existing model.
			// Stats come from materiaEffectedUnitData when it exists with hp above 0; otherwise
			// they come from the unit's own values.
			if (runtimeModel != null && runtimeModel.UnitModel != null) {
				PartySelectBaseController partyUnit = InChangeUnit.GetComponent<PartySelectBaseController> ();
				partyUnit.model.unitMstId = runtimeModel.UnitModel.unitMstId;
				partyUnit.model.unitDataId = runtimeModel.UnitModel.unitDataId;

				if (runtimeModel.UnitModel.materiaEffectedUnitData != null && runtimeModel.UnitModel.materiaEffectedUnitData.hp > 0) {
					partyUnit.model.hp = runtimeModel.UnitModel.materiaEffectedUnitData.hp;
					partyUnit.model.attack = runtimeModel.UnitModel.materiaEffectedUnitData.attack;
					partyUnit.model.defense = runtimeModel.UnitModel.materiaEffectedUnitData.defense;
				} else {
					partyUnit.model.hp = runtimeModel.UnitModel.hp;
					partyUnit.model.attack = runtimeModel.UnitModel.attack;
					partyUnit.model.defense = runtimeModel.UnitModel.defense;
				}
				partyUnit.model.unitLevel = runtimeModel.UnitModel.unitLevel;

				partyUnit.model.unitUniqueId = runtimeModel.UnitModel.unitMst.unitUniqueId;
				partyUnit.model.name = runtimeModel.UnitModel.name;
				partyUnit.model.assetName = runtimeModel.UnitModel.unitMst.assetName;
				partyUnit.model.img = runtimeModel.UnitModel.unitMst.img;
				partyUnit.model.attribute = runtimeModel.UnitModel.unitMst.attribute;
				partyUnit.model.rarity = runtimeModel.UnitModel.unitMst.rarity;
				partyUnit.model.deckCost = runtimeModel.UnitModel.unitMst.deckCost;
				partyUnit.model.battleType = runtimeModel.UnitModel.unitMst.battleType;
				partyUnit.model.jobType = runtimeModel.UnitModel.unitMst.jobType;
				partyUnit.model.jobName = runtimeModel.UnitModel.unitMst.jobName;
				partyUnit.model.moveType = runtimeModel.UnitModel.unitMst.moveType;
				// Reads the leader skill through unitMst, so unitMst and its leaderSkill are
				// expected whenever UnitModel is set.
				partyUnit.model.leaderSkillName = runtimeModel.UnitModel.unitMst.leaderSkill.name;
				partyUnit.model.leaderSkillStatement = runtimeModel.UnitModel.unitMst.leaderSkill.statement;
				// A unit that filled an empty party is always leader; otherwise the flag follows
				// the runtime model's IsLeader.
				if (isPartyEmpty) {
					partyUnit.model.isLeaderUnit = 1;
				} else {
					partyUnit.model.isLeaderUnit = runtimeModel.IsLeader ? 1 : 0;
				}
				partyUnit.Init ();
			}

			// A unitMstId of 0 means the slot was emptied. If that slot was the leader,
			// MakeAnotherLeader promotes the first real non-partner unit.
			if (runtimeModel != null && runtimeModel.UnitModel != null && runtimeModel.UnitModel.unitMstId == 0 && selectedUnitIsLeader == true) {
				MakeAnotherLeader ();
			}
		}
		// Cleared on every call, so the next OnEnable reloads the party models.
		InChangeUnit = null;
		CheckIndex ();
	}

	private void SaveParty ()
	{
		//判断Party槽
		CheckIndex ();

		// rewrite the party from the partyModel
		PartyModel[] partyModel = new PartyModel[Parties.Length];
		// unitCount is reset after each party, so each party's slots get unitOrder 0 to 3 in slot
		// order.
		int partyCount = 0;
		int unitCount = 0;
		foreach (GameObject Party in Parties) {
			partyModel [partyCount] = ScriptableObject.CreateInstance<PartyModel> ();
			// Parties and party_model are matched by position; party names come out as Party0,
			// Party1 and so on.
			partyModel [partyCount].partyDataId = party_model [partyCount].partyDataId;
			partyModel [partyCount].partyName = "Party" + partyCount;
			partyModel [partyCount].partyUnit = new PartyUnitModel[4];
			for (; unitCount < 4; unitCount++) {
				partyModel [partyCount].partyUnit [unitCount] = ScriptableObject.CreateInstance<PartyUnitModel> ();
				Transform Unit_Image = Party.transform.GetChild (0).FindChild ("Unit_" + (unitCount + 1)).FindChild ("Unit_Sprite_BG");
				// The slot controller's own model object is sent, so setting unitOrder here also
				// changes the model behind the page.
				partyModel [partyCount].partyUnit [unitCount] = Unit_Image.gameObject.GetComponent<PartySelectBaseController> ().model;
				partyModel [partyCount].partyUnit [unitCount].unitOrder = unitCount;
			}
			partyCount++;
			unitCount = 0;
		}

		SavePartiesReq savePartiesReq = new SavePartiesReq (partyModel);
		// The response is handled by OnReceivePartiesInfo.
		var request = MsgPackDataAPI.CreatePostConnection<SavePartiesReq, JointPartyRes> ("/party/saveJointParties", savePartiesReq, OnReceivePartiesInfo);
		Singleton<APIManager>.Instance.StartConnection (request);
	}

	/// <summary>
	/// APIRESPONSE: SaveParties.
	/// </summary>
	/// <param name="res">Res.</param>
	private void OnReceivePartiesInfo (JointPartyRes res)
	{
		if (res.header.IsSuccess ()) {
			// On success the returned party list is stored in DataBase.
			Singleton<DataBase>.Instance.SetModel (res.partyList);

			// Pops history until party_select_page, home_page or an empty history. E.g. with
			// unit_top_page on top of party_select_page, both are popped and the page returns to
			// party selection.
			string path = PageRoot.PopHistory ();
			while (path != null && !path.Equals ("party_select_page") && !path.Equals ("home_page")) {
				path = PageRoot.PopHistory ();
			}
			if (path != null && path.Equals ("party_select_page")) {
				Singleton<PageSwitchManager>.Instance.SwitchPage (
					"party_select_page",
					PageSwitchManager.Effect.Loading,
					PageSwitchManager.LoadType.Clean,
					new PartySelectPagePretask (PartyRuntimeModel.Get ().Uid, PartyRuntimeModel.Get ().UnitDataId)
				);
			} else {
				Debug.Log ("Return");
				int index = Panel.GetComponent<SelectorPanel> ().Index;
				if (index < 0) {
					index = 0;
				}
				DecisionLabel.text = "編成が完了しました！";

				DecisionPopupWindow.SetActive (true);
			}
			// One more entry is popped after either branch, then OnEnable reruns with InChangeUnit
			// null to reload the page.
			PageRoot.PopHistory ();
			OnEnable ();
		} else {
			// Failure is only logged; page state and camera masks are left as they are.
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	public void OnReturnButtonClicked ()
	{
		// Pops history until party_select_page, unit_top_page or an empty history. An empty
		// history also leads to the unit top page.
		string path = PageRoot.PopHistory ();
		while (path != null && !path.Equals ("party_select_page") && !path.Equals ("unit_top_page")) {
			path = PageRoot.PopHistory ();
		}
		if (path != null && path.Equals ("party_select_page")) {
			Singleton<PageSwitchManager>.Instance.SwitchPage (
				"party_select_page",
				PageSwitchManager.Effect.Loading,
				PageSwitchManager.LoadType.Normal,
				new PartySelectPagePretask (PartyRuntimeModel.Get ().Uid, PartyRuntimeModel.Get ().UnitDataId)
			);
		} else {
			Singleton<PageSwitchManager>.Instance.SwitchPage (
				"unit_top_page",
				PageSwitchManager.Effect.Loading,
				PageSwitchManager.LoadType.Normal,
				new UnitTopPretask (false, 0)
			);
		}
		// One more entry is popped after the switch is requested.
		PageRoot.PopHistory ();
	}

	private void CheckLeaderAndPartner ()
	{
		// Runs for every party, not only the selected one.
		foreach (GameObject party in Parties) {
			if (IsNoLeader (party)) {
				CreateLeader (party);
			}
		}
	}

	private void CreateLeader (GameObject Party)
	{
		// Flags the first slot whose isPartnerUnit is not 1, whether or not it holds a unit. The
		// background sprite is not changed here.
		for (int i = 0; i < 4; i++) {

			var unit = Party.transform.GetChild (0).FindChild ("Unit_" + (i + 1));
			PartySelectBaseController partyModel = unit.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController> ();
			if (partyModel.model.isPartnerUnit != 1) {
				partyModel.model.isLeaderUnit = 1;
				partyModel.Init ();
				break;
			}
		}
	}

	/// <summary>
	/// Checks whether the party has no leader.
	/// </summary>
	/// <returns><c>true</c>, if leader was no, <c>false</c> otherwise.</returns>
	/// <param name="Party">Party.</param>
	private bool IsNoLeader (GameObject Party)
	{
		// Returns false as soon as any of the four slot models carries the leader flag.
		for (int i = 0; i < 4; i++) {
			var unit = Party.transform.GetChild (0).FindChild ("Unit_" + (i + 1));
			PartySelectBaseController partyModel = unit.FindChild ("Unit_Sprite_BG").gameObject.GetComponent<PartySelectBaseController> ();
			if (partyModel.model.isLeaderUnit == 1) {
				return false;
			}
		}
		return true;
	}

	private bool IsPartyEmpty ()
	{
		// Looks at the selected party only. A slot counts as filled when unitMstId is positive and
		// isPartnerUnit is 0.
		int index = Panel.GetComponent<SelectorPanel> ().Index;
		int Count = 0;

		if (index < 0) {
			index = 0;
		}

		for (; Count < 4; Count++) {
			Transform Unit_Image = Parties [index].transform.GetChild (0).FindChild ("Unit_" + (Count + 1)).FindChild ("Unit_Sprite_BG");
			PartyUnitModel changeUnit = Unit_Image.gameObject.GetComponent<PartySelectBaseController> ().model;
			if (changeUnit.unitMstId > 0 && changeUnit.isPartnerUnit == 0) {
				return false;
			}
		}
		return true;
	}

	private void MakeAnotherLeader ()
	{
		int index = Panel.GetComponent<SelectorPanel> ().Index;
		int Count = 0;

		if (index < 0) {
			index = 0;
		}

		// Refreshes currentLeader and currentLeaderIndex before the first real non-partner slot of
		// the selected party is promoted, with its flag, sprite and controller updated.
		GetCurrentLeaderAndFriend ();

		for (; Count < 4; Count++) {
			Transform Unit_Image = Parties [index].transform.GetChild (0).FindChild ("Unit_" + (Count + 1)).FindChild ("Unit_Sprite_BG");
			PartyUnitModel changeUnit = Unit_Image.gameObject.GetComponent<PartySelectBaseController> ().model;
			if (changeUnit.unitMstId > 0 && changeUnit.isPartnerUnit == 0) {
				changeUnit.isLeaderUnit = 1;
				Unit_Image.gameObject.GetComponent<UISprite> ().spriteName = "bg_leader";
				Unit_Image.gameObject.GetComponent<PartySelectBaseController> ().Init ();
				return;
			}
		}
	}

	private void CheckUnitNum ()
	{
		// Counts real non-partner units in the selected party. E.g. 1 disables leader change but
		// keeps clear and decision, 0 disables all three, and 2 or more enables all three.
		int index = Panel.GetComponent<SelectorPanel> ().Index;
		int CountNum = 0;
		int Count = 0;

		if (index < 0) {
			index = 0;
		}

		for (; Count < 4; Count++) {
			Transform Unit_Image = Parties [index].transform.GetChild (0).FindChild ("Unit_" + (Count + 1)).FindChild ("Unit_Sprite_BG");
			PartyUnitModel changeUnit = Unit_Image.gameObject.GetComponent<PartySelectBaseController> ().model;
			if (changeUnit.unitMstId > 0 && changeUnit.isPartnerUnit == 0) {
				CountNum += 1;
			}
		}

		if (CountNum <= 1) {
			foreach (GameObject btn in LeaderChangeButton) {
				btn.GetComponent<UIButton> ().isEnabled = false;
				btn.GetComponent<UIButton> ().UpdateColor (false, true);
			}
		} else {
			foreach (GameObject btn in LeaderChangeButton) {
				btn.GetComponent<UIButton> ().isEnabled = true;
				btn.GetComponent<UIButton> ().UpdateColor (true, true);
			}
		}

		if (CountNum == 0) {
			ClearButton.GetComponent<UIButton> ().isEnabled = false;
			ClearButton.GetComponent<UIButton> ().UpdateColor (false, true);

			DecisionButton.GetComponent<UIButton> ().isEnabled = false;
			DecisionButton.GetComponent<UIButton> ().UpdateColor (false, true);
		} else {
			ClearButton.GetComponent<UIButton> ().isEnabled = true;
			ClearButton.GetComponent<UIButton> ().UpdateColor (true, true);

			DecisionButton.GetComponent<UIButton> ().isEnabled = true;
			DecisionButton.GetComponent<UIButton> ().UpdateColor (true, true);
		}
	}

	/// <summary>
	/// Counts real non-partner units across all parties and returns false once a second is found.
	/// E.g. a single unit in one party gives true, as does none at all.
	/// </summary>
	private bool IsLastUnit ()
	{
		int Count = 0;
		int CountNum = 0;
		foreach (GameObject Party in Parties) {
			for (; Count < 4; Count++) {
				Transform Unit_Image = Party.transform.GetChild (0).FindChild ("Unit_" + (Count + 1)).FindChild ("Unit_Sprite_BG");
				PartySelectBaseController changeUnit = Unit_Image.gameObject.GetComponent<PartySelectBaseController> ();
				if (changeUnit.model.unitMstId > 0 && changeUnit.model.isPartnerUnit == 0) {
					CountNum += 1;
					if (CountNum > 1) {
						return false;
					}
				}
			}
			Count = 0;
		}

		if (CountNum > 1) {
			return false;
		} else {
			return true;
		}
	}
}
