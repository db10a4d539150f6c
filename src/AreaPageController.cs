/*
 * Loads the area map prefab for the current field, then builds its cities, masses and roads from
 * the AreaMapDataModel array and LatestPositionModel held in DataBase. While doing so it records
 * each city or mass as a node in an AreaMapGraph, joined by edges weighted with road length. When
 * a city or mass is tapped, the graph gives a route from the node the character stands on, and the
 * character icon is tweened along it. At the end the page switches to quest selection or asks the
 * server for a battle popup or an event reward. Tutorial states from TutorialManager rewrite the
 * stored map data, limit which targets answer taps, and queue conversation or overlay pages. Input
 * is gated by switching the MainCamera and FooterCamera event masks between LAYER_NONE and a
 * usable layer, while the page also rotates event banners and counts down stamina recovery
 * locally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UIControllerBaseWithBanners;

public class AreaPageController : UIControllerBase
{
	/// <summary>
	/// Every road sprite made by CreateRoad gets this fixed height; only its width changes, set to
	/// the distance between the two end points.
	/// </summary>
	private const int DefaultRoadHeigh = 30;

	public UICamera MainCamera;
	public UICamera FooterCamera;

	public GameObject AnchorCenter;
	public GameObject AnchorTopLeft;

	public UIPanel panel;

	public UILabel RankLabel;
	public UISlider RankSlider;
	public UILabel APLabel;
	public UILabel LabelApTime;
	public UISlider APSlider;
	public UILabel LabelRankDetail;

	public UILabel SummonStoneLabel;
	public UILabel SummonPointLabel;
	public UILabel MedalLabel;
	public UILabel EnhancePointLabel;

	public GameObject AreaRoot;
	public GameObject MassRoot;
	public GameObject RoadRoot;
	public GameObject RoadPrefab;
	public GameObject NextArrow;
	public GameObject NextHighlightingHand;
	/// <summary>
	/// The city or mass the NextArrow points at, set by SetNextIcon and CheckNextArrow.
	/// SetNextHighlightingHand reads its name to choose the hand offset, so it must be set before
	/// the hand is shown with true.
	/// </summary>
	private GameObject MarkingTarget;
	public GameObject battleMassPopup;

	public Color CityDisableColor;
	public Color CityEnableColor;

	public UILabel LabelForAreaNameFont;
	public UILabel LabelForQuestNumFont;

	/// <summary>
	/// Area id recorded whenever ActiveAreas places the next arrow; 0 means none was placed.
	/// CheckGoToNextMass compares tapped city ids with it, and ActiveAreas lights this city when no
	/// other city is lit.
	/// </summary>
	private int NextAreaId = 0;
	/// <summary>
	/// Chooses the hand child's inner offset in SetNextHighlightingHand: (0, 100) when true, (0,
	/// 50) when false.
	/// </summary>
	private bool IsNextTutorialStepACity = false;
	private AreaMapDataModel[] areas;
	private LatestPositionModel latestPosition;
	private UserDataModel userData;

	public GameObject charaIcon;

	/// <summary>
	/// Used both as the iTween speed in MoveCharacterIcon and to estimate travel time. For example,
	/// a route whose edge costs add up to 600 gives 600 / 150 = 4 seconds.
	/// </summary>
	public float charaMoveSpeed = 150f;
	/// <summary>
	/// Time limit in seconds for walking the whole route. At 150 speed, 600 of total edge cost
	/// takes 4 s and is walked; 900 takes 6 s, which reaches the limit, so moveCharaByWape jumps
	/// ahead and walks only the last leg.
	/// </summary>
	public float overTimeWape = 5f;

	/// <summary>
	/// Icon position from the previous tween update; UpdateCharaMove compares against it to decide
	/// which way the sprite faces.
	/// </summary>
	private Vector3 befCharaPos;

	/// <summary>
	/// Node list from mapGraph.Execute, walked in order by MoveCharacterIcon, with routeStepCnt as
	/// the index of the current target node.
	/// </summary>
	private List<AreaMapNode> route;
	private int routeStepCnt = 0;
	private bool isCharaMoving;

	/// <summary>
	/// Filled by ActiveMasses through CreateNode and CreateRoad. Each node is also stored on its
	/// object's AreaMapBtnId, which is how a tapped object is mapped back to the graph.
	/// </summary>
	private AreaMapGraph mapGraph = new AreaMapGraph();
	/// <summary>
	/// Reset at the start of OnEnable and set by ActiveAreas whenever a next icon is placed.
	/// CheckNextArrow uses it to show the arrow, and CheckGoToNextMass uses it to allow its
	/// shortcut.
	/// </summary>
	private bool hasNextCity = false;
	/// <summary>
	/// The last city lit during ActiveAreas, in data order. ShowCharacter falls back to it when the
	/// saved latest position names no existing object.
	/// </summary>
	private GameObject DefaultLatestCity = null;

	/// <summary>
	/// Seconds between redraws of the stamina display in Update; this is separate from the server's
	/// recovery interval.
	/// </summary>
	private float StaminaUpdateInterval = 0.5f;

	private bool menu_on;

	/// <summary>
	/// Only created in Awake's non-tutorial branch. In the tutorial branches that return early it
	/// stays unassigned, so the popup handlers are never wired there.
	/// </summary>
	private MassPopupController battleMassPopupController;

	/// <summary>
	/// The city or mass object the character stands on. Its AreaMapBtnId node is the start of every
	/// route search, and a click handler sets it to the tapped object before the walk begins.
	/// </summary>
	public GameObject crntCharaStandObj;

	public GameObject EventBanners;
	public GameObject EventBannerBase;
	/// <summary>
	/// Banner clones in creation order; the index of an entry matches CurrentEventIndex and the
	/// EventNum count used by changeBanner.
	/// </summary>
	private List<GameObject> EventBannerObjects;
	private float BannerTime;
	private int CurrentEventIndex;
	private int EventNum;

	/// <summary>
	/// Counts up to StaminaUpdateInterval between display redraws.
	/// </summary>
	private float StaminaTimer;
	/// <summary>
	/// Seconds since the last recovery tick. It is seeded from the server's elapsedSecond in
	/// OnEnable and reset to 0 each time UpdateStamina adds stamina.
	/// </summary>
	private float StaminaUpdateTimer;
	private float StaminaIntervalSecond;

	/// <summary>
	/// Set when a tap starts a move or popup, so further taps are ignored. Update clears it once
	/// MainCamera's mask is back to LAYER_DEFAULT, so every flow that finishes must restore that
	/// mask or taps stay blocked.
	/// </summary>
	private bool forbiddenMove = false;

	/// <summary>
	/// Runs once when the page is created. It builds the field's map prefab, resets every city and
	/// mass, wires click handlers and the mass popup outside the tutorial, rewrites map data for
	/// tutorial steps, and builds the event banners. Map state itself is applied later in OnEnable.
	/// </summary>
	void Awake()
	{
		//page prefab load
		BattleSelectedModel battleSelected = BattleSelectedModel.Get();

		// The page prefab is picked from the "page" asset bundle group, keyed by the field id as a
		// string, so each field has its own map layout.
		GameObject page = AssetbundleListModel.getAssetBundle<GameObject>(
			"page", battleSelected.fieldId.ToString());
		GameObject pageObj = GameObjectUtility.AddChild(this.AnchorCenter, page);

		//getPrefab
		Transform pagePrefab = pageObj.transform.GetChild(0).GetChild(0);
		// All later lookups by name, such as "City_<id>" and "Mass_<id>", search these three
		// roots.
		this.AreaRoot = pagePrefab.FindChild("Area").gameObject;
		this.MassRoot = pagePrefab.FindChild("Mass").gameObject;
		this.RoadRoot = pagePrefab.FindChild("Road").gameObject;
		// The character, road template, arrow and hand are moved under the prefab root, so their
		// localPosition uses the same space as the cities and masses whose positions are copied
		// onto them.
		this.charaIcon.transform.parent = pagePrefab;
		this.RoadPrefab.transform.parent = pagePrefab;
		this.NextArrow.transform.parent = pagePrefab;
		this.NextHighlightingHand.transform.parent = pagePrefab;

		// This panel clips and scrolls the map; SpringPanel and UIDraggablePanel later act on its
		// game object.
		panel = pageObj.transform.GetChild(0).GetComponent<UIPanel> ();
		Texture2D t2d = TextureListModel.GetTextureModel("atlas","bottom_menu_parts.png").Texture;
		
		//import texture
		this.NextArrow.GetComponent<UISprite>().atlas.spriteMaterial.mainTexture = t2d;

		pageObj.transform.GetChild(0).GetChild(0).FindChild("AreaPrefab").FindChild("Sprite_Name").GetComponent<UISprite>().atlas.spriteMaterial.mainTexture = t2d;

		//camera status
		if(TutorialManager.ppt_id != 335)
			MainCamera.GetComponent<UICamera> ().enabled = true;

		// Apart from enabling MainCamera for every ppt_id except 335, during ppt_id 331 or 335 the
		// footer camera object is deactivated, so the footer cannot be used.
		if (TutorialManager.inTutorial)
		{
			if (TutorialManager.ppt_id == 331 || TutorialManager.ppt_id == 335)
			FooterCamera.gameObject.SetActive(false);
		}

		//Panel UI rendering
		if (this.panel != null)
		{
			// The clip width is the screen width scaled to a fixed height of 640, using integer
			// division. For example, 1920x1080 gives 1920*640/1080 = 1137, and a 1136x640 screen
			// keeps 1136.
			this.panel.clipRange = new Vector4(this.panel.clipRange.x,this.panel.clipRange.y,(int)(Screen.width * 640/Screen.height),640);
		}
		
		// Banners are shown only when the tutorial allows it; their contents are built at the end
		// of Awake.
		if (TutorialManager.CanShowBanner())
		{
			if(EventBanners != null)
				this.EventBanners.SetActive(true);
		}
		else
		{
			if(EventBanners != null)
				this.EventBanners.SetActive(false);
		}

		//tutorial part data generation
		if (TutorialManager.IsFirstPartySelect())
		{
			// No click handlers are registered and no popup is created in this branch, so cities
			// and masses ignore taps. Every city is dimmed and its count hidden, every mass is
			// deactivated, and the step-13 data is applied before returning, which also skips
			// banner setup.
			mapGraph.initList();
			if (this.panel != null)
			{
				this.panel.clipRange = new Vector4(this.panel.clipRange.x,this.panel.clipRange.y,(int)(Screen.width * 640/Screen.height),640);
			}
			// Passing 0 to SetAreaNum hides the quest count badge; ActiveAreas sets the real count
			// later.
			foreach (Transform child in this.AreaRoot.transform)
			{
				this.SetAreaEnable(child.gameObject, false);
				this.SetAreaNum(child.FindChild ("Sprite_Name").FindChild ("Sprite_Quest_Num").gameObject, 0);
			}
			foreach (Transform child in this.MassRoot.transform)
			{
				this.SetMassActive(child.gameObject, false);
			}
			MakeStep13Data();
			return;
		}
		else if (TutorialManager.IsFifthMap() || TutorialManager.IsFirstNormalSummon())
		{
			// This branch is the same as the one above but is reached for the fifth map or the
			// first normal summon.
			mapGraph.initList();
			if (this.panel != null)
			{
				this.panel.clipRange = new Vector4(this.panel.clipRange.x,this.panel.clipRange.y,(int)(Screen.width * 640/Screen.height),640);
			}
			foreach (Transform child in this.AreaRoot.transform)
			{
				this.SetAreaEnable(child.gameObject, false);
				this.SetAreaNum(child.FindChild("Sprite_Name").FindChild("Sprite_Quest_Num").gameObject, 0);
			}
			foreach (Transform child in this.MassRoot.transform)
			{
				this.SetMassActive(child.gameObject, false);
			}
			MakeStep13Data();
			return;
		}
		else
		{
			// Normal entry: every city and mass gets a click handler and starts dimmed or hidden,
			// and OnEnable turns on only those the data allows.
			foreach (Transform child in this.AreaRoot.transform)
			{
				this.RegistUIButtonWithoutDelay(child.gameObject, "OnAreaButtonClicked");
				this.SetAreaEnable(child.gameObject, false);
				this.SetAreaNum(child.FindChild("Sprite_Name").FindChild("Sprite_Quest_Num").gameObject, 0);
			}
			
			foreach (Transform child in this.MassRoot.transform)
			{
				this.RegistUIButtonWithoutDelay(child.gameObject, "OnMassButtonClicked");
				this.SetMassActive(child.gameObject, false);
			}
			// The graph list is reset before OnEnable's ActiveMasses adds nodes to it.
			mapGraph.initList();

			// The mass popup is created as a sibling under this page's parent. Its four buttons
			// are routed back to handlers here, and it is given both cameras and this controller
			// so it can manage input itself.
			GameObject tmp = GameObjectUtility.AddChild(this.transform.parent.gameObject, this.battleMassPopup);
			battleMassPopupController = tmp.GetComponent<MassPopupController>();
			this.RegistUIButtonWithoutDelay(battleMassPopupController.yesButton, "OnBattleMassYesClicked");
			this.RegistUIButtonWithoutDelay(battleMassPopupController.noButton, "OnBattleMassNoClicked");
			this.RegistUIButtonWithoutDelay(battleMassPopupController.okButton, "OnEventMassOkClicked");
			this.RegistUIButtonWithoutDelay(battleMassPopupController.toPresentBoxButton, "OnEventMassToPresentBoxClicked");
			battleMassPopupController.AreaCamera = this.MainCamera;
			battleMassPopupController.FooterCamera = this.FooterCamera;
			battleMassPopupController.areaPageController = this;
			
			//チュートリアル
			if (TutorialManager.IsFirstMap())
			{
				// Each tutorial step overwrites the stored map data in place and blocks map taps
				// with LAYER_NONE. Taps come back only through EnableCamera, SetMainCameraEnable
				// or the tutorial flow.
				MakeStep5Data();
				MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
			}
			else if (TutorialManager.IsSecondMap())
			{
				MakeStep7Data();
				MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
			}
			else if (TutorialManager.IsThirdMap())
			{
				MakeStep8Data();
				MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
			}
			else if (TutorialManager.IsFourthMap())
			{
				MakeStep10Data();
				MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
			}
			else if (TutorialManager.IsFifthMap())
			{
				MakeStep13Data();
				MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
			}
			else if (TutorialManager.IsFirstQuest() || TutorialManager.IsSixthMap() || TutorialManager.IsFirstEnhancement())
			{
				MakeStep20Data();
				MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
			}
			else if (TutorialManager.IsFirstMaterial())
			{
				//Do not need to generate data
			}
			else if (TutorialManager.IsSeventhMap())
			{
				// On the seventh map the step-20 data is applied but the camera mask is left
				// untouched, so map taps stay usable.
				MakeStep20Data();
			}
		}

		// Only banners of type 0 or 4 are built. The first one starts visible and clickable, and
		// the rest start at alpha 0 with colliders off until changeBanner cycles to them.
		if(TutorialManager.CanOpenMap() && this.EventBanners != null)
		{
			BannerInfoModel[] bimm = (BannerInfoModel[])Singleton<DataBase>.Instance.GetModel<BannerInfoModel[]>();
			// Clears old banner clones before rebuilding and gives a fresh EventBannerObjects list
			// for the Add calls below.
			this.clearEventBanners();
			this.EventNum = 0;
			foreach(BannerInfoModel bim in bimm)
			{
				if(bim.type != 0 && bim.type != 4) continue;

				GameObject EventBanner = this.CreateEventBannerItem();
				EventBanner.SetActive(true);
				EventBanner.collider.enabled =  (EventNum == 0)?true:false;

				TextureModel bannertex = TextureListModel.GetTextureModel("banner",bim.img);

				if (bannertex != null)
				{
					EventBanner.transform.FindChild("Banner").gameObject.GetComponent<UITexture>().mainTexture = bannertex.Texture;
				}
				EventBanner.transform.FindChild("Banner").gameObject.GetComponent<UITexture>().alpha = (EventNum == 0)?1.0f:0f;
				// The bg sprite is activated in both branches. When shadow is not 0, its alpha is
				// 1 only for the first banner whose shadow equals 1, and 0 otherwise.
				if(bim.shadow == 0)
					EventBanner.transform.FindChild("bg").gameObject.SetActive(true);
				else
				{
					EventBanner.transform.FindChild("bg").gameObject.SetActive(true);
					EventBanner.transform.FindChild("bg").gameObject.GetComponent<UISprite>().alpha = (EventNum == 0 && bim.shadow == 1)?1.0f:0f;
				}

				this.SetBannerButtonName(EventBanner,bim);
				this.RegistUIButton(EventBanner, "OnEventBannerClicked",UIButtonMessage.Trigger.OnClick,0.5f);
				
				EventNum++;
				EventBannerObjects.Add(EventBanner);
			}
		}
	}

	/// <summary>
	/// Runs each time the page becomes active. It drops any leftover party runtime model, restores
	/// cameras and the character, queues the tutorial step for one second later, and rebuilds the
	/// map from DataBase. It then scrolls the panel and seeds the stamina timers.
	/// </summary>
	public void OnEnable() 
	{ 
		//日課クリア画面から戻らないとパーティランタイムモデルが破棄されないのでここで一応破棄
		PartyRuntimeModel part = Singleton<DataBase>.Instance.GetModel<PartyRuntimeModel> ();
		if (part) {
			Singleton<DataBase>.Instance.SetModel<PartyRuntimeModel>( null );
		}
			
		// Except for ppt_id 331 and 335, the popup camera is limited to the 2D popup layer, the
		// main camera takes taps again after one second through EnableCamera, and the character,
		// footer camera, currency row and arrow are shown.
		if(TutorialManager.ppt_id != 331 && TutorialManager.ppt_id != 335)
		{
			MassPopupController encounterPopup = UnityEngine.Object.FindObjectOfType (typeof(MassPopupController)) as MassPopupController;
			if (encounterPopup != null)
				encounterPopup.gameObject.transform.FindChild ("Popup Camera").GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			StartCoroutine(EnableCamera ());
			SetCharacterVisible ();
			SummonStoneLabel.transform.parent.gameObject.SetActive (true);
			NextArrow.SetActive(true);
		}

		// After one second the tutorial status is advanced. Each branch first sends a status
		// through SetTutorialStatus, starts the returned connection, and only in its success
		// callback switches to the conversation or overlay page or gives map input back.
		Singleton<CoroutineUtility>.Instance.WaitAndExecute(1f, () => {
			//チュートリアルメッセージ表示
			if(TutorialManager.IsFirstMap())
			{
				TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.BeforeSecondBattleStart,
					(api) => {
						Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
							Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional,
								new TutorialConversationPagePretask(TutorialManager.TutorialStatus.BeforeSecondBattleStart));
						}, PageSwitchManager.Effect.None);
					}
				);
			}
			else if(TutorialManager.IsSecondMap())
			{
				TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.SecondBattleEnd,
					(api) => {
						Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
							Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional,
								new TutorialConversationPagePretask(TutorialManager.TutorialStatus.SecondBattleEnd));
						}, PageSwitchManager.Effect.None);
					}
				);
			}
			else if(TutorialManager.IsThirdMap())
			{
				TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.BeforeThirdBattleStart,
					(api) => {
						Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
							Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional,
								new TutorialConversationPagePretask(TutorialManager.TutorialStatus.BeforeThirdBattleStart));
						}, PageSwitchManager.Effect.None);
					}
				);
			}
			else if(TutorialManager.IsFourthMap())
			{
				TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.ThirdBattleEnd,
					(api) => {
						Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
							Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional,
								new TutorialConversationPagePretask(TutorialManager.TutorialStatus.ThirdBattleEnd));
						}, PageSwitchManager.Effect.None);
					}
				);
			}
			else if(TutorialManager.IsFifthMap())
			{
				TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FourthBattleEnd,
					(api) => {
						Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
							Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional,
								new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FourthBattleEnd));
						}, PageSwitchManager.Effect.None);
					}
				);
			}
			else if(TutorialManager.IsSixthMap() || TutorialManager.IsFirstQuest() || TutorialManager.IsFirstEnhancement())
			{
				TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstEnhancementEnd,
					(api) => {
						Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
							SetMainCameraEnable(true);
						}, PageSwitchManager.Effect.None);
					}
				);
			}
			else if(TutorialManager.IsFirstPartySelect() || TutorialManager.IsFirstPartySelectStart())
			{
				// A ppt_id below 220 on first party select starts that step and shows the overlay
				// with the tutorial footer. Otherwise the end of the step is recorded and a
				// conversation page is opened.
				if(TutorialManager.ppt_id < 220 && TutorialManager.IsFirstPartySelect())
				{
					//Hide frame of aquisition message
					GameObject banner = GameObject.Find("Sprite_Info");
					if (banner != null) banner.SetActive(false);
					//Show tutorial part select footer
					FooterMenuUtility.ShowFooterMenuTutorialPartySelect();
					TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstPartySelectStart,
						(api) => {
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
								Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
							}, PageSwitchManager.Effect.None);
						});
				}
				else
				{
					TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstPartySelectEnd,
						(api) => {
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
								Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional,
									new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstPartySelectEnd));
							}, PageSwitchManager.Effect.None);
						}
					);
				}
			}
			else if(TutorialManager.IsFirstEvolution())
			{
				//Hide frame of aquisition message
				GameObject banner = GameObject.Find("Sprite_Info");
				if (banner != null) banner.SetActive(false);

				// On success the showing ppt is cleared and map taps are restored; no page switch
				// happens in this branch.
				TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.ReleaseFirstMapStart,
					(api) => {
						Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
							TutorialManager.showingPpt = -1;
							new TutorialConversationPagePretask(TutorialManager.TutorialStatus.ReleaseFirstMapStart);

							SetMainCameraEnable(true);
						}, PageSwitchManager.Effect.None);
					}
				);
			}
			else if(TutorialManager.IsFirstMaterial())
			{
				//Hide frame of aquisition message
				GameObject banner = GameObject.Find("Sprite_Info");
				if (banner != null) banner.SetActive(false);

				TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstMaterialStart,
					(api) => {
						Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
							Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
						}, PageSwitchManager.Effect.None);
					}
				);
			}
		});

		// hasNextCity must be cleared before ActiveAreas sets it again. ShowUserStatus loads
		// userData, which the stamina seeding below reads.
		hasNextCity = false;
		ShowUserStatus ();
		// The road template is active only while ActiveAreas and ActiveMasses run, so the road
		// clones made from it start active while the template itself stays hidden.
		this.RoadPrefab.SetActive(true);

		this.areas = Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
		this.latestPosition =  Singleton<DataBase>.Instance.GetModel<LatestPositionModel>();

		// Order matters. ActiveAreas lights cities; ActiveMasses only builds nodes and roads for
		// lit cities; CheckNextArrow reads hasNextCity; and ShowCharacter may fall back to the
		// DefaultLatestCity that ActiveAreas picked.
		this.ActiveAreas(this.areas);
		this.ActiveMasses(this.areas);
		this.CheckNextArrow();
		this.ShowCharacter();
		this.RoadPrefab.SetActive(false);

		// The panel springs to the negated local position of the arrow, or of the character's
		// standing point, which brings that target to the middle. Once the spring stops, the drag
		// bounds are enforced again.
		if(this.NextArrow.activeSelf)
		{
			SpringPanel panel = SpringPanel.Begin(this.panel.gameObject, new Vector3(this.NextArrow.transform.localPosition.x*-1,this.NextArrow.transform.localPosition.y*-1, 0), 8f); 
			panel.onFinished = () => {
				this.panel.GetComponent<UIDraggablePanel>().RestrictWithinBounds(true);
			};
		}
		else
		{
			SpringPanel panel = SpringPanel.Begin(this.panel.gameObject, new Vector3(crntCharaStandObj.transform.localPosition.x*-1,crntCharaStandObj.transform.localPosition.y*-1, 0), 8f); 
			panel.onFinished = () => {
				this.panel.GetComponent<UIDraggablePanel>().RestrictWithinBounds(true);
			}; 
		}

		// The recovery timer starts from the server's elapsed seconds, so the first local tick
		// comes after only the remaining part of the interval.
		StaminaIntervalSecond	=	userData.staminaRecoveryIntervalSec;
		StaminaUpdateTimer		=	userData.elapsedSecond;

		// In these tutorial steps every city and mass collider is turned off, so nothing on the
		// map takes taps, and the character is moved to the front 2D layer.
		if (TutorialManager.IsFifthMap() || TutorialManager.IsFirstPartySelect() || TutorialManager.IsFirstMaterial())
		{
			foreach(Transform child in this.AreaRoot.transform)
			{
				BoxCollider areaBox = child.gameObject.GetComponent<BoxCollider>();
				if (areaBox != null)
				{
					areaBox.enabled = false;
				}
			}
			foreach(Transform child in this.MassRoot.transform)
			{
				BoxCollider massBox = child.gameObject.GetComponent<BoxCollider>();
				if (massBox != null)
				{
					massBox.enabled = false;
				}
			}
			LayerManager.ChangeLayerRecursively(charaIcon.transform, Config.LAYER_FRONT2D);
		}
		if (TutorialManager.inTutorial)
		{
			// For ppt_id 331 the map scrolls to a fixed point, the arrow, character and medal row
			// are hidden, both cameras are blocked, and the overlay page opens after two seconds.
			if (TutorialManager.ppt_id == 331)
			{
				SpringPanel panel1 = SpringPanel.Begin(this.panel.gameObject, new Vector3(0, -440, 0), 8f); 
				panel1.onFinished = () => {
					this.panel.GetComponent<UIDraggablePanel>().RestrictWithinBounds(true);
				}; 
				NextArrow.SetActive(false);
				charaIcon.SetActive(false);
				MedalLabel.transform.parent.gameObject.SetActive (false);
				MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
				FooterCamera.eventReceiverMask = 1 << Config.LAYER_NONE;

				StartCoroutine(this.EnableTutorialOverlay());
			}
			else if (TutorialManager.ppt_id == 335)
			{
				// For ppt_id 335 the map scrolls to a different fixed point, the character is
				// hidden, and the overlay opens at once; only the footer camera is blocked here.
				SpringPanel panel1 = SpringPanel.Begin(this.panel.gameObject, new Vector3(-210, -195, 0), 8f); 
				panel1.onFinished = () => {
					this.panel.GetComponent<UIDraggablePanel>().RestrictWithinBounds(true);
				}; 

				charaIcon.SetActive(false);
				FooterCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
				Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
			}
		}

		// On the fifth map the arrow is hidden even if ActiveAreas or CheckNextArrow turned it on.
		if (TutorialManager.IsFifthMap())
		{
			NextArrow.SetActive(false);
		}
	}

	/// <summary>
	/// Gives the ppt_id 331 scroll two seconds to settle before the overlay page is added.
	/// </summary>
	private IEnumerator EnableTutorialOverlay() {
		yield return new WaitForSeconds(2f);

		Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
	}
	
	/// <summary>
	/// Gives the footer camera the same LAYER_FRONT2D mask that SetFooterCameraEnable(true) sets,
	/// and turns the main camera component back on.
	/// </summary>
	public void SetCharacterVisible()
	{
		charaIcon.SetActive(true);
		FooterCamera.gameObject.SetActive (true);
		FooterCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;
		MainCamera.GetComponent<UICamera> ().enabled = true;
	}

	public void ShowBaner(bool visible)
	{
		EventBanners.SetActive (visible);
	}

	private void UpdateStamina ()
	{
		// Below maximum stamina, at most one recovery step is added per call once the timer passes
		// the interval, and the timer is then reset. The countdown shows the seconds left as
		// minutes and two-digit seconds; for example, an interval of 300 with 75.4 elapsed gives
		// (int)224.6 = 224, shown as 3:44.
		if (userData.stamina < userData.staminaMax) {
			LabelApTime.gameObject.SetActive (true);
			if (StaminaUpdateTimer > StaminaIntervalSecond)
			{
				userData.stamina = userData.stamina + userData.staminaRecoveryVal;
				StaminaUpdateTimer = 0.0f;
			}
			
			int time = (int)(StaminaIntervalSecond - StaminaUpdateTimer);
			TimeSpan span = new TimeSpan(0, 0, time);
			LabelApTime.text = string.Format ("あと {0}:{1:D2}", span.Minutes, span.Seconds);
		} 
		else 
		{
			LabelApTime.gameObject.SetActive (false);
		}
		// The label and slider are redrawn on every call, so stamina added above shows up at once;
		// the slider is stamina / staminaMax, for example 30 / 60 = 0.5.
		APLabel.text = string.Format ("体力:[ffd11b]{0}[-]/{1}", userData.stamina, userData.staminaMax);
		APSlider.value = (float)userData.stamina / (float)userData.staminaMax;
	}

	// Update is called once per frame
	void Update () 
	{
		// While in the tutorial, the hand is requested whenever the arrow is visible.
		// SetNextHighlightingHand keeps it hidden while MainCamera is on LAYER_NONE, so this check
		// repeats each frame until map input returns.
		if (TutorialManager.inTutorial)
		{
			if (NextArrow.activeSelf && !NextHighlightingHand.activeSelf)
			{
				SetNextHighlightingHand(true);
			}
		}
	
		// The hand is hidden again as soon as the tutorial ends or the arrow disappears.
		if (NextHighlightingHand.activeSelf)
		{
			if (!TutorialManager.inTutorial || !NextArrow.activeSelf)
			{
				SetNextHighlightingHand(false);
			}
		}

		// Banners advance every five seconds of accumulated frame time once the map may open.
		if(TutorialManager.CanOpenMap())
		{
			BannerTime += Time.deltaTime;
			if(BannerTime > 5.0f){
				BannerTime = 0;
				this.changeBanner();
			}
		}

		// Both timers advance every frame; the display itself is redrawn only every
		// StaminaUpdateInterval seconds.
		this.StaminaUpdateTimer	+= Time.deltaTime;
		this.StaminaTimer		+= Time.deltaTime;

		if(StaminaTimer > StaminaUpdateInterval)
		{
			UpdateStamina();
			StaminaTimer = 0;
		}

		// The tap lock ends only when MainCamera is back on LAYER_DEFAULT, so flows that leave it
		// on LAYER_NONE keep further taps blocked.
		if (this.forbiddenMove && MainCamera != null && MainCamera.GetComponent<UICamera> ().eventReceiverMask == 1 << Config.LAYER_DEFAULT)
		{
			this.forbiddenMove = false;
		}
	}

	private void changeBanner()
	{
		// The next index wraps to 0 after the last banner; with EventNum 3 it goes 0, 1, 2, 0.
		int nextIndex = 0;
		if (CurrentEventIndex < EventNum - 1)
		{
			nextIndex = CurrentEventIndex + 1;	
		}
		else
		{
			nextIndex = 0;
		}
		
		// ２枚以下の場合は動かさない
		if (EventNum < 2)
		{
			return;
		}
		
		// バナー切り替え 前のバナー
		GameObject banner = EventBannerObjects[CurrentEventIndex];
		// The fade duration comes from the TweenAlpha on the banner root. If it is missing, the
		// method returns before CurrentEventIndex changes, so the same banner stays current.
		TweenAlpha tw = banner.GetComponent<TweenAlpha>();
		if(tw == null)return;
		
		tw = UITweener.Begin<TweenAlpha>(banner.transform.FindChild("Banner").gameObject,tw.duration);
		tw.from = 1;
		tw.to =  0 ;
		tw.delay = 0;
		tw.Play();

		tw = UITweener.Begin<TweenAlpha>(banner.transform.FindChild("bg").gameObject,tw.duration);
		tw.from = 1;
		tw.to =  0 ;
		tw.delay = 0;
		tw.Play();

		// The outgoing banner stops taking clicks while the incoming one fades in after a
		// one-second delay and takes over the collider.
		banner.collider.enabled = false;

		// バナー切り替え　次のバナー
		GameObject nextbanner = EventBannerObjects[nextIndex];
		TweenAlpha ntw = nextbanner.GetComponent<TweenAlpha>();
		if(ntw == null)return;
		
		ntw = UITweener.Begin<TweenAlpha>(nextbanner.transform.FindChild("Banner").gameObject,ntw.duration);
		ntw.from = 0;
		ntw.to =  1f;
		ntw.delay = 1f;
		ntw.Play();

		ntw = UITweener.Begin<TweenAlpha>(nextbanner.transform.FindChild("bg").gameObject,ntw.duration);
		ntw.from = 0;
		ntw.to =  1f;
		ntw.delay = 1f;
		ntw.Play();

		nextbanner.collider.enabled = true;

		CurrentEventIndex = nextIndex;
	}

	/// <summary>
	/// Reloads UserDataModel from DataBase into userData, which UpdateStamina and the battle popup
	/// later read, and redraws every status label when it is present.
	/// </summary>
	public void ShowUserStatus ()
	{
		userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		if (userData != null)
		{
			LabelApTime.gameObject.SetActive(false);
			this.APLabel.text	= string.Format ("体力:[ffd11b]{0}[-]/{1}", userData.stamina, userData.staminaMax);
			this.RankLabel.text = string.Format ("Rank:[ffd11b]{0}[-]", userData.level);
			this.APSlider.value		= (float)userData.stamina / (float)userData.staminaMax;

			// At or above the master's max level the rank bar is full and reads MAX. Otherwise it
			// shows progress within the level: exp 1250, accumExp 1000 and nextExp 500 give
			// 250/500 and a value of 0.5.
			if (userData.level >= userData.playerParameterMst.maxLevel)
			{
				this.LabelRankDetail.text		= string.Format ("MAX");
				this.RankSlider.value			= 1.0f;
			}
			else
			{
				this.RankSlider.value			= (float)(userData.exp - userData.playerParameterMst.accumExp) / (float)userData.playerParameterMst.nextExp;
				this.LabelRankDetail.text		= string.Format ("{0}/{1}", (userData.exp - userData.playerParameterMst.accumExp), userData.playerParameterMst.nextExp);
			}
			this.SummonStoneLabel.text	= userData.coin + "";
			this.SummonPointLabel.text	= userData.gachaPoint + "";
			this.MedalLabel.text		= userData.medal + "";
			this.EnhancePointLabel.text = userData.unitGrowthPoint + "";
		}
	}

	public void UpdateUserStatus ()
	{
		// Requests fresh user data from the server; the result is handled asynchronously by
		// OnReceiveUserInfo.
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<UserDataRes>(
			"/user", OnReceiveUserInfo);
		Singleton<APIManager>.Instance.StartConnection(api);
	}

	private void OnReceiveUserInfo (UserDataRes res)
	{
		// Only a successful response replaces the stored user model and redraws; a failure is
		// logged and the display keeps the old values.
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<UserDataModel>(res.user);
			this.ShowUserStatus();
		}
		else
		{
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	/// <summary>
	/// Applies area data to the city objects: icon texture, name label, quest count, lit state, and
	/// where the next arrow goes. It is called again by OnReceiveAreaMapList, and each call adds
	/// one more name label under every city it handles.
	/// </summary>
	public void ActiveAreas (AreaMapDataModel[] models)
	{
		if (models == null)
		{
			return;
		}

		foreach (AreaMapDataModel model in models)
		{
			// Cities are found by the name pattern "City_" followed by the area id, under the
			// Sprite_Name child.
			GameObject city = this.AreaRoot.transform.FindChild("City_" + model.areaId).FindChild ("Sprite_Name").gameObject;
			if (city == null) continue;
			
			// City icons load from the "area/city" bundle group, keyed by the model's cityIcon.
			Texture2D tex	=	AssetbundleListModel.getAssetBundle<Texture2D>("area/city", model.cityIcon);
			city.transform.parent.FindChild ("Sprite_Img_On").gameObject.GetComponent<UITexture>().mainTexture = tex;
			GameObject tmp  = GameObjectUtility.AddChild("LabelForAreaName",
			                                              city, this.LabelForAreaNameFont.gameObject);
			tmp.transform.localPosition = new Vector3(0, -6, 0);
			
			// These three area ids get fixed name-plate positions instead of the prefab's.
			if (model.areaId == 31)	city.transform.localPosition = new Vector3(20, 84, 0);
			if (model.areaId == 48)	city.transform.localPosition = new Vector3(20, 53, 0);
			if (model.areaId == 50)	city.transform.localPosition = new Vector3(-35, 87, 0);
			
			UILabel tmpLabel = tmp.GetComponent<UILabel>();
			if (tmpLabel != null)
			{
				tmpLabel.text = model.areaName;
			}
			this.SetAreaNum(city.transform.FindChild ("Sprite_Quest_Num").gameObject,
			                model.questNum);

			// A city is lit when any of its links has an open road, which also lights the
			// destination city. It is also lit when the link's first mass has a status other than
			// -1. The last city lit in data order becomes DefaultLatestCity.
			if (model.nextAreas != null)
			{
				foreach (NextAreaDataModel area in model.nextAreas)
				{
					if (area.roadOpenFlag == 1)
					{
						Transform thisArea = this.AreaRoot.transform.FindChild ("City_"+ model.areaId);
						if (thisArea != null)
						{
							this.SetAreaEnable(thisArea.gameObject, true);
							DefaultLatestCity = thisArea.gameObject;
						}

						Transform nextArea = this.AreaRoot.transform.FindChild ("City_"+ area.areaId);
						if (nextArea != null)
						{
							this.SetAreaEnable(nextArea.gameObject, true);
						}
					}
					else if (area.areaMass != null && area.areaMass.Length > 0
					         &&	area.areaMass[0].massStatus != -1)
					{
						Transform thisArea = this.AreaRoot.transform.FindChild ("City_"+ model.areaId);
						if (thisArea != null)
						{
							this.SetAreaEnable(thisArea.gameObject, true);
							DefaultLatestCity = thisArea.gameObject;
						}
					}
				}
			}

			// In the two tutorial cases the arrow is always placed on a fixed city (4 or 11),
			// while NextAreaId takes the current model's id. After the loop it therefore holds the
			// last model's id. Otherwise the arrow goes on any area with nextIconOnFlag 1.
			if (TutorialManager.IsNextStepIsControledByTutorial())
			{
				GameObject nextMass = this.AreaRoot.transform.FindChild ("City_"+ 4).gameObject;
				if (nextMass == null) continue;
				this.SetNextIcon(nextMass);
				this.NextAreaId = model.areaId;
				hasNextCity = true;
				IsNextTutorialStepACity = true;
			}
			else if (TutorialManager.IsReleaseFirstMapEnd())
			{
				GameObject nextMass = this.AreaRoot.transform.FindChild ("City_"+ 11).gameObject;
				if (nextMass == null) continue;
				this.SetNextIcon(nextMass);
				this.NextAreaId = model.areaId;
				hasNextCity = true;
				IsNextTutorialStepACity = true;
			}
			else if (model.nextIconOnFlag == 1)
			{
				GameObject nextMass = this.AreaRoot.transform.FindChild ("City_"+ model.areaId).gameObject;
				if (nextMass == null) continue;
				this.SetNextIcon(nextMass);
				this.NextAreaId = model.areaId;
				hasNextCity = true;
				IsNextTutorialStepACity = true;
			}
		}

		// If nothing ended up lit, the arrow's city is lit so that at least one city can be
		// tapped.
		if (this.NoAreaEnabled () && this.NextAreaId != 0)
		{	
			this.SetAreaEnable(this.AreaRoot.transform.FindChild ("City_"+ this.NextAreaId).gameObject, true);
		} 
	}

	/// <summary>
	/// Moves the arrow onto a city and sets its bobbing tween. For most targets the tween runs from
	/// half the widget height minus 20 up to half the height: an area at y 50 with bounds height
	/// 120 goes from 90 to 110. Tall city images (300 or more) lower the arrow by 15, and City_44
	/// shifts it right by 20.
	/// </summary>
	public void SetNextIcon (GameObject Area)
	{
		if (Area == null)
		{
			return;
		}
		MarkingTarget = Area;

		float plusY = 0;
		float plusX = 0;

		if (Area.transform.FindChild("Sprite_Img_On").gameObject.GetComponent<UITexture>().height >=300)
		{
			plusY = -15;
		}
		if ((Area.name) == "City_44")
		{
			plusX = 20;
		}
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(Area.transform);
		this.NextArrow.transform.localPosition = new Vector3 (Area.transform.localPosition.x + plusX,
		                                                      Area.transform.localPosition.y + plusY);
		
		//外洋地区のパーネルは右側なので、左に移動させてやる
		if ((Area.name) == "City_39" || (Area.name) == "City_40")
		{
			GameObject icon_arrow = NextArrow.transform.FindChild("Sprite_icon_arrow").gameObject;
			GameObject icon_text = NextArrow.transform.FindChild("Sprite_icon_text").gameObject;
			icon_arrow.transform.rotation = Quaternion.Euler(0, 0, 180);
			icon_arrow.transform.localPosition = new Vector3(0, 95, 0);
			icon_text.transform.localPosition = new Vector3(0, 0, 0);
			this.NextArrow.GetComponent<TweenPosition>().from = new Vector3(this.NextArrow.transform.localPosition.x,
			                                                                this.NextArrow.transform.localPosition.y - (bounds.size.y/2) - 60,
			                                                                0);
			this.NextArrow.GetComponent<TweenPosition>().to = new Vector3(this.NextArrow.transform.localPosition.x,
			                                                              this.NextArrow.transform.localPosition.y - (bounds.size.y/2) - 40,
			                                                              2);
		}
		else
		{
			this.NextArrow.GetComponent<TweenPosition>().from = new Vector3(this.NextArrow.transform.localPosition.x,
			                                                                this.NextArrow.transform.localPosition.y + (bounds.size.y/2) - 20,
			                                                                0);
			this.NextArrow.GetComponent<TweenPosition>().to = new Vector3(this.NextArrow.transform.localPosition.x,
			                                                              this.NextArrow.transform.localPosition.y + (bounds.size.y/2),
			                                                              2);
		}
	}

	/// <summary>
	/// When hiding, only the inner offset is reset and the hand is deactivated. When showing, the
	/// hand's offset from the arrow is chosen by matching the target name.
	/// </summary>
	private void SetNextHighlightingHand(bool setActive)
	{
		if (!setActive)
		{
			if (IsNextTutorialStepACity)
			{
				NextHighlightingHand.transform.GetChild(0).transform.localPosition = new Vector3(0, 100, 0);
			}
			else
			{
				NextHighlightingHand.transform.GetChild(0).transform.localPosition = new Vector3(0, 50, 0);
			}
			NextHighlightingHand.SetActive(setActive);
			return;
		}

		float plusY = 0;
		float plusX = 0;
		string targetName = MarkingTarget.name;
		// IndexOf matches substrings, so branch order decides the result: "City_39" already
		// matches "City_3" and gets -330, and "City_40" matches "City_4". "Mass_10" and "Mass_11"
		// are checked before the general "Mass" case.
		if (targetName.IndexOf("City_3") >= 0)
		{
			plusY = -330;
		}else if(targetName.IndexOf("City_4") >= 0)
		{
			plusY = -250;
		}
		else if(targetName.IndexOf("City_11") >= 0)
		{
			// For City_11 the hand points at the first of Mass_19, Mass_20 and Mass_21 that is not
			// finished. For example, with the arrow at (200, 300) and Mass_19 unfinished, the hand
			// goes to (-170, 65).
			if (!DidMassFinished(this.MassRoot.transform.FindChild("Mass_19")))
			{
				plusY = -235;
				plusX = -370;
			}
			else if (!DidMassFinished(this.MassRoot.transform.FindChild("Mass_20")))
			{
				plusY = -335;
				plusX = -300;
			}
			else if (!DidMassFinished(this.MassRoot.transform.FindChild("Mass_21")))
			{
				plusY = -335;
				plusX = -200;
			}
			else
			{
				plusY = -200;
			}
		}
		else if(targetName.IndexOf("City") >= 0)
		{
			plusY = -200;
		}
		else if(targetName.IndexOf("Mass_10") >= 0 || targetName.IndexOf("Mass_11") >= 0)
		{
			plusY = -60;
		}
		else if(targetName.IndexOf("Mass") >= 0)
		{
			plusY = -100;
		}
		NextHighlightingHand.transform.localPosition = new Vector3 (NextArrow.transform.localPosition.x + plusX,
		                                                      NextArrow.transform.localPosition.y + plusY,
		                                                      0);

		if (IsNextTutorialStepACity)
		{
			NextHighlightingHand.transform.GetChild(0).transform.localPosition = new Vector3(0, 100, 0);
		}
		else
		{
			NextHighlightingHand.transform.GetChild(0).transform.localPosition = new Vector3(0, 50, 0);
		}


		// The hand is activated only while the map takes taps; otherwise Update asks again on the
		// next frame.
		if(MainCamera.eventReceiverMask != 1 << Config.LAYER_NONE)
		{
			NextHighlightingHand.SetActive(setActive);
		}
	}

	/// <summary>
	/// Reads the finished state from the visuals, not the node: a mass is unfinished while its box
	/// is shown or its "On" point sprite is enabled, which SetMassEnable does for status 0.
	/// </summary>
	private bool DidMassFinished(Transform mass)
	{
		if (mass.FindChild("Sprite_Box").gameObject.activeSelf
		    || mass.FindChild("Sprite_Point_On").GetComponent<UISprite>().enabled)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns true only when no child of AreaRoot passes IsAreaEnable, which includes the case of
	/// an empty root.
	/// </summary>
	public bool NoAreaEnabled()
	{
		foreach (Transform child in this.AreaRoot.transform)
		{
			if (this.IsAreaEnable(child.gameObject))
			{
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Builds the graph and roads for lit cities only. For each link that is open or whose first
	/// mass is not locked, it walks the masses in array order and chains roads from the city
	/// through each mass to the destination city. For example, city 3 with masses 10 and 11 leading
	/// to city 4 gives roads 3-10, 10-11 and 11-4.
	/// </summary>
	public void ActiveMasses (AreaMapDataModel[] models)
	{
		if (models == null)
		{
			return;
		}

		foreach (AreaMapDataModel model in models)
		{
			GameObject currentArea = this.AreaRoot.transform.FindChild ("City_" + model.areaId).gameObject;
			if (currentArea == null)
			{
				continue;
			}

			// Unlit cities get no node here, so a route cannot start or end at them.
			if (this.IsAreaEnable(currentArea) && model.nextAreas != null)
			{
				this.addMapGraphNode(currentArea, model);

				foreach (NextAreaDataModel area in model.nextAreas)
				{
					GameObject startPoint = currentArea;
					if (area.roadOpenFlag == 1
					    || ((area.areaMass != null && area.areaMass.Length > 0) && area.areaMass[0].massStatus != -1))
					{
						if (area.areaMass != null && area.areaMass.Length > 0)
						{
							foreach (AreaMassDataModel mass in area.areaMass)
							{
								GameObject area_Mass = this.MassRoot.transform.FindChild ("Mass_" + mass.massId).gameObject;
								if (area_Mass == null)
								{
									continue;
								}

								// The mass is shown with its status visuals, given or refreshed a
								// node, and joined to the previous point, which then moves on to
								// this mass.
								this.SetMassActive(area_Mass, true);
								this.SetMassEnable(area_Mass, mass.massStatus);
								this.addMapGraphNode(area_Mass, mass);
								this.CreateRoad(startPoint, area_Mass);
								startPoint = area_Mass;
								//静海城のタンスは完了したらBOXを隠す
								if (mass.massType == 2 && mass.massStatus != 1)
								{
									this.SetMassBoxActive(area_Mass, mass.massStatus, true);
								}
							}
						}
						Transform nextCity = this.AreaRoot.transform.FindChild ("City_" + area.areaId);
						if (nextCity != null)
						{
							this.addMapGraphNode(nextCity.gameObject, area);
							this.CreateRoad(startPoint, 
							                nextCity.gameObject);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// A city gets a node only the first time; later calls keep the existing node and its original
	/// areaId.
	/// </summary>
	private void addMapGraphNode(GameObject obj, AreaMapDataModel model)
	{
		if (obj.GetComponent<AreaMapBtnId>().node == null)
		{
			AreaMapNode node = this.CreateNode(obj);
			node.areaId = model.areaId;
			obj.GetComponent<AreaMapBtnId>().node = node;
		}
	}
	/// <summary>
	/// On a mass that already has a node, the id, type and status are refreshed, so a rebuild after
	/// a reward picks up the new mass status.
	/// </summary>
	private void addMapGraphNode(GameObject obj, AreaMassDataModel model)
	{
		if (obj.GetComponent<AreaMapBtnId>().node == null)
		{
			AreaMapNode node = this.CreateNode(obj);
			node.massId = model.massId;
			node.massType = model.massType;
			node.massStatus = model.massStatus;
			obj.GetComponent<AreaMapBtnId>().node = node;
		}
		else
		{
			obj.GetComponent<AreaMapBtnId>().node.massId = model.massId;
			obj.GetComponent<AreaMapBtnId>().node.massType = model.massType;
			obj.GetComponent<AreaMapBtnId>().node.massStatus = model.massStatus;
		}
	}
	private void addMapGraphNode(GameObject obj, NextAreaDataModel model)
	{
		if (obj.GetComponent<AreaMapBtnId>().node == null)
		{
			AreaMapNode node = this.CreateNode(obj);
			node.areaId = model.areaId;
			obj.GetComponent<AreaMapBtnId>().node = node;
		}
	}

	/// <summary>
	/// The index equals the node count before the add, so indices match list positions 0, 1, 2 and
	/// so on. The position is copied once, so moving the object later does not move its node.
	/// </summary>
	private AreaMapNode CreateNode(GameObject obj)
	{
		AreaMapNode node = new AreaMapNode();
		node.index = mapGraph.nodes.Count;
		node.pos = obj.transform.localPosition;
		mapGraph.nodes.Add(node);
		return node;
	}

	public bool IsAreaEnable (GameObject AreaObject)
	{
		if (null == AreaObject)
		{
			return false;
		}
		// The lit state is stored only in the red channel of the city image tint, so
		// CityEnableColor and CityDisableColor must differ in red for this test to work.
		return AreaObject.transform.FindChild ("Sprite_Img_On").gameObject.GetComponent<UITexture>().color.r == this.CityEnableColor.r;
	}

	public void SetAreaEnable (GameObject AreaObject, bool enable = true)
	{
		if (null == AreaObject)
		{
		  return;
		}
		if (enable)
		{
			AreaObject.transform.FindChild ("Sprite_Img_On").gameObject.GetComponent<UITexture>().color = this.CityEnableColor;
		}
		else
		{
			AreaObject.transform.FindChild ("Sprite_Img_On").gameObject.GetComponent<UITexture>().color = this.CityDisableColor;
		}
	}

	public void SetAreaVisble (GameObject AreaObject, bool visible = true)
	{
		if (null == AreaObject)
		{
			return;
		}
		AreaObject.SetActive (visible);
	}

	/// <summary>
	/// Creates the count label once per badge and reuses it afterwards. The text is clamped to
	/// 1..999, so 1500 shows 999, and the badge is hidden whenever num is 0 or less.
	/// </summary>
	public void SetAreaNum (GameObject parent, int num)
	{
		GameObject tmp;
		if (parent.transform.FindChild("LabelForQuestNum") == null)
		{
		  tmp			= GameObjectUtility.AddChild("LabelForQuestNum",
		                                                   parent, this.LabelForQuestNumFont.gameObject);
		  tmp.transform.localPosition = new Vector3(-2, -1, 0);
		  tmp.transform.localScale = new Vector3(1, 1, 1);
		}
		else
		{
			tmp		= parent.transform.FindChild("LabelForQuestNum").gameObject;
		}
		UILabel tmpLabel	=	tmp.GetComponent<UILabel>();
		if (tmpLabel != null)
		{
			tmpLabel.text = string.Empty + Mathf.Clamp(num, 1, 999);
			parent.gameObject.SetActive(num > 0 ? true : false);
		}
	}

	public void SetMassActive (GameObject MassObject, bool active = true)
	{
		MassObject.SetActive (active);
	}

	/// <summary>
	/// Does nothing for masses without a Sprite_Box child; otherwise it sets the box state and
	/// restyles the mass as a box mass.
	/// </summary>
	public void SetMassBoxActive (GameObject MassObject, int status, bool active = true)
	{
		Transform massBox = MassObject.transform.FindChild("Sprite_Box");
		if (massBox != null)
		{
			massBox.gameObject.SetActive(active);
			this.SetBoxMassEnable(MassObject, status);
		}
	}

	public void SetBoxMassEnable (GameObject MassObject, int status)
	{
		if (null == MassObject)
		{
			return;
		}
		// Only status 0 keeps the collider on. The button colour and scale effects are turned off
		// and only the clear point sprite remains visible, whatever the status.
		MassObject.GetComponent<BoxCollider>().enabled = (status == 0 ? true : false);
		
		//色変更
		MassObject.GetComponent<UIButtonColorCurve>().enabled = false;
		
		//UIButtonScaleを無効化
		MassObject.GetComponent<UIButtonScaleCurve>().enabled = false;
		
		//background
		MassObject.transform.FindChild("Sprite_Point_Clear").gameObject.GetComponent<UISprite>().enabled = true;
		MassObject.transform.FindChild("Sprite_Point_Off").gameObject.GetComponent<UISprite>().enabled = false;
		MassObject.transform.FindChild("Sprite_Point_On").gameObject.GetComponent<UISprite>().enabled = false;
	}

	public void SetMassEnable (GameObject MassObject, int status)
	{
		if (null == MassObject)
		{
			return;
		}
		// Status 0 shows "On" and takes taps, 1 shows "Clear", and -1 shows "Off"; any other value
		// enables none of the three sprites.
		MassObject.GetComponent<BoxCollider>().enabled = (status == 0 ? true : false);
		
		//juge of what is messages displayed 
		MassObject.transform.FindChild("Sprite_Point_Clear").gameObject.GetComponent<UISprite>().enabled = (status == 1 ? true : false);
		MassObject.transform.FindChild("Sprite_Point_Off").gameObject.GetComponent<UISprite>().enabled = (status == -1 ? true : false);
		MassObject.transform.FindChild("Sprite_Point_On").gameObject.GetComponent<UISprite>().enabled = (status == 0 ? true : false);
	}

	/// <summary>
	/// Adds a road clone under RoadRoot between two points. The sprite sits at the midpoint, is
	/// rotated along the line, and is as wide as the distance. For example, start (0, 0) and end
	/// (300, 400) give position (150, 200), width 500 and an angle of about -126.9 degrees, which
	/// lies on the same line.
	/// </summary>
	public GameObject CreateRoad (GameObject StartPoint, GameObject EndPoint)
	{
		
		if (null == StartPoint || null == EndPoint)
		{
			return null;
		}
		
		GameObject roadRootObj = NGUITools.AddChild (this.RoadRoot, this.RoadPrefab);
		GameObject road = roadRootObj.transform.FindChild("Sprite_Road").gameObject;

		if (StartPoint != null && EndPoint != null)
		{
			//キャラ移動用data add
			float x	= StartPoint.transform.localPosition.x - EndPoint.transform.localPosition.x;
			float y	= StartPoint.transform.localPosition.y - EndPoint.transform.localPosition.y;
			float dirAngle =  Mathf.Atan2(y, x) * 180/Mathf.PI;
			
			road.transform.localPosition = new Vector3((StartPoint.transform.localPosition.x +  EndPoint.transform.localPosition.x) / 2, (StartPoint.transform.localPosition.y +  EndPoint.transform.localPosition.y)/ 2, 0);
			road.transform.localRotation = Quaternion.Euler(0, 0, dirAngle);
			UISprite sp = road.GetComponent<UISprite>();
			if (sp != null)
			{
				sp.width	= (int)Mathf.Sqrt((x * x) +  (y * y));
				sp.height	= DefaultRoadHeigh;
//ノード登録
				AreaMapNode startNode = StartPoint.GetComponent<AreaMapBtnId>().node;
				AreaMapNode endNode = EndPoint.GetComponent<AreaMapBtnId>().node;
				// The edge weight is the integer road width, and the same edge is added to both
				// nodes, so the link works in both directions. No edge is made unless both ends
				// already have nodes.
				if (startNode != null && endNode != null)
				{
					AreaMapEdge edge = new AreaMapEdge();
					edge.cost = sp.width;
					startNode.edges.Add(edge);
					endNode.edges.Add(edge);
					edge.nodes.Add(startNode);
					edge.nodes.Add(endNode);
				}
			}
		}
		return roadRootObj;
	}
	
	// MassIDからステータスを調べてクリア状態でTrue
	private bool IsMassStatusCleared (int massId)
	{
		Transform MassTmp;
		MassTmp = this.MassRoot.transform.FindChild("Mass_" + massId);

		// A mass with no object or no node counts as cleared, so CheckGoToNextMass moves on
		// instead of walking to it.
		if (MassTmp == null)
		{return true;}

		AreaMapNode node = MassTmp.gameObject.GetComponent<AreaMapBtnId>().node;
		if (node == null) 
		{return true;}

		if (node.massStatus != (int)AreaMapNode.massEventEndStatus.clear)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Handles a tap on an unlit city that carries the next arrow. The id is parsed from the text
	/// after the first underscore, so "City_12" gives 12. It then sends the character to the next
	/// uncleared mass on the way, using MassClickMove.
	/// </summary>
	private void CheckGoToNextMass(GameObject sender)
	{
		int SenderId =	int.Parse (sender.name.Substring (sender.name.IndexOf ('_') + 1));

		if (hasNextCity && SenderId == NextAreaId)
		{
			AreaMapNode standingNode = this.crntCharaStandObj.GetComponent<AreaMapBtnId>().node;
			// If the character stands on a mass while the saved position is a city, and that mass
			// is not among the masses between the saved city and the target, ShowCharacter first
			// resets the standing point to the saved position.
			if (standingNode.massId > 0 && latestPosition.latestType == 0 && latestPosition.latestAreaId > 0)
			{
				bool createPoint = true;
				foreach (AreaMapDataModel data in areas)
				{
					if (data.areaId != latestPosition.latestAreaId) continue;
					if (data.nextAreas == null) continue;
					
					foreach (NextAreaDataModel next in data.nextAreas)
					{
						if (next.areaId != NextAreaId) continue;
						if (next.areaMass == null || next.areaMass.Length == 0) continue;
						
						foreach (AreaMassDataModel mass in next.areaMass)
						{
							if (mass.massId == standingNode.massId)
							{
								createPoint = false;
							}	
						}
						
					}
				}
				if (createPoint)
				{
					ShowCharacter();
				}
			}
		
		
		AreaMapNode standNode = crntCharaStandObj.GetComponent<AreaMapBtnId>().node;
		int standAreaId = standNode.areaId;
		int standMassId = standNode.massId;

		// On a mass: an uncleared mass is walked to again, while a cleared one leads to the mass
		// whose id is one higher, if it exists and is not cleared. For example, standing on
		// cleared Mass_10 leads on to Mass_11.
		if (standMassId > 0)
		{
			if (!IsMassStatusCleared(standMassId))
			{
				Transform mass = this.MassRoot.transform.FindChild("Mass_" + standMassId);
				if (mass != null )
				{
					MassClickMove(mass.gameObject);
				}
			}
			else
			{
				int nextMassId = standMassId + 1;
				Transform mass = this.MassRoot.transform.FindChild("Mass_" + nextMassId);
				if (mass != null )
				{
					AreaMapNode node = mass.gameObject.GetComponent<AreaMapBtnId>().node;
					if (node != null && node.massStatus != (int)AreaMapNode.massEventEndStatus.clear)
					{
						MassClickMove(mass.gameObject);
					}
				}
			}
		}
		else if (standAreaId > 0)
		{
			// On a city: the link from this city to NextAreaId is found, and the character walks
			// to its first mass whose status is not 1. The return stops after the first mass
			// found.
			foreach (AreaMapDataModel data in
			         areas)
			{
				if (data.areaId != standAreaId)
				{
					continue;
				}
				if (data.nextAreas == null)
				{
					continue;
				}
				foreach (NextAreaDataModel next in data.nextAreas)
				{
					if (next.areaId != this.NextAreaId)
					{
						continue;
					}
					if (next.areaMass == null || next.areaMass.Length == 0)
					{
						continue;
					}
					foreach (AreaMassDataModel mass in next.areaMass)
					{
						if (mass.massStatus == 1)
						{
							continue;
						}
						Transform massObj = this.MassRoot.transform.FindChild("Mass_" + mass.massId);
						if (massObj == null) 
						{
							continue;	
						}
						this.MassClickMove(massObj.gameObject);
						return;
					}
				}
			}
		}
		}
	}

	/// <summary>
	/// Handles a city tap. It blocks map and footer input first, then either redirects unlit
	/// cities, rejects taps the tutorial does not allow, or finds a route and moves the character.
	/// Each early exit restores MainCamera to LAYER_DEFAULT.
	/// </summary>
	public void OnAreaButtonClicked (GameObject sender)
	{
		if (forbiddenMove)
		{
			return;
		}
		
		if (MainCamera != null && MainCamera.GetComponent<UICamera> ().eventReceiverMask == 1 << Config.LAYER_NONE)
		{
			return;
		}
		if (MainCamera != null)
		{
			MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		FooterMenuUtility.SetFooterCameraEventMask (Config.LAYER_NONE, false);

		// Unlit cities never start a walk directly; the next-arrow logic may still send the
		// character toward them.
		if (sender != null && !this.IsAreaEnable (sender))
		{
			this.CheckGoToNextMass(sender);
			
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			FooterMenuUtility.SetFooterCameraEventMask (Config.LAYER_FOOTERMENU, false);
			return;
		}
		
		//Do not allow otherwise area push
		if (TutorialManager.IsFirstMap()
		    && (System.Int32.Parse(sender.name.Substring(sender.name.IndexOf('_') + 1)) != 2))
		{
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			return;
		}
		else if (TutorialManager.IsSecondMap()
		         && (System.Int32.Parse(sender.name.Substring(sender.name.IndexOf('_') + 1)) != 3))
		{
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			return;
		}
		else if (TutorialManager.IsThirdMap())
		{
			//Detect Mass Click to inform player
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			return;
		}
		else if (TutorialManager.IsFourthMap())
		{
			//Detect Mass Click to inform player
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			return;
		}
		else if (TutorialManager.IsFifthMap())
		{
			//Detect Mass Click to inform player
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			return;
		}
		else if (TutorialManager.IsSixthMap()
		         && (System.Int32.Parse(sender.name.Substring(sender.name.IndexOf('_') + 1)) != 4))
		{
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			return;
		}
		else if (TutorialManager.IsSeventhMap()
		    && (System.Int32.Parse(sender.name.Substring(sender.name.IndexOf('_') + 1)) != 4))
		{
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			return;
		}
		else if (TutorialManager.IsFirstMaterial())
		{	
			//Detect Mass Click to inform player
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			return;
		}
		else if (TutorialManager.IsFirstQuest())
		{	
			//Detect Mass Click to inform player
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			return;
		}

		// A tap during a walk is dropped and both cameras are restored; the walk in progress keeps
		// its own lock.
		if (this.isCharaMoving)
		{
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			FooterMenuUtility.SetFooterCameraEventMask (Config.LAYER_FOOTERMENU, false);
			return;
		}

		AreaMapNode standNode = this.crntCharaStandObj.GetComponent<AreaMapBtnId>().node;
		AreaMapNode enableNode	= sender.GetComponent<AreaMapBtnId>().node;

		// When Execute returns no nodes there is nothing to walk, and the area page opens at once
		// for the tapped id.
		this.route	= mapGraph.Execute(standNode, enableNode);

		if (route.Count <= 0)
		{
			int id = int.Parse( sender.name.Substring( sender.name.IndexOf( '_')+1 ) );
			if (id > 0)
			{
				this.ShowAreaInfo(id);
			}
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			FooterMenuUtility.SetFooterCameraEventMask (Config.LAYER_FOOTERMENU, false);
			return;
		}

		// The estimated time is the sum of each node's fromEdgeCost divided by the speed, and it
		// is compared with overTimeWape below.
		float totalTime		= 0.0f;

		foreach (AreaMapNode node in route)
		{
			float cost			= node.fromEdgeCost;
			totalTime				+= cost / this.charaMoveSpeed;
		}

		// The standing object is updated before the walk starts, so later route searches begin
		// from the destination.
		this.crntCharaStandObj = sender;
		routeStepCnt = 0;
		forbiddenMove = true;
		if (FooterCamera != null)
		{
			FooterCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		if ( this.overTimeWape <= totalTime)
		{
			this.moveCharaByWape();
		}
		else
		{
			this.MoveCharacterIcon();
		}
	}

	/// <summary>
	/// Tutorial maps one and two open a conversation only for the expected city, and map three does
	/// nothing. Otherwise the chosen area id and name are stored in BattleSelectedModel before
	/// switching cleanly to quest selection.
	/// </summary>
	private void ShowAreaInfo(int area_id)
	{
		//転送で見に行く
		if (TutorialManager.IsFirstMap())
		{
			if (area_id == 2)
			{
				Singleton<PageLoader>.Instance.SetPageActive("conversation_page", true);
			}
		}
		else if (TutorialManager.IsSecondMap())
		{
			if (area_id == 3)
			{
				Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean);
			}
		}
		else if (TutorialManager.IsThirdMap())
		{
			//No city info display
		}
		else
		{
			// On the seventh map the world id is forced to 1 before the area is stored.
			if (TutorialManager.IsSeventhMap())
			{
				BattleSelectedModel battleSelected = BattleSelectedModel.Get();
				battleSelected.worldId = 1;
			}
			BattleSelectedModel battleModel;
			battleModel = BattleSelectedModel.Get();
			battleModel.areaId = area_id;
			
			foreach (AreaMapDataModel data in
			         areas)
			{
				if (data.areaId == area_id)
				{
					battleModel.areaName = data.areaName;
					break;
				}
			}
			
			Singleton<PageSwitchManager>.Instance.SwitchPage("quest_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
			                                                 new QuestSelectionPagePretask(area_id, true));
		}
	}

	//Hack (consider movement of tutorial)
	private void MassClickMove(GameObject sender)
	{
		//Do not allow otherwise mass push
		if (TutorialManager.IsThirdMap()
		    && (System.Int32.Parse(sender.name.Substring(sender.name.IndexOf('_') + 1)) != 10))
		{
			// Tutorial maps three and four allow only Mass_10 and Mass_11 respectively, and the
			// first material step allows no mass at all.
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			return;
		}
		else if (TutorialManager.IsFourthMap()
		         && (System.Int32.Parse(sender.name.Substring(sender.name.IndexOf('_') + 1)) != 11))
		{
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			return;
		}
		else if (TutorialManager.IsFirstMaterial())
		{
			//Detect Mass Click to inform player
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			return;
		}

		if (this.isCharaMoving)
		{
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			return;
		}
		
		AreaMapNode standNode = this.crntCharaStandObj.GetComponent<AreaMapBtnId>().node;
		AreaMapNode enableNode	= sender.GetComponent<AreaMapBtnId>().node;

		this.route	= mapGraph.Execute(standNode, enableNode);
		
		// With no route, a positive id opens event info for mass type 2 and battle info otherwise.
		// totalTime then stays 0, so the walk below starts and returns at once on the empty route,
		// while crntCharaStandObj still becomes the sender.
		if (route.Count <= 0)
		{
			int id = int.Parse( sender.name.Substring( sender.name.IndexOf( '_')+1 ) );
			if (id > 0)
			{
				AreaMapBtnId map = sender.GetComponent<AreaMapBtnId>();
				
				if (map != null && map.node.massType == 2)
				{
					this.ShowEventMassInfo (id);
				}
				else
				{
					this.ShowBattleMassInfo (id);
				}
			}
			else
			{
				if (MainCamera != null)
				{
					MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
				}
				return;
			}
		}
		
		float totalTime		= 0.0f;

		foreach (AreaMapNode node in route)
		{
			float cost			= node.fromEdgeCost;
			totalTime				+= cost / this.charaMoveSpeed;
		}
		
		this.crntCharaStandObj = sender;
		routeStepCnt = 0;
		if ( this.overTimeWape <= totalTime)
		{
			this.moveCharaByWape();
		}
		else
		{
			this.MoveCharacterIcon();
		}
	}

	/// <summary>
	/// Handles a direct mass tap: it ignores taps while locked, then blocks both cameras and sets
	/// forbiddenMove before handing off to MassClickMove.
	/// </summary>
	public void OnMassButtonClicked (GameObject sender)
	{
		if (forbiddenMove)
		{
			return;
		}
		
		if (MainCamera != null && MainCamera.GetComponent<UICamera> ().eventReceiverMask == 1 << Config.LAYER_NONE)
		{
			return;
		}
		if (MainCamera != null)
		{
			MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		forbiddenMove = true;
		if (FooterCamera != null)
		{
			FooterCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		this.MassClickMove (sender);
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
	}

	/// <summary>
	/// The arrow is shown only when ActiveAreas placed it. On tutorial maps three and four it is
	/// pinned to Mass_10 or Mass_11 and bobs from 20 above the mass down onto it.
	/// </summary>
	private void CheckNextArrow()
	{
		if (hasNextCity)
		{
			NextArrow.SetActive(true);
		}
		else
		{
			NextArrow.SetActive(false);
		}
		
		if (TutorialManager.IsThirdMap())
		{
			NextArrow.SetActive(true);
			GameObject mass = GameObject.Find ("Mass_" + 10);
			MarkingTarget = mass;
			NextArrow.transform.localPosition = new Vector3 (mass.transform.localPosition.x, mass.transform.localPosition.y);
			NextArrow.GetComponent<TweenPosition>().from = new Vector3(NextArrow.transform.localPosition.x,
			                                                           NextArrow.transform.localPosition.y + 20,
			                                                           0);
			NextArrow.GetComponent<TweenPosition>().to = new Vector3(NextArrow.transform.localPosition.x,
			                                                         NextArrow.transform.localPosition.y,
			                                                         0);
		}
		else if (TutorialManager.IsFourthMap())
		{
			NextArrow.SetActive(true);
			GameObject mass = GameObject.Find ("Mass_" + 11);
			MarkingTarget = mass;
			NextArrow.transform.localPosition = new Vector3 (mass.transform.localPosition.x, mass.transform.localPosition.y);
			NextArrow.GetComponent<TweenPosition>().from = new Vector3(NextArrow.transform.localPosition.x,
			                                                           NextArrow.transform.localPosition.y + 20,
			                                                           0);
			NextArrow.GetComponent<TweenPosition>().to = new Vector3(NextArrow.transform.localPosition.x,
			                                                         NextArrow.transform.localPosition.y,
			                                                         0);
		}
	}
	
	/// <summary>
	/// Tutorial maps handle their scripted mass locally, and taps on other masses do nothing. In
	/// normal play the battle popup data is requested from the server by mass id.
	/// </summary>
	private void ShowBattleMassInfo (int massId)
	{
		if (TutorialManager.IsThirdMap())
		{

			if (massId == 10)
			{
				NextArrow.SetActive(false);
				Singleton<PageLoader>.Instance.SetPageActive("conversation_page", true);
			}
		}
		else if (TutorialManager.IsFourthMap())
		{

			if (massId == 11)
			{
				NextArrow.SetActive(false);
				Singleton<PageLoader>.Instance.SetPageActive("conversation_page", true);
			}
		}
		else if (TutorialManager.IsFifthMap())
		{
			if (massId == 12)
			{
				NextArrow.SetActive(false);
				Singleton<PageLoader>.Instance.SetPageActive("conversation_page", true);
			}
		}
		else if (TutorialManager.IsSixthMap())
		{
			if (massId == 12)
			{
				NextArrow.SetActive(false);
				Singleton<PageSwitchManager>.Instance.SwitchPage("friend_select_page", 
				                                                 PageSwitchManager.Effect.Loading, 
				                                                 PageSwitchManager.LoadType.Additional,
				                                                 new FriendSelectPretask(false));
			}
		}
		else
		{
			MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<MassBattlePopupRes>(
				"/mass/popup_mass_battle?mass_id=" + massId, OnReceiveMassBattlePopup);
			Singleton<BasicConnectionUtility>.Instance.StartConnection( api, null, PageSwitchManager.Effect.None );
		}
	}

	private void OnReceiveMassBattlePopup (MassBattlePopupRes res)
	{
		// On success the popup model is stored for OnBattleMassYesClicked to read back. On failure
		// map and footer input are given back, because no popup will appear.
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<MassBattlePopupModel>(res.massBattlePopup);
			battleMassPopupController.ShowBattlePopup(res.massBattlePopup);
		}
		else
		{
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
		}
	}

	private void OnBattleMassYesClicked ()
	{
		// A disabled yes collider means a battle is already being started, so repeated taps are
		// ignored.
		if (! battleMassPopupController.yesButton.GetComponent<Collider>().enabled)
		{
			return;
		}

		MassBattlePopupModel res = Singleton<DataBase>.Instance.GetModel<MassBattlePopupModel>();
		
		//battleSelectモデルを礼法
		BattleSelectedModel battleSelected = BattleSelectedModel.Get();
		battleSelected.battleType = BattleType.MASS;
		battleSelected.massId = res.massId;
		
		battleMassPopupController.HideBattlePopup(false);
		
		// The stamina checks run after the selection is recorded. A cost above maximum stamina can
		// never be paid and shows a message; a cost above current stamina offers energy purchase.
		// For example, cost 12 with max 10 shows the max message, and cost 12 with 8 of 20 shows
		// the purchase window.
		if (userData.staminaMax < res.useStamina)
		{
			battleMassPopupController.ShowMaxStaminaNotEnough();
		}
		else if (userData.stamina < res.useStamina)
		{
			battleMassPopupController.ShowBuyEnergyWindow();
		}
		else
		{
			battleMassPopupController.yesButton.GetComponent<Collider>().enabled = false;
			this.HideEncounterBattlePopup();
			
			//パーティ編成画面への遷移をコーディング
			Singleton<PageSwitchManager>.Instance.SwitchPage("friend_select_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Additional,
			                                                 new FriendSelectPretask(false));
		}
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}
	
	public void DefaultCameraStatusPanel()
	{
		//回復画面から戻ってきても処理を継続できるように
		LayerManager.ChangeLayerRecursively(this.AnchorTopLeft.transform, Config.LAYER_DEFAULT);
	}
	/// <summary>
	/// Hides the battle popup object directly; this is called by the yes handler just before the
	/// page switch.
	/// </summary>
	public void HideEncounterBattlePopup()
	{
		this.battleMassPopupController.battlePopup.SetActive(false);
	}
	
	/// <summary>
	/// Closing the popup gives map and footer input back.
	/// </summary>
	private void OnBattleMassNoClicked ()
	{
		battleMassPopupController.HideBattlePopup(true);
		if (MainCamera != null)
		{
			MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}
	
	//クエストバトル制御
	private void ShowEventMassInfo (int massId)
	{
		// Asks the server for the event mass reward; the reply goes to OnReceiveMassReward.
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<MassRewardRes>(
			"/mass/get_mass_reward?mass_id=" + massId, OnReceiveMassReward);
		Singleton<BasicConnectionUtility>.Instance.StartConnection( api, null, PageSwitchManager.Effect.None );
	}

	private void OnReceiveMassReward (MassRewardRes res)
	{
		// On success the reward is stored and shown, the mass is marked cleared on screen with its
		// box hidden, and the whole area map is fetched again so counts and openings update.
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<MassRewardModel>(res.massReward);
			battleMassPopupController.ShowEventPopup(res.massReward);
			
			Transform mass = this.MassRoot.transform.FindChild("Mass_" + res.massReward.massId);
			if (mass != null )
			{
				SetMassEnable(mass.gameObject, (int)AreaMapNode.massEventEndStatus.clear);
				SetMassBoxActive(mass.gameObject, 
				                 (int)AreaMapNode.massEventEndStatus.clear,
				                 false);
			}
			
			//最新マップ数集計
			BattleSelectedModel battleSelected = BattleSelectedModel.Get();
			MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<AreaMapListRes>(
				"/map/get_area_map?field_id=" + battleSelected.fieldId +
				"&world_id=" + battleSelected.worldId, OnReceiveAreaMapList);
			Singleton<APIManager>.Instance.StartConnection(api);
		}
		else
		{
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
			if (MainCamera != null)
			{
				MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
		}
	}

	/// <summary>
	/// On success the stored area and latest-position models are replaced and the cities and masses
	/// are reapplied. The latestPosition field still holds the object read in OnEnable.
	/// </summary>
	private void OnReceiveAreaMapList (AreaMapListRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<AreaMapDataModel[]>(res.areaMapList);
			Singleton<DataBase>.Instance.SetModel<LatestPositionModel>(res.latestPosition);
			
			this.areas = Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
			this.ActiveAreas(this.areas);
			// The road template is made active again so that road clones created during the
			// rebuild start active.
			this.RoadPrefab.SetActive(true);
			this.ActiveMasses(this.areas);
			this.RoadPrefab.SetActive(false);
			
		}
		else
		{
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	/// <summary>
	/// Closing the reward popup also hides the tutorial hand and restores the footer layer.
	/// </summary>
	private void OnEventMassOkClicked ()
	{
		this.battleMassPopupController.HideEventPopup();

		SetNextHighlightingHand(false);
		
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}

	private void OnEventMassToPresentBoxClicked ()
	{
		this.battleMassPopupController.HideEventPopup();

		Singleton<PageSwitchManager>.Instance.SwitchPage("present_box_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
		                new PresentBoxPagePretask());

		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// Picks the standing object: Mass_11 when the tutorial controls the next step, otherwise the
	/// saved city (type 0) or saved mass. If none of these exists, DefaultLatestCity from
	/// ActiveAreas is used.
	/// </summary>
	private void ShowCharacter()
	{
		Transform point = null;
		if (TutorialManager.IsNextStepIsControledByTutorial())
		{
			point = MassRoot.transform.FindChild("Mass_" + 11);
		}
		else if (latestPosition.latestType == 0)
		{
			point = AreaRoot.transform.FindChild("City_" + latestPosition.latestAreaId);
		}
		else
		{
			point = MassRoot.transform.FindChild("Mass_" + latestPosition.latestMassId);
		}

		if ( point != null )
		{
			crntCharaStandObj = point.gameObject;
			charaIcon.transform.localPosition = point.gameObject.transform.localPosition;
		}
		else	//一度もない時は0,0に表示
		{
			//crntCharaStandObj　ホームボタンを押した時のため
			crntCharaStandObj = DefaultLatestCity;
			charaIcon.transform.localPosition = DefaultLatestCity.transform.localPosition;
		}
	}

	/// <summary>
	/// Replaces the route with its last two nodes, puts the icon on the second-to-last and walks
	/// only the final leg. Route [A, B, C, D] becomes [C, D], so a route must hold at least two
	/// nodes here.
	/// </summary>
	private void moveCharaByWape()
	{
		List<AreaMapNode> nroute = new List<AreaMapNode>();
		nroute.Add(route[route.Count - 2]);
		nroute.Add(route[route.Count - 1]);
		route = new List<AreaMapNode>();
		route = nroute;
		this.charaIcon.transform.localPosition = route[0].pos;
		this.MoveCharacterIcon();
	}

	/// <summary>
	/// Tweens the icon to the current route node at constant speed. The update and complete
	/// callbacks are found by method name on this object, and both cameras stay blocked while
	/// walking.
	/// </summary>
	private void MoveCharacterIcon()
	{
		if (route.Count <= 0)
		{return;}

		Hashtable hash = new Hashtable ();
		hash["position"] = route[routeStepCnt].pos;
		hash["islocal"] = true;
		hash["speed"] = charaMoveSpeed;
		hash["easetype"] = "linear";
		hash["onupdate"] = "UpdateCharaMove";
		hash["onupdatetarget"] = gameObject;
		hash["oncomplete"] = "OnCompleteCharaMoveTween";
		hash["oncompletetarget"] = gameObject;
		iTween.MoveTo (charaIcon, hash);

		this.isCharaMoving = true;
		SetMainCameraEnable(false);
		SetFooterCameraEnable(false);
		FooterMenuUtility.SetFooterCameraEventMask (Config.LAYER_NONE, false);
		charaIcon.GetComponent<Animator>().SetBool("walk", true);

		this.befCharaPos = charaIcon.transform.localPosition;
	}

	//キャラの向きを進行方向で変更
	private void UpdateCharaMove()
	{
		// The sprite is flipped by the sign of its x scale: it faces left when the whole-number x
		// drops and right when it rises. Equal values leave it unchanged.
		Vector3 currentPos = charaIcon.transform.localPosition;
		
		if (((int)currentPos.x) < ((int)befCharaPos.x))
		{
			if (charaIcon.transform.localScale.x > 0)
			{
				charaIcon.transform.localScale = new Vector3(charaIcon.transform.localScale.x * -1, charaIcon.transform.localScale.y, charaIcon.transform.localScale.z);
			}
		}
		else if (((int)currentPos.x) > ((int)befCharaPos.x))
		{
			if (charaIcon.transform.localScale.x < 0)
			{
				charaIcon.transform.localScale = new Vector3(Math.Abs(charaIcon.transform.localScale.x), charaIcon.transform.localScale.y, charaIcon.transform.localScale.z);
			}
		}
		
		this.befCharaPos = currentPos;
	}

	private void OnCompleteCharaMoveTween()
	{
		// Each finished tween starts the next node until the last one. A route of three nodes
		// walks indices 0, 1 and 2, then finishes on route[2].
		if (routeStepCnt < route.Count - 1)
		{
			routeStepCnt++;
			MoveCharacterIcon();
		}
		else
		{
			charaIcon.GetComponent<Animator>().SetBool("walk", false);
			isCharaMoving = false;
			this.OnFinishCharaMove (route[routeStepCnt]);
		}
	}

	/// <summary>
	/// Arrival opens quest selection for a city, a battle popup for mass type 1, or reward info for
	/// type 2. Only the footer mask is restored here; the main camera is restored by those popups
	/// or handlers.
	/// </summary>
	private void OnFinishCharaMove (AreaMapNode node)
	{
		if (node.areaId > 0)
		{
			this.ShowAreaInfo(node.areaId);
		}
		else if (node.massId > 0 && node.massType == 1)
		{
			this.ShowBattleMassInfo(node.massId);
		}
		else if (node.massId > 0 && node.massType == 2)
		{
			this.ShowEventMassInfo(node.massId);
		}
		FooterMenuUtility.SetFooterCameraEventMask (Config.LAYER_FOOTERMENU, false);
	}

	/// <summary>
	/// Banner links decide the action: "home_page" does nothing, and "quest_selection_page" first
	/// copies the banner's area, field, world and quest into BattleSelectedModel.
	/// </summary>
	public void OnEventBannerClicked(GameObject sender)
	{
		BannerInfoModel targetBanner = this.GetBannerModelFromButton(sender);
		if (targetBanner == null) return;

		string link = targetBanner.link;

		if(link == "home_page") return;
		if(link == "quest_selection_page")
		{
			BattleSelectedModel battleSelected	=	BattleSelectedModel.Get();
			battleSelected.areaId		=	targetBanner.areaId;
			battleSelected.fieldId		=	targetBanner.fieldId;
			battleSelected.worldId		=	targetBanner.worldId;
			battleSelected.questId		=	targetBanner.questId;
			battleSelected.IsBanner		=	true;
		}

		// 今はサモンしか通さない　 pagetypeだと仕様が分からない
		ConnectionTask PageTask = PretaskUtility.getPagePretask(link);
		// Links with a registered pretask switch pages cleanly; any other link goes to
		// SwitchToSummonPage.
		if(PageTask != null)
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage(link, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
			                                                 PageTask);
		}
		else
		{
			this.SwitchToSummonPage(link);
		}
	}
	//将石獲得画面への遷移処理
	public void OnCompositionButtonClicked()
	{
		// Always switches cleanly to enhancement base card selection with its pretask.
		Singleton<PageSwitchManager>.Instance.SwitchPage("enhancement_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
		                                                 new EnhancementPagePretask());
	}
	/// <summary>
	/// Blocks map taps, and one second later hides the acquisition frame, opens the summon tutorial
	/// overlay and footer, then gives taps back one second after that through EnableCamera.
	/// </summary>
	public void ShowFirstSummonMenu()
	{
		if (MainCamera != null)
		{
			MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		Singleton<CoroutineUtility>.Instance.WaitAndExecute(1f, () => {
			//Hide frame of aquisition message
			GameObject banner = GameObject.Find("Sprite_Info");
			if (banner != null) banner.SetActive(false);
			Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
			FooterMenuUtility.ShowFooterMenuTutorialSummon();
			FooterMenuUtility.SetEffectCameraColliderStatus(true);
			
			StartCoroutine(this.EnableCamera());
		});
	}
	/// <summary>
	/// Restores map taps after a one-second delay, so a tap during a page transition cannot start a
	/// move.
	/// </summary>
	private IEnumerator EnableCamera() {
		yield return new WaitForSeconds(1f);
		
		if (MainCamera != null)
		{
			MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
	}

	/// <summary>
	/// Tutorial data is written into the stored models in place by array index, so this assumes at
	/// least four areas in the server's order. Later steps build on it: step 7 calls 5, step 8
	/// calls 7, and steps 10, 13 and 20 call 8, each changing the result further.
	/// </summary>
	private void MakeStep5Data()
	{
		AreaMapDataModel[] models = (AreaMapDataModel[])Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
		models[1].nextIconOnFlag = 1;
		//Close road to tutorial first battle mass
		this.HideRoadImgAndCloseRoad(models[1].nextAreas[1]);
		models[2].nextIconOnFlag = 0;
		this.HideRoadImgAndCloseRoad(models[2].nextAreas);
		models[3].nextIconOnFlag = 0;
		models[3].questNum = 0;

		// The character is placed on city 1 (type 0), with no mass.
		LatestPositionModel model   = (LatestPositionModel)Singleton<DataBase>.Instance.GetModel<LatestPositionModel>();
		model.latestType = 0;
		model.latestAreaId = 1;
		model.latestMassId = 0;
	}

	/// <summary>
	/// An empty array is left unchanged; otherwise each link is closed in turn.
	/// </summary>
	private void HideRoadImgAndCloseRoad(NextAreaDataModel[] nexts)
	{
		if (nexts.Length == 0) {}
		else
		{
			foreach(NextAreaDataModel next in nexts)
			{
				HideRoadImgAndCloseRoad(next);
			}
		}
	}

	private void HideRoadImgAndCloseRoad(NextAreaDataModel next)
	{
		next.showRoadImg = 0;
		next.roadOpenFlag = 0;
		this.DisableMassState(next);
	}

	/// <summary>
	/// Sets every mass on the link to -1. For a link with no masses the array is simply left as it
	/// is.
	/// </summary>
	private void DisableMassState(NextAreaDataModel next)
	{
		if (next.areaMass.Length == 0) {}
		else
		{
			foreach (AreaMassDataModel mass in next.areaMass)
			{
				mass.massStatus = -1;	//Make massStatus nagative
			}
		}
	}

	private void MakeStep7Data()
	{
		MakeStep5Data();
		
		AreaMapDataModel[] models = (AreaMapDataModel[])Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
		// The arrow moves from the second area to the third, and the character stands on city 2.
		models[1].nextIconOnFlag = 0;
		models[2].nextIconOnFlag = 1;
		
		LatestPositionModel model   = (LatestPositionModel)Singleton<DataBase>.Instance.GetModel<LatestPositionModel>();
		model.latestType = 0;
		model.latestAreaId = 2;
		model.latestMassId = 0;
	}
	private void MakeStep8Data()
	{
		MakeStep7Data();
		
		AreaMapDataModel[] models = (AreaMapDataModel[])Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
		models[2].nextIconOnFlag = 0;
		// The first two masses of the third area's first link are rewritten as masses 10 and 11
		// between areas 3 and 4. Mass 10 is open (status 0) and mass 11 locked (-1), in order 1
		// and 2.
		models[2].nextAreas[0].areaMass[0].massId 		= 10;
		models[2].nextAreas[0].areaMass[0].fromAreaId	= 3;
		models[2].nextAreas[0].areaMass[0].nextAreaId	= 4;
		models[2].nextAreas[0].areaMass[0].massOrderId	= 1;
		models[2].nextAreas[0].areaMass[0].massType		= 1;
		models[2].nextAreas[0].areaMass[0].massStatus	= 0;
		models[2].nextAreas[0].areaMass[1].massId 		= 11;
		models[2].nextAreas[0].areaMass[1].fromAreaId	= 3;
		models[2].nextAreas[0].areaMass[1].nextAreaId	= 4;
		models[2].nextAreas[0].areaMass[1].massOrderId	= 2;
		models[2].nextAreas[0].areaMass[1].massType		= 1;
		models[2].nextAreas[0].areaMass[1].massStatus	= -1;
		
		LatestPositionModel model   = (LatestPositionModel)Singleton<DataBase>.Instance.GetModel<LatestPositionModel>();
		model.latestType = 0;
		model.latestAreaId = 3;
		model.latestMassId = 0;
	}
	private void MakeStep10Data()
	{
		MakeStep8Data();
		
		AreaMapDataModel[] models = (AreaMapDataModel[])Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
		// Mass 10 is cleared and 11 opened, and the character stands on mass 10 (latestType 1).
		models[2].nextAreas[0].areaMass[0].massStatus	= 1;
		models[2].nextAreas[0].areaMass[1].massStatus	= 0;
		
		LatestPositionModel model   = (LatestPositionModel)Singleton<DataBase>.Instance.GetModel<LatestPositionModel>();
		model.latestType = 1;
		model.latestAreaId = 0;
		model.latestMassId = 10;
	}
	
	private void MakeStep13Data()
	{
		MakeStep8Data();
		
		AreaMapDataModel[] models = (AreaMapDataModel[])Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
		// Both tutorial masses are cleared and the character stands on mass 11.
		models[2].nextAreas[0].areaMass[0].massStatus	= 1;
		models[2].nextAreas[0].areaMass[1].massStatus	= 1;

		LatestPositionModel model   = (LatestPositionModel)Singleton<DataBase>.Instance.GetModel<LatestPositionModel>();
		model.latestType = 1;
		model.latestAreaId = 0;
		model.latestMassId = 11;
	}
	private void MakeStep20Data()
	{
		MakeStep8Data();
		
		AreaMapDataModel[] models = (AreaMapDataModel[])Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
		// The road to area 4 opens with both masses cleared, the fourth area gets the arrow and a
		// fixed name, and the character stands on mass 11.
		models[2].nextAreas[0].roadOpenFlag	= 1;
		models[2].nextAreas[0].areaMass[0].massStatus	= 1;
		models[2].nextAreas[0].areaMass[1].massStatus	= 1;
		
		models[3].nextIconOnFlag = 1;
		models[3].areaName = "港町リーザ";
		
		LatestPositionModel model   = (LatestPositionModel)Singleton<DataBase>.Instance.GetModel<LatestPositionModel>();
		model.latestType = 1;
		model.latestType = 1;
		model.latestMassId = 11;
	}
	
	//素材クエスト用チュートリアル
	private void MakeStep62Data()		
	{
		// Replaces the first area with a new instance that has the arrow on and a single link to
		// area 19, with its road image shown and the road closed. The character is placed on city
		// 18.
		AreaMapDataModel[] models = (AreaMapDataModel[])Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
		models[0] = ScriptableObject.CreateInstance<AreaMapDataModel>();
		models[0].nextIconOnFlag = 1;
		models[0].areaName = "地上界の門";
		
		models[0].nextAreas = new NextAreaDataModel[1];
		models[0].nextAreas[0] = ScriptableObject.CreateInstance<NextAreaDataModel>();
		models[0].nextAreas[0].areaId			= 19;
		models[0].nextAreas[0].showRoadImg		= 1;
		models[0].nextAreas[0].roadOpenFlag		= 0;
		
		LatestPositionModel model   = (LatestPositionModel)Singleton<DataBase>.Instance.GetModel<LatestPositionModel>();
		model.latestType = 0;
		model.latestAreaId = 18;
		model.latestMassId = 0;
	}

	/// <summary>
	/// Switches map taps between LAYER_DEFAULT and LAYER_NONE; the camera component itself stays
	/// enabled.
	/// </summary>
	public void SetMainCameraEnable(bool enable)
	{
		if (enable)
		{
			MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		else
		{
			MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
	}

	/// <summary>
	/// The footer camera is made usable on LAYER_FRONT2D, the same mask that SetCharacterVisible
	/// sets.
	/// </summary>
	public void SetFooterCameraEnable(bool enable)
	{
		if (enable)
		{
			FooterCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;
		}
		else
		{
			FooterCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
	}

	/// <summary>
	/// Each banner is a child clone of EventBannerBase under EventBanners.
	/// </summary>
	public GameObject CreateEventBannerItem()
	{
		return NGUITools.AddChild (this.EventBanners, this.EventBannerBase);
	}

	/// <summary>
	/// Only active children are destroyed, so inactive ones such as the banner template are kept.
	/// Unity destroys them at the end of the frame, and the list is replaced so the new clones
	/// start from index 0.
	/// </summary>
	public void clearEventBanners()
	{
		foreach(Transform child in EventBanners.transform)
		{
			if( !(child.gameObject.activeSelf))continue;
			
			GameObject.Destroy(child.gameObject);
		}
		
		EventBannerObjects = new List<GameObject>();
	}
}
