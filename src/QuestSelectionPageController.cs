/*
 * Drives the quest selection page: it builds a draggable, centering strip of quest cards from the
 * stored QuestDataModel array and, below it, a row of step cards for whichever quest is centered.
 * On enable it loads the user model, builds both grids, then chains the post-battle popups (an
 * unlocked skill, otherwise a clear reward) and restores the selection the player left from.
 * Choosing a step copies the quest and step into BattleSelectedModel and, after a stamina check,
 * opens either the friend selection page or an energy popup that can refill stamina through the
 * server. Most transitions swap the NGUI camera's culling and event receiver masks so that a popup
 * or tutorial overlay takes input while the page behind it is blocked, and the closing handlers
 * put the default layer back.
 */
using System;
using System.Collections;
using UnityEngine;

public class QuestSelectionPageController : UIControllerBase
{
	public GameObject ClearShowButton;

	public GameObject MapButton;

	public GameObject RewardWindow;

	public GameObject treasureGetAnim;

	public GameObject treasureGetAnimBg;

	public GameObject RewardOKButton;

	public GameObject PresentBoxButton;

	public GameObject itemIconRoot;

	public GameObject itemIconPrefab;

	public UILabel titleLabel;

	public UILabel messageLabel;

	public UILabel messageLabel2;

	public UIGradientLabel MapButtonLabel;

	public GameObject NGUICamera;

	public GameObject FrontCamera;

	public GameObject Front2DCamera;

	public GameObject EnergyWindow;

	public UILabel EnergyTitleLabel;

	public UILabel EnergyLabel;

	public GameObject EnergyYesButton;

	public GameObject EnergyNoButton;

	public GameObject EnergyOKButton;

	public GameObject YesToShopButton;

	public GameObject NoToShopButton;

	public GameObject MaxEnergyOKButton;

	public GameObject SkillWindow;

	public UILabel SkillLabel;

	public GameObject SkillOKButton;

	public GameObject KakuseiWindow;

	public GameObject KakuseiOkButton;

	public UILabel KakuseiLabel;

	public GameObject BossInfoPopup;

	public GameObject BossZokuseiPopup;

	public GameObject BossTypePopup;

	public GameObject BossStatePopup;

	public GameObject BossInfoOkButton;

	public GameObject BossZokuseiButton;

	public GameObject BossTypeButton;

	public GameObject BossStateButton;

	public GameObject BossZokuseiReturnButton;

	public GameObject BossTypeReturnButton;

	public GameObject BossStateReturnButton;

	public UILabel BossInfoAttributeText;

	public UILabel BossInfoWeakJobTypeText;

	public UILabel BossInfoUseBadConditionText;

	public UISprite BossInfoAttributeIcon;

	public UISprite BossInfoUseBadConditionIcon;

	public UISlider Slider;

	public UILabel RankLabel;

	public UILabel APLabel;

	public UILabel LabelApTime;

	public UILabel AreaName;

	public UIGrid QuestUIGrid;

	public UIGrid SubQuestUIGrid;

	public GameObject BlackTexture;

	public GameObject MainStoryBase;

	public GameObject FreeQuestBase;

	public GameObject FreeEventQuestBase;

	public GameObject SubQuestBase;

	public GameObject AnchorTopRight;

	public GameObject AllClearTextureObj;

	public CustomUICenterOnChild UICOC;

	/// <summary>
	/// Quest card currently centered in QuestUIGrid; CreateSubQuest and OnSubQuestClicked read the
	/// quest from it, so it must point at a live card before either runs.
	/// </summary>
	private GameObject currentCenter;

	/// <summary>
	/// Cleared by OnQuestSelected and set by CreateQuestGrid, so each change of centered quest
	/// rebuilds the step cards and fades the cover back at most once.
	/// </summary>
	private bool afterCreateGrid;

	private bool menu_on;

	private QuestDataModel[] questDataModel;

	/// <summary>
	/// When false, CreateQuest and CreateSubQuest leave out cleared quests and steps;
	/// OnClearShowButtonClicked toggles it.
	/// </summary>
	private bool show_clear_quest = true;

	private UserDataModel userData;

	private BattleEffectModel battleEffectData;

	private BattleDataModel battleData;

	/// <summary>
	/// Counts up to StaminaUpdateInterval so the stamina display refreshes every half second rather
	/// than every frame.
	/// </summary>
	private float StaminaTimer;

	/// <summary>
	/// Seconds elapsed in the current recovery interval; seeded from userData.elapsedSecond in
	/// OnEnable and reset to 0 each time a recovery is applied.
	/// </summary>
	private float StaminaUpdateTimer;

	private float StaminaUpdateInterval = 0.5f;

	private float StaminaIntervalSecond;

	/// <summary>
	/// Set with currentQuest when the centered quest cannot be played yet; Update polls that quest
	/// and builds its step cards once canPlay turns true.
	/// </summary>
	private bool noSubQuest;

	private QuestDataModel currentQuest;

	/// <summary>
	/// Suffix strings appended to a story quest's name, indexed by the step's position within the
	/// quest.
	/// </summary>
	private string[] subquest_num = new string[4]
	{
		"\u2460",
		"\u2461",
		"\u2462",
		"\u2463"
	};

	/// <summary>
	/// Wires every assigned button to its handler by method name. The clear-filter and map buttons
	/// are unregistered and tinted gray until the tutorial allows the map, so they stay visible but
	/// take no clicks.
	/// </summary>
	private void Awake()
	{
		if (TutorialManager.IsSecondQuest() && NGUICamera != null)
		{
			// During the second-quest tutorial the page starts with the receiver mask narrowed to
			// LAYER_NONE; OnEnable restores it once the tutorial overlay has been loaded.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		if (ClearShowButton != null)
		{
			if (TutorialManager.CanOpenMap())
			{
				RegistUIButton(ClearShowButton, "OnClearShowButtonClicked", UIButtonMessage.Trigger.OnClick);
			}
			else
			{
				UnregistUIButton(ClearShowButton);
				ClearShowButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
		}
		if (MapButton != null)
		{
			if (TutorialManager.CanOpenMap())
			{
				RegistUIButton(MapButton, "OnMapButtonClicked", UIButtonMessage.Trigger.OnClick);
			}
			else
			{
				UnregistUIButton(MapButton);
				MapButton.GetComponentInChildren<UISprite>().color = Color.gray;
				MapButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
			}
		}
		if (PresentBoxButton != null)
		{
			RegistUIButton(PresentBoxButton, "OnPresentBoxButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (EnergyYesButton != null)
		{
			RegistUIButton(EnergyYesButton, "OnEnergyYesButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (EnergyNoButton != null)
		{
			RegistUIButton(EnergyNoButton, "OnEnergyNoButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (EnergyOKButton != null)
		{
			RegistUIButton(EnergyOKButton, "OnEnergyOKButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (YesToShopButton != null)
		{
			RegistUIButton(YesToShopButton, "OnYesToShopButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (NoToShopButton != null)
		{
			RegistUIButton(NoToShopButton, "OnNoToShopButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (SkillOKButton != null)
		{
			RegistUIButton(SkillOKButton, "OnSkillOKButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (RewardOKButton != null)
		{
			RegistUIButton(RewardOKButton, "OnRewardOKButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (KakuseiOkButton != null)
		{
			RegistUIButton(KakuseiOkButton, "OnKakuseiOKButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (BossInfoOkButton != null)
		{
			RegistUIButton(BossInfoOkButton, "OnBossInfoOKButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (BossZokuseiButton != null)
		{
			RegistUIButton(BossZokuseiButton, "OnBossZokuseiButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (BossTypeButton != null)
		{
			RegistUIButton(BossTypeButton, "OnBossTypeButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (BossStateButton != null)
		{
			RegistUIButton(BossStateButton, "OnBossStateButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (BossZokuseiReturnButton != null)
		{
			RegistUIButton(BossZokuseiReturnButton, "OnBossZokuseiReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (BossTypeReturnButton != null)
		{
			RegistUIButton(BossTypeReturnButton, "OnBossTypeReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (BossStateReturnButton != null)
		{
			RegistUIButton(BossStateReturnButton, "OnBossStateReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (treasureGetAnimBg != null)
		{
			RegistUIButton(treasureGetAnimBg, "OnTreasureGetAnimBgClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (MaxEnergyOKButton != null)
		{
			RegistUIButton(MaxEnergyOKButton, "onMaxEnergyOKButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
	}

	/// <summary>
	/// Order matters here: ShowUserStatus loads userData, which the stamina fields and energy
	/// checks below read; CreateQuest must finish before currentCenter is taken as the first card;
	/// and CreateSubQuest reads currentCenter, so it comes after.
	/// </summary>
	private void OnEnable()
	{
		ShowUserStatus();
		ShowAreaName();
		CreateQuest();
		if (UICOC == null)
		{
			// Falls back to the centering component on the grid itself when none was assigned,
			// then routes its finish callback to OnQuestSelected.
			UICOC = QuestUIGrid.gameObject.GetComponent<CustomUICenterOnChild>();
		}
		UICOC.onFinished = OnQuestSelected;
		if (QuestUIGrid.transform.childCount > 0)
		{
			currentCenter = QuestUIGrid.transform.GetChild(0).gameObject;
		}
		CreateSubQuest();
		CheckSkill();
		// Second-quest tutorial: dragging and every quest card's collider are switched off, and
		// after one second the tutorial status is sent to the server; once that call completes the
		// overlay page is loaded and input is restored.
		if (TutorialManager.IsSecondQuest())
		{
			QuestUIGrid.transform.parent.GetComponent<UIDraggablePanel>().enabled = false;
			foreach (Transform item in QuestUIGrid.gameObject.transform)
			{
				item.gameObject.GetComponent<BoxCollider>().enabled = false;
			}
			Singleton<CoroutineUtility>.Instance.WaitAndExecute(1f, delegate
			{
				TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.SecondQuestStart, delegate(APIRequestBase api)
				{
					Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate
					{
						Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, null, null);
						StartCoroutine(EnableCamera());
					});
				});
			});
		}
		CheckIfTutorial();
		BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
		// Returning from a battle flow: input is blocked, the strip is recentered on the saved
		// card after five frames, and thirty frames later the saved step is checked against
		// stamina again. Example: staminaMax 50, stamina 20, useStamina 30 opens the buy window;
		// useStamina 60 opens the max-stamina notice; useStamina 10 goes straight back to friend
		// selection without a server call.
		if (battleSelectedModel.IsReturn)
		{
			Singleton<ButtonUtility>.Instance.IsWorking = true;
			if (NGUICamera != null)
			{
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			}
			Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(5, delegate
			{
				UICOC.Recenter(battleSelectedModel.selectedIndex);
				Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(30, delegate
				{
					Singleton<ButtonUtility>.Instance.IsWorking = false;
					battleSelectedModel.battleType = BattleType.QuestStep;
					battleSelectedModel.questStepId = battleSelectedModel.stapData.questStepId;
					battleSelectedModel.questStepStatus = battleSelectedModel.stapData.stepStatus;
					if (battleSelectedModel.stapData.useStamina > userData.staminaMax)
					{
						ShowMaxStaminaNotEnough();
					}
					else if (battleSelectedModel.stapData.useStamina > userData.stamina)
					{
						ShowBuyEnergyWindow();
					}
					else
					{
						Singleton<PageSwitchManager>.Instance.SwitchPage("friend_select_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional, new FriendSelectPretask(noServer: true));
					}
					// IsReturn is cleared and the model stored again so that the next enable does
					// not repeat this path.
					battleSelectedModel.IsReturn = false;
					Singleton<DataBase>.Instance.SetModel(battleSelectedModel);
				});
			});
		}
		// Also runs after the return path when selectedIndex is above 0; it recenters on the saved
		// index and EnableDefaultCamera gives input back one second later.
		if (battleSelectedModel.IsBanner || battleSelectedModel.selectedIndex > 0)
		{
			Singleton<ButtonUtility>.Instance.IsWorking = true;
			if (NGUICamera != null)
			{
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			}
			Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(5, delegate
			{
				UICOC.Recenter(battleSelectedModel.selectedIndex);
				Singleton<ButtonUtility>.Instance.IsWorking = false;
				battleSelectedModel.IsBanner = false;
			});
			StartCoroutine(EnableDefaultCamera());
		}
		// The countdown state is copied from the user model so the recovery timer continues from
		// where the server left it instead of starting at zero.
		StaminaIntervalSecond = userData.staminaRecoveryIntervalSec;
		StaminaUpdateTimer = userData.elapsedSecond;
		if (TutorialManager.inTutorial && TutorialManager.ppt_id == 333)
		{
			if (NGUICamera != null)
			{
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			}
			Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, null, null);
		}
		SetAtlasTexture();
		// The all-clear image is looked up by page and file name in the texture list and assigned
		// on every enable.
		TextureModel textureModel = TextureListModel.GetTextureModel("quest_selection_page", "AllClear.png");
		UITexture component = AllClearTextureObj.GetComponent<UITexture>();
		component.mainTexture = textureModel.Texture;
	}

	/// <summary>
	/// When the first-map-end tutorial applies and the first quest lies in area 4, the page is
	/// handed over to the tutorial overlay: the clear-filter button is unregistered, the top-right
	/// anchor is moved to the tutorial layer, and the NGUI camera renders default plus tutorial
	/// while receiving events only from the tutorial layer.
	/// </summary>
	public void CheckIfTutorial()
	{
		QuestDataModel[] model = Singleton<DataBase>.Instance.GetModel<QuestDataModel[]>();
		if (TutorialManager.IsReleaseFirstMapEnd() && model[0].areaId == 4)
		{
			UnregistUIButton(ClearShowButton);
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_TUTORIAL;
			NGUICamera.GetComponent<Camera>().cullingMask = ((1 << Config.LAYER_DEFAULT) | (1 << Config.LAYER_TUTORIAL));
			Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			GameObjectUtility.SetLayerRecursively(AnchorTopRight, Config.LAYER_TUTORIAL);
			TutorialManager.showingPpt = -1;
			TutorialManager.ppt_id = 301;
			Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, null, null);
		}
	}

	/// <summary>
	/// Start runs after the first OnEnable, by which point UICOC has been resolved, so the drag
	/// panel above it can be hooked here.
	/// </summary>
	private void Start()
	{
		UICOC.transform.parent.gameObject.GetComponent<UIDraggablePanel>().onDragFinished = OnDragFinished;
	}

	/// <summary>
	/// Step cards ignore clicks while the quest strip is being dragged; OnDragFinished turns them
	/// back on.
	/// </summary>
	public void NotifyDragging()
	{
		SetSubQuestCollider(enable: false);
	}

	/// <summary>
	/// Lets the centering component snap first, then re-enables step card colliders one second
	/// later so the card landing under the finger does not take a click at once.
	/// </summary>
	private void OnDragFinished()
	{
		UICOC.OnDragFinished();
		StartCoroutine(EnableSetSubQuestCollider());
	}

	private IEnumerator EnableSetSubQuestCollider()
	{
		yield return new WaitForSeconds(1f);
		SetSubQuestCollider(enable: true);
	}

	/// <summary>
	/// Both timers advance with frame time; the display refreshes every 0.5 s, while
	/// StaminaUpdateTimer drives the actual recovery inside UpdateStamina.
	/// </summary>
	private void Update()
	{
		StaminaUpdateTimer += Time.deltaTime;
		StaminaTimer += Time.deltaTime;
		if (StaminaTimer > StaminaUpdateInterval)
		{
			UpdateStamina();
			StaminaTimer = 0f;
		}
		if (noSubQuest)
		{
			QuestDataModel questDataModel = currentQuest;
			if (questDataModel != null && questDataModel.canPlay)
			{
				CreateSubQuest();
				noSubQuest = false;
			}
		}
	}

	/// <summary>
	/// While below max, adds staminaRecoveryVal each time the interval elapses and shows the
	/// remaining time. Example: interval 300 s and timer 125.4 s give num 174, shown as 2:54. The
	/// fraction left over when the timer resets to 0 is dropped. At or above max the countdown
	/// label is hidden.
	/// </summary>
	private void UpdateStamina()
	{
		if (userData.stamina < userData.staminaMax)
		{
			LabelApTime.gameObject.SetActive(value: true);
			if (StaminaUpdateTimer > StaminaIntervalSecond)
			{
				userData.stamina += userData.staminaRecoveryVal;
				StaminaUpdateTimer = 0f;
			}
			int num = (int)(StaminaIntervalSecond - StaminaUpdateTimer);
			TimeSpan timeSpan = new TimeSpan(0, 0, num);
			LabelApTime.text = $"あと {timeSpan.Minutes}:{timeSpan.Seconds:D2}";
		}
		else
		{
			LabelApTime.gameObject.SetActive(value: false);
		}
		APLabel.text = $"体力:[ffd11b]{userData.stamina}[-]/{userData.staminaMax}";
		// The bar fills by ratio; stamina 20 of 50 sets it to 0.4.
		Slider.value = (float)userData.stamina / (float)userData.staminaMax;
	}

	/// <summary>
	/// Toggles the cleared-quest filter and rebuilds both grids; the button is deactivated during
	/// the rebuild and input stays blocked until EnableCamera restores it a frame later. The sprite
	/// reads clear_on while cleared entries are hidden.
	/// </summary>
	public void OnClearShowButtonClicked()
	{
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		ClearShowButton.SetActive(value: false);
		if (show_clear_quest)
		{
			ClearShowButton.transform.GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "clear_on";
			show_clear_quest = false;
		}
		else
		{
			ClearShowButton.transform.GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "clear_off";
			show_clear_quest = true;
		}
		CreateQuest();
		if (UICOC == null)
		{
			UICOC = QuestUIGrid.gameObject.GetComponent<CustomUICenterOnChild>();
		}
		UICOC.onFinished = OnQuestSelected;
		if (QuestUIGrid.transform.childCount > 0)
		{
			currentCenter = QuestUIGrid.transform.GetChild(0).gameObject;
		}
		CreateSubQuest();
		ClearShowButton.SetActive(value: true);
		StartCoroutine(EnableCamera());
		// With no quest card left after filtering, the all-clear image is shown in place of the
		// strip.
		if (QuestUIGrid.transform.childCount > 0)
		{
			AllClearTextureObj.SetActive(value: false);
		}
		else
		{
			AllClearTextureObj.SetActive(value: true);
		}
	}

	/// <summary>
	/// Blocks both input and rendering of the NGUI and front cameras, advances tutorial slide 301
	/// to 331 if it is showing, then reloads into the area page for the selected field and world.
	/// </summary>
	public void OnMapButtonClicked()
	{
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			NGUICamera.GetComponent<Camera>().cullingMask = 1 << Config.LAYER_NONE;
			FrontCamera.GetComponent<Camera>().cullingMask = 1 << Config.LAYER_NONE;
		}
		if (TutorialManager.ppt_id == 301)
		{
			TutorialManager.ppt_id = 331;
		}
		BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
		string targetPage = "area_page";
		Singleton<PageSwitchManager>.Instance.SwitchPage(targetPage, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(battleSelectedModel.fieldId, battleSelectedModel.worldId));
	}

	/// <summary>
	/// Records the chosen quest and step in BattleSelectedModel and stores it before the stamina
	/// check, so the return path in OnEnable can replay the same step. Input stays blocked here;
	/// each branch below either opens a popup that resets the masks or leaves the page, and
	/// OnSubQuestClickError restores input if the page switch fails.
	/// </summary>
	public void OnSubQuestClicked(GameObject clicked)
	{
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		if (currentCenter == null)
		{
			return;
		}
		BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
		battleSelectedModel.battleType = BattleType.QuestStep;
		// Main story and event cards carry a MainStoryBaseController; every other card is treated
		// as a free quest card.
		if (currentCenter.name.Contains("MainStory") || currentCenter.name.Contains("EventQuest"))
		{
			battleSelectedModel.questId = currentCenter.GetComponent<MainStoryBaseController>().QuestData.questId;
		}
		else
		{
			battleSelectedModel.questId = currentCenter.GetComponent<FreeQuestBaseController>().QuestData.questId;
		}
		QuestStepDataModel stepData = clicked.GetComponent<SubQuestBaseController>().StepData;
		battleSelectedModel.stapData = stepData;
		battleSelectedModel.questStepId = stepData.questStepId;
		battleSelectedModel.questStepStatus = stepData.stepStatus;
		int result = 0;
		// CreateQuest prefixes every quest object's name with its grid index and an underscore;
		// what stands before the underscore is read back as that index, and it stays 0 if it does
		// not parse.
		int.TryParse(currentCenter.name.Split('_')[0], out result);
		battleSelectedModel.selectedIndex = result;
		Singleton<DataBase>.Instance.SetModel(battleSelectedModel);
		// A step costing more than the maximum can never be afforded, so it gets the notice that
		// only a higher rank helps; otherwise a cost above current stamina offers the refill.
		if (stepData.useStamina > userData.staminaMax)
		{
			ShowMaxStaminaNotEnough();
		}
		else if (stepData.useStamina > userData.stamina)
		{
			ShowBuyEnergyWindow();
		}
		else
		{
			// Quest cards lose their colliders while the friend selection page loads on top, so
			// the strip behind it cannot be tapped.
			SetQuestCollider(enable: false);
			Singleton<PageSwitchManager>.Instance.SwitchPage("friend_select_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional, new FriendSelectPretask(noServer: false));
		}
	}

	/// <summary>
	/// Gives input and quest card clicks back after a failed step selection.
	/// </summary>
	public void OnSubQuestClickError()
	{
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		SetQuestCollider(enable: true);
	}

	/// <summary>
	/// Called when centering finishes. It does nothing when the centered card has not changed;
	/// otherwise it hides boss sprites on the old step cards, records the new center and fades the
	/// black cover in, and clearing afterCreateGrid lets the next CreateQuestGrid call rebuild the
	/// step cards and fade the cover out.
	/// </summary>
	public void OnQuestSelected()
	{
		if (!(currentCenter != null) || !(currentCenter != UICOC.centeredObject))
		{
			return;
		}
		SetSubQuestBossSprite(enable: false);
		currentCenter = UICOC.centeredObject;
		TweenAlpha component = BlackTexture.GetComponent<TweenAlpha>();
		// Begin restarts the tween on the same object with the duration already configured on it,
		// so only the direction and delay are set here.
		component = UITweener.Begin<TweenAlpha>(BlackTexture.gameObject, component.duration);
		component.from = 0f;
		component.to = 1f;
		component.delay = 0f;
		component.Play();
		afterCreateGrid = false;
	}

	/// <summary>
	/// Tapping a card other than the centered one recenters on it; the index comes from the number
	/// prefix CreateQuest gives each card name. Input is blocked until EnableCamera restores it.
	/// </summary>
	public void OnQuestClicked(GameObject sender)
	{
		if (currentCenter != null && sender != currentCenter)
		{
			if (NGUICamera != null)
			{
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			}
			int result = 0;
			int.TryParse(sender.name.Split('_')[0], out result);
			UICOC.Recenter(result);
			StartCoroutine(EnableCamera());
		}
	}

	/// <summary>
	/// Waiting zero seconds still resumes no earlier than the next frame, so the click that blocked
	/// input finishes before default and 2D popup events are accepted again.
	/// </summary>
	private IEnumerator EnableCamera()
	{
		yield return new WaitForSeconds(0f);
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = ((1 << Config.LAYER_DEFAULT) | (1 << Config.LAYER_2DPOPUP));
		}
	}

	/// <summary>
	/// Clears the camera's receiver mask at once and adds the given layers back after one second.
	/// Each layer is masked to 0–31 before shifting, so for example 37 would set the bit for 5. A
	/// null camera or one without a UICamera is left untouched.
	/// </summary>
	private IEnumerator EnableACameraWithLayers(GameObject camera, params int[] layers)
	{
		if (camera == null)
		{
			yield break;
		}
		UICamera uiCamera = camera.GetComponent<UICamera>();
		if (uiCamera == null)
		{
			yield break;
		}
		uiCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		yield return new WaitForSeconds(1f);
		for (int i = 0; i < layers.Length; i++)
		{
			uiCamera.eventReceiverMask |= 1 << (layers[i] & 0x1F);
		}
	}

	/// <summary>
	/// Front 2D camera takes events only from the FRONT2D layer; SetBlindnessFront2DCamera narrows
	/// it to LAYER_NONE.
	/// </summary>
	public void SetBackFront2DCamera()
	{
		if (Front2DCamera != null && Front2DCamera.GetComponent<UICamera>() != null)
		{
			Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_FRONT2D;
		}
	}

	public void SetBlindnessFront2DCamera()
	{
		if (Front2DCamera != null && Front2DCamera.GetComponent<UICamera>() != null)
		{
			Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
	}

	/// <summary>
	/// Restores input one second after a recenter; if the skill window opened meanwhile only the 2D
	/// popup layer receives events, so the page behind it stays blocked.
	/// </summary>
	private IEnumerator EnableDefaultCamera()
	{
		yield return new WaitForSeconds(1f);
		if (NGUICamera != null && !SkillWindow.activeSelf)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = ((1 << Config.LAYER_DEFAULT) | (1 << Config.LAYER_2DPOPUP));
		}
		else
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		}
	}

	/// <summary>
	/// Runs once per centered quest: afterCreateGrid stays true until OnQuestSelected clears it.
	/// </summary>
	public void CreateQuestGrid()
	{
		if (!afterCreateGrid)
		{
			afterCreateGrid = true;
			CreateSubQuest();
			AfterCreateQuestGrid();
		}
	}

	/// <summary>
	/// Fades the black cover out, the reverse of the fade started in OnQuestSelected.
	/// </summary>
	public void AfterCreateQuestGrid()
	{
		TweenAlpha component = BlackTexture.GetComponent<TweenAlpha>();
		component = UITweener.Begin<TweenAlpha>(BlackTexture.gameObject, component.duration);
		component.from = 1f;
		component.to = 0f;
		component.delay = 0f;
		component.Play();
	}

	/// <summary>
	/// Loads the user model into userData, which the stamina timers, energy checks and labels read;
	/// nothing is written to the labels when the model is absent.
	/// </summary>
	public void ShowUserStatus()
	{
		userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		if (userData != null)
		{
			LabelApTime.gameObject.SetActive(value: false);
			APLabel.text = $"体力:[ffd11b]{userData.stamina}[-]/{userData.staminaMax}";
			RankLabel.text = $"Rank:[ffd11b]{userData.level}[-]";
			Slider.value = (float)userData.stamina / (float)userData.staminaMax;
		}
	}

	public void ShowAreaName()
	{
		BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
		AreaName.text = battleSelectedModel.areaName;
	}

	/// <summary>
	/// Destroy only takes effect at the end of the frame, so DetachChildren empties the grid right
	/// away and childCount and GetChild(0) see only the new cards.
	/// </summary>
	public void CreateQuest()
	{
		foreach (Transform item in QuestUIGrid.gameObject.transform)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		QuestUIGrid.gameObject.transform.DetachChildren();
		questDataModel = Singleton<DataBase>.Instance.GetModel<QuestDataModel[]>();
		if (questDataModel != null)
		{
			// num counts only cards actually created, so the prefix written into each name matches
			// the card's position in the grid even when cleared or locked quests are skipped.
			int num = 0;
			QuestDataModel[] array = questDataModel;
			foreach (QuestDataModel quest in array)
			{
				if (!show_clear_quest && quest.eQuestState == EquestState.CLEARED)
				{
					continue;
				}
				switch (quest.eQuestType)
				{
				case EquestType.MainStory:
				{
					GameObject card = NGUITools.AddChild(QuestUIGrid.gameObject, MainStoryBase);
					MainStoryBaseController cardController = card.GetComponent<MainStoryBaseController>();
					cardController.QuestData = quest;
					card.name = num + "_" + card.name;
					RegistUIButton(card, "OnQuestClicked", UIButtonMessage.Trigger.OnClick);
					cardController.Init();
					num++;
					break;
				}
				// Open main story, free and event quests appear only once the tutorial allows
				// them, and not while the first-map tutorial is running in area 4; plain MainStory
				// quests are always shown. Quest types outside these four cases get no card.
				case EquestType.MainStoryOpen:
				{
					if (!TutorialManager.CanOpenUnitAndFreeQuest())
					{
						continue;
					}
					if (TutorialManager.IsReleaseFirstMap() && questDataModel[0].areaId == 4)
					{
						continue;
					}
					GameObject card = NGUITools.AddChild(QuestUIGrid.gameObject, MainStoryBase);
					MainStoryBaseController cardController = card.GetComponent<MainStoryBaseController>();
					cardController.QuestData = quest;
					card.name = num + "_" + card.name;
					RegistUIButton(card, "OnQuestClicked", UIButtonMessage.Trigger.OnClick);
					cardController.Init();
					num++;
					break;
				}
				case EquestType.FreeQuest:
				{
					if (!TutorialManager.CanOpenUnitAndFreeQuest())
					{
						continue;
					}
					if (TutorialManager.IsReleaseFirstMap() && questDataModel[0].areaId == 4)
					{
						continue;
					}
					GameObject card = NGUITools.AddChild(QuestUIGrid.gameObject, FreeQuestBase);
					FreeQuestBaseController cardController = card.GetComponent<FreeQuestBaseController>();
					cardController.QuestData = quest;
					card.name = num + "_" + card.name;
					RegistUIButton(card, "OnQuestClicked", UIButtonMessage.Trigger.OnClick);
					num++;
					cardController.Init();
					break;
				}
				case EquestType.EventStory:
				{
					if (!TutorialManager.CanOpenUnitAndFreeQuest())
					{
						continue;
					}
					if (TutorialManager.IsReleaseFirstMap() && questDataModel[0].areaId == 4)
					{
						continue;
					}
					// Event quests use their own prefab, but it carries the same controller as
					// main story cards, which is why OnSubQuestClicked and CreateSubQuest fetch
					// MainStoryBaseController for them.
					GameObject card = NGUITools.AddChild(QuestUIGrid.gameObject, FreeEventQuestBase);
					MainStoryBaseController cardController = card.GetComponent<MainStoryBaseController>();
					cardController.QuestData = quest;
					card.name = num + "_" + card.name;
					RegistUIButton(card, "OnQuestClicked", UIButtonMessage.Trigger.OnClick);
					cardController.Init();
					num++;
					break;
				}
				}
			}
		}
		// Grid layout is redone and the strip snaps to the first card whenever at least one card
		// exists.
		QuestUIGrid.repositionNow = true;
		if (UICOC != null && QuestUIGrid.gameObject.transform.childCount > 0)
		{
			UICOC.Recenter(0);
		}
	}

	/// <summary>
	/// Toggles the boss sprite on each step card that has a controller; other children are skipped.
	/// </summary>
	private void SetSubQuestBossSprite(bool enable)
	{
		foreach (Transform item in SubQuestUIGrid.gameObject.transform)
		{
			SubQuestBaseController component = item.gameObject.GetComponent<SubQuestBaseController>();
			if (component != null)
			{
				component.SetBossSpriteEnable(enable);
			}
		}
	}

	private void SetSubQuestCollider(bool enable)
	{
		foreach (Transform item in SubQuestUIGrid.gameObject.transform)
		{
			BoxCollider component = item.gameObject.GetComponent<BoxCollider>();
			if (component != null)
			{
				component.enabled = enable;
			}
		}
	}

	public void SetQuestCollider(bool enable)
	{
		foreach (Transform item in QuestUIGrid.gameObject.transform)
		{
			BoxCollider component = item.gameObject.GetComponent<BoxCollider>();
			if (component != null)
			{
				component.enabled = enable;
			}
		}
	}

	/// <summary>
	/// Rebuilds the step cards for the centered quest. When the quest cannot be played yet it only
	/// records it, so Update retries later. Steps are added in order up to and including the first
	/// one whose status is not 3. Example: statuses 3,3,1,0 give cards for steps 0, 1 and 2 with
	/// suffixes subquest_num[0..2]; with cleared steps hidden only step 2 is built, still suffixed
	/// subquest_num[2] and named with 2, because num advances for skipped steps too.
	/// </summary>
	public void CreateSubQuest()
	{
		foreach (Transform item in SubQuestUIGrid.gameObject.transform)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		SubQuestUIGrid.gameObject.transform.DetachChildren();
		if (QuestUIGrid.gameObject.transform.childCount == 0)
		{
			return;
		}
		QuestDataModel questDataModel = null;
		if (currentCenter.name.Contains("MainStory") || currentCenter.name.Contains("EventQuest"))
		{
			questDataModel = currentCenter.GetComponent<MainStoryBaseController>().QuestData;
		}
		else if (currentCenter.name.Contains("FreeQuest"))
		{
			questDataModel = currentCenter.GetComponent<FreeQuestBaseController>().QuestData;
		}
		if (!questDataModel.canPlay)
		{
			noSubQuest = true;
			currentQuest = questDataModel;
			return;
		}
		QuestStepDataModel[] steps = questDataModel.steps;
		string questName = questDataModel.questName;
		int num = 0;
		foreach (QuestStepDataModel questStepDataModel in steps)
		{
			if (!show_clear_quest && questStepDataModel.stepStatus == 3)
			{
				num++;
				continue;
			}
			GameObject card = NGUITools.AddChild(SubQuestUIGrid.gameObject, SubQuestBase);
			SubQuestBaseController cardController = card.GetComponent<SubQuestBaseController>();
			cardController.StepData = questStepDataModel;
			// Free quests and single-step quests keep the bare quest name; only multi-step story
			// quests get the numbered suffix.
			if (questDataModel.eQuestType != EquestType.FreeQuest && questDataModel.steps.Length > 1)
			{
				cardController.StoryName = questName + subquest_num[num];
			}
			else
			{
				cardController.StoryName = questName;
			}
			cardController.eQuestType = questDataModel.eQuestType;
			cardController._init = false;
			cardController.Init();
			card.name += num;
			num++;
			if (questStepDataModel.stepStatus != 3)
			{
				break;
			}
		}
		// Clicks are registered after the loop so every card built above routes to
		// OnSubQuestClicked.
		foreach (Transform item in SubQuestUIGrid.transform)
		{
			RegistUIButton(item.gameObject, "OnSubQuestClicked", UIButtonMessage.Trigger.OnClick);
		}
		SubQuestUIGrid.gameObject.GetComponent<UIGridAutoCenter>().RePostionNow = true;
		SubQuestUIGrid.gameObject.GetComponent<UIGrid>().repositionNow = true;
	}

	/// <summary>
	/// Closing the reward window puts the labels back in the state CheckReward fills, then picks
	/// what follows: the KakuseiPopup for quest 10018 step 3, the tutorial handover when the
	/// first-map-end tutorial applies in area 4 with step 1 at status 3, or otherwise the default
	/// layers, plus a switch to area 1,1 at tutorial step 41.
	/// </summary>
	public void OnRewardOKButtonClicked()
	{
		titleLabel.enabled = true;
		messageLabel.enabled = true;
		messageLabel2.enabled = false;
		battleData = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
		if (battleData != null && battleData.questId == 10018 && battleData.questStepId == 3)
		{
			KakuseiPopup();
			return;
		}
		RewardWindow.SetActive(value: false);
		QuestDataModel[] model = Singleton<DataBase>.Instance.GetModel<QuestDataModel[]>();
		if (TutorialManager.IsReleaseFirstMapEnd() && model[0].areaId == 4 && model[0].steps[1].stepStatus == 3)
		{
			UnregistUIButton(ClearShowButton);
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_TUTORIAL;
			NGUICamera.GetComponent<Camera>().cullingMask = ((1 << Config.LAYER_DEFAULT) | (1 << Config.LAYER_TUTORIAL));
			Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			GameObjectUtility.SetLayerRecursively(AnchorTopRight, Config.LAYER_TUTORIAL);
			TutorialManager.showingPpt = -1;
			TutorialManager.ppt_id = 301;
			Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, null, null);
		}
		else
		{
			NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			if (TutorialManager.step == 41)
			{
				Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(1, 1));
			}
		}
	}

	/// <summary>
	/// Fills the player name into the label's placeholder; once it has been replaced, later calls
	/// find no placeholder and the text keeps the name from the first call.
	/// </summary>
	public void KakuseiPopup()
	{
		RewardWindow.SetActive(value: false);
		userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		if (userData != null)
		{
			KakuseiLabel.text = KakuseiLabel.text.Replace("<主人公>", userData.name);
		}
		KakuseiWindow.SetActive(value: true);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}

	/// <summary>
	/// Restores default rendering, input and footer layer, with the same tutorial step 41 jump to
	/// the area page as the reward window.
	/// </summary>
	public void OnKakuseiOKButtonClicked()
	{
		KakuseiWindow.SetActive(value: false);
		NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		if (TutorialManager.step == 41)
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(1, 1));
		}
	}

	/// <summary>
	/// Each swap between the boss info popup and one of its detail popups reruns
	/// EnableACameraWithLayers, so taps are ignored for one second while the popups change.
	/// </summary>
	public void OnBossZokuseiButtonClicked()
	{
		StartCoroutine(EnableACameraWithLayers(NGUICamera, Config.LAYER_2DPOPUP));
		BossInfoPopup.SetActive(value: false);
		BossZokuseiPopup.SetActive(value: true);
	}

	public void OnBossZokuseiReturnButtonClicked()
	{
		StartCoroutine(EnableACameraWithLayers(NGUICamera, Config.LAYER_2DPOPUP));
		BossZokuseiPopup.SetActive(value: false);
		BossInfoPopup.SetActive(value: true);
	}

	public void OnBossStateButtonClicked()
	{
		StartCoroutine(EnableACameraWithLayers(NGUICamera, Config.LAYER_2DPOPUP));
		BossInfoPopup.SetActive(value: false);
		BossStatePopup.SetActive(value: true);
	}

	public void OnBossStateReturnButtonClicked()
	{
		StartCoroutine(EnableACameraWithLayers(NGUICamera, Config.LAYER_2DPOPUP));
		BossStatePopup.SetActive(value: false);
		BossInfoPopup.SetActive(value: true);
	}

	public void OnBossTypeButtonClicked()
	{
		StartCoroutine(EnableACameraWithLayers(NGUICamera, Config.LAYER_2DPOPUP));
		BossInfoPopup.SetActive(value: false);
		BossTypePopup.SetActive(value: true);
	}

	public void OnBossTypeReturnButtonClicked()
	{
		StartCoroutine(EnableACameraWithLayers(NGUICamera, Config.LAYER_2DPOPUP));
		BossTypePopup.SetActive(value: false);
		BossInfoPopup.SetActive(value: true);
	}

	/// <summary>
	/// Blocks the front camera, renders the 2D popup layer over the page, pushes the footer menu
	/// down to the default layer, and fills the popup from the step's boss info.
	/// </summary>
	public void ShowBossInfoPopup(QuestStepDataModel StepData)
	{
		FrontCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		StartCoroutine(EnableACameraWithLayers(NGUICamera, Config.LAYER_2DPOPUP));
		NGUICamera.GetComponent<Camera>().cullingMask = ((1 << LayerMask.NameToLayer("2dPOPUP")) | (1 << LayerMask.NameToLayer("Default")));
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		BossInfoAttributeText.text = StepData.bossInfo.attributeLabel;
		BossInfoAttributeIcon.spriteName = StepData.bossInfo.attributeIconLabel;
		BossInfoWeakJobTypeText.text = StepData.bossInfo.weakJobTypeLabel;
		BossInfoUseBadConditionText.text = StepData.bossInfo.useBadConditionLabel;
		BossInfoUseBadConditionIcon.spriteName = StepData.bossInfo.useBadConditionIconLabel;
		BossInfoPopup.SetActive(value: true);
	}

	/// <summary>
	/// Each camera gets its own layer back one second later, the NGUI camera the default layer and
	/// the front camera FRONT2D, and the footer returns to its own layer.
	/// </summary>
	public void OnBossInfoOKButtonClicked()
	{
		StartCoroutine(EnableACameraWithLayers(NGUICamera, Config.LAYER_DEFAULT));
		StartCoroutine(EnableACameraWithLayers(FrontCamera, Config.LAYER_FRONT2D));
		BossInfoPopup.SetActive(value: false);
		NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// Runs the full reward-close handling first so camera and tutorial state are settled, then
	/// replaces the page with the present box.
	/// </summary>
	public void OnPresentBoxButtonClicked()
	{
		OnRewardOKButtonClicked();
		Singleton<PageSwitchManager>.Instance.SwitchPage("present_box_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean);
	}

	public void SetMainCameraEnable(bool enable)
	{
		if (enable)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		else
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
	}

	/// <summary>
	/// Reuses the energy window with only the max-energy OK button active; the popup layer is
	/// rendered over the page and is the only one receiving events.
	/// </summary>
	public void ShowMaxStaminaNotEnough()
	{
		NGUICamera.GetComponent<Camera>().cullingMask = ((1 << LayerMask.NameToLayer("2dPOPUP")) | (1 << LayerMask.NameToLayer("Default")));
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		EnergyTitleLabel.text = "最大体力が不足しています";
		EnergyLabel.text = $"最大体力が足りません。{Environment.NewLine}最大体力はユーザーランクを{Environment.NewLine}上げることで上昇します。";
		EnergyYesButton.SetActive(value: false);
		EnergyNoButton.SetActive(value: false);
		EnergyOKButton.SetActive(value: false);
		YesToShopButton.SetActive(value: false);
		NoToShopButton.SetActive(value: false);
		MaxEnergyOKButton.SetActive(value: true);
		EnergyWindow.SetActive(value: true);
	}

	/// <summary>
	/// Same window in refill mode with the yes and no buttons and the user's coin count shown.
	/// </summary>
	public void ShowBuyEnergyWindow()
	{
		NGUICamera.GetComponent<Camera>().cullingMask = ((1 << LayerMask.NameToLayer("2dPOPUP")) | (1 << LayerMask.NameToLayer("Default")));
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		EnergyTitleLabel.text = "体力が不足しています";
		EnergyLabel.text = $"召喚石を1個使用して{Environment.NewLine}体力を全回復できます。{Environment.NewLine}召喚石所持数：[ff0000]{userData.coin}[-]個";
		EnergyYesButton.SetActive(value: true);
		EnergyNoButton.SetActive(value: true);
		EnergyOKButton.SetActive(value: false);
		YesToShopButton.SetActive(value: false);
		NoToShopButton.SetActive(value: false);
		MaxEnergyOKButton.SetActive(value: false);
		EnergyWindow.SetActive(value: true);
	}

	/// <summary>
	/// With coins, a refill request goes to the server and OnReceiveStaminaRec handles the reply;
	/// with none, the window turns into a prompt offering the shop.
	/// </summary>
	public void OnEnergyYesButtonClicked()
	{
		if (userData.coin > 0)
		{
			MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<StaminaRecRsltRes>("/shop/recovery_stamina", OnReceiveStaminaRec);
			Singleton<APIManager>.Instance.StartConnection(api);
			return;
		}
		EnergyTitleLabel.text = "召喚石購入";
		EnergyLabel.text = $"召喚石を所持していません。{Environment.NewLine}購入画面へ移動しますか？";
		EnergyYesButton.SetActive(value: false);
		EnergyNoButton.SetActive(value: false);
		EnergyOKButton.SetActive(value: false);
		YesToShopButton.SetActive(value: true);
		NoToShopButton.SetActive(value: true);
		MaxEnergyOKButton.SetActive(value: false);
		EnergyWindow.SetActive(value: true);
	}

	/// <summary>
	/// The closing handlers for the energy, skill and max-energy popups each reset the NGUI camera
	/// to render and receive the default layer only.
	/// </summary>
	public void OnEnergyNoButtonClicked()
	{
		NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		EnergyWindow.SetActive(value: false);
	}

	public void OnEnergyOKButtonClicked()
	{
		EnergyWindow.SetActive(value: false);
		NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
	}

	public void OnYesToShopButtonClicked()
	{
		EnergyWindow.SetActive(value: false);
		NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ShopTopPagePretask());
	}

	public void OnNoToShopButtonClicked()
	{
		EnergyWindow.SetActive(value: false);
		NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
	}

	/// <summary>
	/// Builds the clear reward popup from BattleEffectModel. It returns early for event, promotion
	/// soul and raid battles, for quest ids 10001, 90004 and 90005, and when there is no reward or
	/// its type or id is 0.
	/// </summary>
	public void CheckReward()
	{
		battleEffectData = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
		battleData = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
		if (battleData == null || (BattleType)battleData.battleType == BattleType.Event || (BattleType)battleData.battleType == BattleType.PromotionSoul || (BattleType)battleData.battleType == BattleType.Raid || battleData.questId == 10001 || battleData.questId == 90004 || battleData.questId == 90005)
		{
			return;
		}
		if (battleEffectData == null || battleEffectData.clearCompReward == null || battleEffectData.rewardKind == RewardKind.None || battleEffectData.clearCompReward.itemType == 0 || battleEffectData.clearCompReward.itemId == 0)
		{
			return;
		}
		// Placeholder 0 is a newline, 1 the quest name and 2 the item text built below.
		string format;
		if (battleEffectData.rewardKind == RewardKind.Quest)
		{
			titleLabel.text = "クエスト攻略報酬獲得";
			messageLabel2.text = $"全てのクエストを攻略！{Environment.NewLine}攻略報酬をGETしました！";
			format = "{1}{0}クリア！{0}{2}{0}を獲得しました。";
		}
		else
		{
			titleLabel.text = "クエスト達成報酬獲得";
			messageLabel2.text = $"全てのドロップアイテムを獲得！{Environment.NewLine}達成報酬をGETしました！";
			format = "{1}の{0}全てのアイテムを獲得した為{0}{2}{0}を獲得しました。";
		}
		string text;
		// itemId is printed as a count here: type 4 shows as Gold times itemId, types 3, 5, 6 and
		// 7 as the item name times itemId, and any other type shows the name alone.
		switch (battleEffectData.clearCompReward.itemType)
		{
		case 4:
			text = $"{"Gold"} × {battleEffectData.clearCompReward.itemId}";
			break;
		default:
			text = battleEffectData.clearCompReward.name;
			break;
		case 3:
		case 5:
		case 6:
		case 7:
			text = $"{battleEffectData.clearCompReward.name} × {battleEffectData.clearCompReward.itemId}";
			break;
		}
		messageLabel.text = string.Format(format, Environment.NewLine, battleData.questName, text);
		GameObjectUtility.ClearChildren(itemIconRoot.gameObject);
		GameObject icon = GameObjectUtility.AddChild(itemIconRoot.gameObject, itemIconPrefab);
		ItemIconController iconController = icon.GetComponent<ItemIconController>();
		iconController.CategoryId = battleEffectData.clearCompReward.itemType;
		iconController.ObjectId = battleEffectData.clearCompReward.itemId;
		iconController.CardImg = battleEffectData.clearCompReward.unitImg;
		iconController.Init();
		// The reward is cleared from the stored model once shown, so enabling the page again does
		// not show it twice.
		battleEffectData.clearCompReward = null;
		Singleton<DataBase>.Instance.SetModel(battleEffectData);
		ShowRewardWindow();
	}

	/// <summary>
	/// Starts the treasure animation; tapping its background calls OnTreasureGetAnimBgClicked,
	/// which opens the reward window itself.
	/// </summary>
	public void ShowRewardWindow()
	{
		NGUICamera.GetComponent<Camera>().cullingMask = ((1 << LayerMask.NameToLayer("2dPOPUP")) | (1 << LayerMask.NameToLayer("Default")));
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		treasureGetAnim.SetActive(value: true);
	}

	/// <summary>
	/// Post-battle popups are shown one per enable: an unlocked skill wins and is cleared from the
	/// stored model, and only when there is none is the clear reward checked.
	/// </summary>
	public void CheckSkill()
	{
		battleEffectData = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
		if (battleEffectData != null && battleEffectData.unlockSkill != null && battleEffectData.unlockSkill.skillMstId != 0)
		{
			SkillLabel.text = $"{battleEffectData.unlockSkill.unitName}が{Environment.NewLine}ユニットスキル「{battleEffectData.unlockSkill.name}」{Environment.NewLine}を獲得";
			ShowSkillWindow();
			battleEffectData.unlockSkill = null;
			Singleton<DataBase>.Instance.SetModel(battleEffectData);
		}
		else
		{
			CheckReward();
		}
	}

	public void ShowSkillWindow()
	{
		NGUICamera.GetComponent<Camera>().cullingMask = ((1 << LayerMask.NameToLayer("2dPOPUP")) | (1 << LayerMask.NameToLayer("Default")));
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		SkillWindow.SetActive(value: true);
	}

	public void OnSkillOKButtonClicked()
	{
		SkillWindow.SetActive(value: false);
		NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// Swaps the animation for the reward window showing the title and messageLabel2;
	/// OnRewardOKButtonClicked flips the two message labels back for the next reward.
	/// </summary>
	public void OnTreasureGetAnimBgClicked()
	{
		treasureGetAnim.SetActive(value: false);
		titleLabel.enabled = false;
		messageLabel.enabled = false;
		messageLabel2.enabled = true;
		NGUICamera.GetComponent<Camera>().cullingMask = ((1 << LayerMask.NameToLayer("2dPOPUP")) | (1 << LayerMask.NameToLayer("Default")));
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		titleLabel.enabled = true;
		RewardWindow.SetActive(value: true);
	}

	/// <summary>
	/// On success, stamina takes the server's value, the labels and bar are refreshed, and a
	/// stamina notification is scheduled with the gap between max and the new value, or removed
	/// when there is none. On failure the server's message is shown. Both paths leave only the OK
	/// button active.
	/// </summary>
	public void OnReceiveStaminaRec(StaminaRecRsltRes res)
	{
		if (res.header.IsSuccess())
		{
			userData.stamina = res.staminaRecRslt.afterStamina;
			APLabel.text = $"体力:[ffd11b]{userData.stamina}[-]/{userData.staminaMax}";
			Slider.value = (float)userData.stamina / (float)userData.staminaMax;
			EnergyTitleLabel.text = "体力回復";
			EnergyLabel.text = "体力を全回復しました。";
			if (res.staminaRecRslt != null && res.staminaRecRslt.staminaMax > res.staminaRecRslt.afterStamina)
			{
				LocalNotificationUtility.SetStaminaNotification(res.staminaRecRslt.staminaMax - res.staminaRecRslt.afterStamina);
			}
			else
			{
				LocalNotificationUtility.RemoveStaminaNotification();
			}
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			EnergyLabel.text = res.header.errorMessage;
		}
		EnergyYesButton.SetActive(value: false);
		EnergyNoButton.SetActive(value: false);
		EnergyOKButton.SetActive(value: true);
		YesToShopButton.SetActive(value: false);
		NoToShopButton.SetActive(value: false);
	}

	public void onMaxEnergyOKButtonClicked()
	{
		NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		EnergyWindow.SetActive(value: false);
	}
}
