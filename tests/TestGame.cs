using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The engine loop and the game's singletons are one state per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One server stand-in and one game, started from GameStart as the player does, shared by the tests.
public static class TestGame
{
	static GameServer server;

	public static GameServer Server
	{
		get {
			if (server == null) {
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				server = GameServer.Start(port);
				// its listener closed as the tests' domain unloads, so that its thread is not left waiting in a native call as the runtime shuts down
				AppDomain.CurrentDomain.DomainUnload += (sender, e) => server.Stop();
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);
			}
			return server;
		}
	}

	// Signs in and opens the title page once; later calls find it done. A game that an earlier
	// test left stuck (a dialog waiting, a switch not over) is dropped and started again. An error an earlier test's page kept (a refused
	// summon's, shown and kept by the summon page) is not this test's: the next page would take its error path instead of going on.
	public static void Start()
	{
		_ = Server;
		if (GameObject.Find("GameStart") != null && !Run(Ready, 5)) {
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>()) {
				if (go.transform.parent == null) UnityEngine.Object.DestroyImmediate(go);
			}
		}
		if (GameObject.Find("GameStart") == null) {
			new GameObject("GameStart").AddComponent<GameStart>();
		}
		Assert.True(Run(Ready));
		Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>();
	}

	static bool Ready()
	{
		return Model<UserDataModel>() != null && GameObject.Find("main_scene") != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching();
	}

	public static T Model<T>() where T : class
	{
		return Singleton<DataBase>.Instance.GetModel<T>();
	}

	// frames for that many seconds of game time (30 a second), each after the server has answered what was sent
	public static bool Run(Func<bool> done, double seconds = 30)
	{
		return EngineLoop.RunUntil(done, (int)(seconds * 30));
	}

	// A page switch with its pretask, as the controllers ask for it; returns when the switch is over.
	public static void Switch(string page, ConnectionTask pretask)
	{
		Start();
		bool finished = false;
		Singleton<PageSwitchManager>.Instance.SwitchPage(page, PageSwitchManager.Effect.PretaskNone, PageSwitchManager.LoadType.Normal, pretask, () => finished = true);
		Assert.True(Run(() => finished && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
	}

	// One call through APIManager, as the controllers send it; returns its response.
	public static R Call<R>(Func<Action<R>, MsgPackDataAPI> create) where R : class
	{
		Start();
		R res = null;
		Singleton<APIManager>.Instance.StartConnection(create(r => res = r));
		Assert.True(Run(() => res != null));
		return res;
	}

	// The battle of the quest chosen (of any kind), started by its pretask on stamina and gate keys lent by the test.
	public static BattleDataModel StartBattle()
	{
		UserDataModel user = Server.User;
		int stamina = user.stamina, keys = user.gateKey;
		user.stamina = user.staminaMax;
		user.gateKey = Mathf.Max(keys, 1);
		Switch("battle_page", new BattlePreTask());
		user.stamina = stamina;
		user.gateKey = keys;
		return Model<BattleDataModel>();
	}

	// The battle page's switch to the result page with its pretask (an error kept by an earlier page is not this result's).
	public static void ShowResult(BattleResultModel result)
	{
		Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>();
		bool done = false;
		Singleton<PageSwitchManager>.Instance.SwitchPage("battle_scene_pages/quest_result_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new BattleEndPreTask(result), () => done = true);
		Assert.True(Run(() => done && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
	}

	// A named child (with these components) that the code finds by its path; the path's missing parents are made too.
	public static GameObject Child(GameObject parent, string path, params Type[] components)
	{
		GameObject go = parent;
		foreach (string name in path.Split('/')) {
			Transform found = go.transform.FindChild(name);
			if (found == null) {
				GameObject made = new GameObject(name);
				made.transform.parent = go.transform;
				found = made.transform;
			}
			go = found.gameObject;
		}
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	// A tap on a button a page registered: registration lands a frame later, and taps are off while a page switch runs.
	public static void Click(GameObject button)
	{
		Assert.True(Run(() => !Singleton<PageSwitchManager>.Instance.IsPageSwitching() && button.GetComponent<UICustomButtonMessage>() != null));
		button.SendMessage("OnClick");
	}

	// A controller as its page prefab holds it (its parts as Fill makes them), woken once `setup` has added what its code finds by name
	// or index; one that the test drives before it wakes (or a hidden template) is left asleep.
	public static T Prefab<T>(Action<T> setup = null, bool wake = true) where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T c = Fill(go.AddComponent<T>());
		if (setup != null) setup(c);
		if (wake) go.SetActive(true);
		return c;
	}

	// A component's parts as its prefab held them, each a child of the component's object (so a cloned row has its own): each unset
	// field shown in the editor that holds an object, a widget or a camera gets a child of its own (an object a sprite button with a
	// collider, a camera an NGUI one; five for an array, other arrays empty); grouped fields ([Serializable] classes) are filled the
	// same way. Another controller (the scene's NetUICon, another page's) is not the prefab's: its code finds it.
	public static T Fill<T>(T c) where T : Component
	{
		Fill(c, c.transform);
		return c;
	}

	static void Fill(object o, Transform at)
	{
		foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => !f.IsDefined(typeof(HideInInspector), true))) {
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			object v = f.GetValue(o);
			if (!f.FieldType.IsArray && t.IsClass && t.IsSerializable && t.Assembly == typeof(PageRoot).Assembly && !typeof(UnityEngine.Object).IsAssignableFrom(t)) {
				if (v == null) f.SetValue(o, v = Activator.CreateInstance(t));
				Fill(v, at);
				continue;
			}
			if (v is UnityEngine.Object u && u != null || v is Array a && a.Length > 0) continue;
			if (t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.Name.EndsWith("Controller"))) {
				if (f.FieldType.IsArray && v == null) f.SetValue(o, Array.CreateInstance(t, 0));
				continue;
			}
			Array parts = Array.CreateInstance(t, f.FieldType.IsArray ? 5 : 1);
			for (int i = 0; i < parts.Length; i++) {
				GameObject part = new GameObject(f.Name);
				part.transform.parent = at;
				if (t == typeof(GameObject)) {
					part.AddComponent<BoxCollider>();
					part.AddComponent<UISprite>();
					part.AddComponent<UIButton>();
				}
				if (t == typeof(Camera)) part.AddComponent<UICamera>();
				parts.SetValue(t == typeof(GameObject) ? (object)part : part.AddComponent(t), i);
			}
			f.SetValue(o, f.FieldType.IsArray ? parts : parts.GetValue(0));
		}
	}

	// Numbered parts (name0, name1, …) of a page for a list its code indexes, each a child with a collider and this component.
	public static T[] Parts<T>(Component page, string name, int count) where T : Component => Enumerable.Range(0, count).Select(i => Child(page.gameObject, name + i, typeof(BoxCollider), typeof(T)).GetComponent<T>()).ToArray();

	// The quest result page as its prefab holds it over the battle, with these steps (hidden until it shows them); the player's taps on it
	// go on until it has left for the page that the battle returns to.
	public static void ResultPage(params QuestResultStepController[] steps)
	{
		GameObject go = new GameObject("quest_result_page");
		go.SetActive(false);
		QuestResultPageController page = Fill(go.AddComponent<QuestResultPageController>());
		page.NGUICamera.AddComponent<UICamera>();
		page.steps = steps;
		foreach (QuestResultStepController step in steps) step.transform.parent = go.transform;
		bool left = false;
		go.SetActive(true);
		Assert.True(Run(() => {
			left |= Singleton<PageSwitchManager>.Instance.IsPageSwitching();
			if (!left) go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			return left && !Singleton<PageSwitchManager>.Instance.IsPageSwitching();
		}, 60));
	}

	// The footer menu as its page prefab holds it, two levels down: its rows of buttons and the summon button's event badge, its button
	// groups' show animations, its cameras.
	public static FooterMenuPageController FooterPage() => Prefab<FooterMenuPageController>(f => {
		f.transform.parent = Child(new GameObject("footer_menu_page"), "Anchor").transform;
		f.FooterButtonArray = Parts<UISprite>(f, "Footer", 6).Select(b => b.gameObject).ToArray();
		f.UnitButtonArray = Parts<UISprite>(f, "Unit", 6).Select(b => b.gameObject).ToArray();
		f.QuestButtonArray = Parts<UISprite>(f, "Quest", 3).Select(b => b.gameObject).ToArray();
		f.OtherButtonArray = Parts<UISprite>(f, "Other", Enum.GetValues(typeof(FooterMenuUtility.OtherButtonType)).Length).Select(b => b.gameObject).ToArray();
		Child(f.SummonButtonBubble, "Sprite_Event");
		f.NGUICamera.gameObject.AddComponent<Camera>();
		f.EffectCamera.gameObject.AddComponent<UISprite>();
		string[] clips = { "Footermenuappearsanim", "Footermenu_Quest", "Footermenu_Unit", "Footermenu_Other" };
		GameObject[] groups = { f.FooterButtonGroup, f.QuestButtonGroup, f.UnitButtonGroup, f.OtherButtonGroup };
		for (int i = 0; i < groups.Length; i++) groups[i].AddComponent<Animation>().AddClip(new AnimationClip(), clips[i]);
	});

	// Reads from the server, as the pages' pretasks read them: the user, the present box and its count, the units, a party holding units.
	public static UserDataModel ReadUser() => Call<UserDataRes>(done => MsgPackDataAPI.CreateConnection("/user", done)).user;

	public static PresentBoxTopModel PresentBox() => Call<PresentBoxTopRes>(done => MsgPackDataAPI.CreateConnection("/present", done)).presentIndex;

	public static int PresentCount() => Call<HomeDataRes>(done => MsgPackDataAPI.CreateConnection("/present/getCount/", done)).homeData.presentNumOnCircle;

	public static UnitSimpleModel[] Units() => Call<UnitListRes>(done => MsgPackDataAPI.CreateConnection("/unit/get_unit_list", done)).unitList.unitList;

	public static int PartyWithUnits() => Call<PartyRes>(done => MsgPackDataAPI.CreateConnection("/battle/get_parties", done)).partyList.First(p => p.partyUnit.Any(u => u.unitDataId != 0)).partyDataId;

	// The partner page (with its pretask) and its button on the entry of the partner picked, which opens the party page with its pretask.
	public static PartnerDataModel ChoosePartner(Func<PartnerDataModel, bool> pick)
	{
		Switch("friend_select_page", new FriendSelectPretask(false));
		Assert.NotNull(Model<LoadingTipsModel>());
		PartnerDataModel partner = Model<PartnerDataModel[]>().First(pick);
		GameObject entry = new GameObject("partner"), page = new GameObject("friend_select_page");
		entry.SetActive(false);
		page.SetActive(false);
		entry.AddComponent<FriendSelectBaseController>().model = partner;
		FriendSelectPageController friendSelect = page.AddComponent<FriendSelectPageController>();
		friendSelect.Cam = page.AddComponent<UICamera>();
		friendSelect.OnFriendSelectButtonClicked(entry);
		Assert.True(Run(() => !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		UnityEngine.Object.Destroy(entry);
		UnityEngine.Object.Destroy(page);
		return partner;
	}

	// The parties read again with no partner, so that later battles are fought without the one a test chose (the server keeps a choice until
	// the next).
	public static void DropPartner() => Call<PartyRes>(done => MsgPackDataAPI.CreateConnection("/battle/get_parties", done));

	// The party page as its prefab holds it (five parties of five slots, each a frame with its status, on a selector panel; the party buttons;
	// the boost items' row template in its grid). Once its start button is registered, an empty party's button hides it, and the button of
	// the party holding units shows it again and chooses that party; in the tutorial's quests, whose page keeps its first party, the start
	// button is only waited for.
	public static PartySelectPageController PartySelectPage(bool choose = true)
	{
		PartySelectPageController page = Prefab<PartySelectPageController>(p => {
			p.Panel.AddComponent<SelectorPanel>();
			p.Panel.AddComponent<UIDraggablePanel>();
			GameObject grid = Child(p.Panel, "Grid", typeof(UIGrid));
			for (int i = 0; i < 5; i++) {
				p.PartyButton[i].name = "Button_Party_" + (i + 1);
				p.PartyButton[i].AddComponent<UIToggle>();
				p.Parties[i].transform.parent = grid.transform;
				for (int k = 1; k <= 5; k++) {
					GameObject frame = Child(p.Parties[i], "Units/Unit_Sprite_BG_" + k);
					PartySelectBaseController c = frame.AddComponent<PartySelectBaseController>();
					c.BGSprite = frame.AddComponent<UISprite>();
					c.Status = Child(frame, "Sprite_Bg/Sprite_Status_Bg");
					Fill(Fill(c).Status.AddComponent<UnitStatusBaseController>());
				}
			}
			p.UseItemGrid.AddComponent<UIGrid>();
			p.PartySelectBoostItemBase.transform.parent = p.UseItemGrid.transform;
			Fill(p.PartySelectBoostItemBase.AddComponent<PartySelectBoostItemBaseController>());
		});
		Assert.True(Run(() => page.StartButton.GetComponent<UICustomButtonMessage>() != null));
		if (!choose) {
			Assert.True(Run(() => page.StartButton.GetComponent<BoxCollider>().enabled));
			return page;
		}
		Func<PartyModel, bool> units = p => p.partyUnit.Any(u => u.unitDataId != 0 && u.isPartnerUnit == 0);
		Click(page.PartyButton[Array.FindIndex(Model<PartyModel[]>(), p => !units(p))]);
		Assert.False(page.StartButton.activeSelf);
		Click(page.PartyButton[Array.FindIndex(Model<PartyModel[]>(), p => units(p))]);
		Assert.True(page.StartButton.activeSelf);
		Assert.True(Run(() => page.StartButton.GetComponent<BoxCollider>().enabled));
		return page;
	}

	// The unit card prefab (UnitBaseController), kept hidden: a unit card (UnitCard) taking taps in a list.
	public static UnitBaseController Card()
	{
		GameObject go = new GameObject(typeof(UnitBaseController).Name);
		go.SetActive(false);
		go.AddComponent<BoxCollider>();
		go.AddComponent<UIButtonColorCurve>();
		return UnitCard(go);
	}

	// The unit list page (unit_top_page) as its prefab holds it under this scene root, opened as its root opens it after the pretask (Init): its
	// titles, its detail window hidden, its grid of pooled cards (a card for each unit listed; if not pooled, none: the page makes
	// its own) in a clipped draggable panel.
	public static UnitTopPageController UnitTopPage(GameObject scene, bool pooled = true)
	{
		UnitTopPageController top = Prefab<UnitTopPageController>(p => {
			p.transform.parent = scene.transform;
			p.UnitBase = Card().gameObject;
			Child(p.UnitTopTitle, "Label_title", typeof(UIGradientLabel));
			Child(p.UnitTopTitle, "Label_Hint", typeof(UILabel));
			p.DetailGroupWindow.SetActive(false);
			p.UIGrid.transform.parent = Child(p.gameObject, "Panel", typeof(UIPanel), typeof(UIDraggablePanel)).transform;
			p.UIGrid.transform.parent.GetComponent<UIPanel>().clipRange = new Vector4(0, 0, 600, 600);
			p.UIGrid.AddComponent<UIGrid>().cellHeight = 10;
			p.UIGrid.AddComponent<UIWrapContent>();
			if (pooled) foreach (UnitSimpleModel u in Model<UnitListModel>().unitList) NGUITools.AddChild(p.UIGrid, p.UnitBase).SetActive(true);
		});
		top.Init();
		return top;
	}

	// The unit detail page's parts that its code looks up, as its prefab holds them, its sale windows hidden.
	public static void UnitDetailPrefab(UnitDetailPageController p)
	{
		p.NGUICamera.AddComponent<UICamera>();
		p.SpriteEvolution.gameObject.AddComponent<BoxCollider>();
		Child(p.gameObject, "Sprite_4_Profile", typeof(UISprite));
		p.ExpProgressBar.AddComponent<UISlider>();
		foreach (GameObject story in new[] { p.StoryButton1, p.StoryButton2 }) Child(story, "Label", typeof(UILabel));
		foreach (GameObject gauge in new[] { p.Skill1, p.Skill2, p.Skill3, p.Skill4, p.Skill5, p.Skill6 }) {
			for (int i = 0; i < 4; i++) Child(gauge, i.ToString(), typeof(UISprite));
		}
		p.SaleWindow.Window.SetActive(false);
		p.SaleWindow.ConfirmationWindow.SetActive(false);
	}

	// A unit card as its prefab holds it (its phases' animations, its stars' atlas), on this object.
	public static UnitBaseController UnitCard(GameObject go)
	{
		UnitBaseController c = Fill(go.AddComponent<UnitBaseController>());
		c.StarSprite.atlas = new GameObject("card_atlas").AddComponent<UIAtlas>();
		c.StarSprite.atlas.spriteList = Enumerable.Range(1, 7).SelectMany(n => new[] { "s", "g" }.Select(kind => new UISpriteData { name = "card_star_" + kind + "_0" + n, width = 20 * n })).ToList();
		foreach (GameObject phase in new[] { c.PhaseSprite, c.PhaseSprite2, c.PhaseSprite3, c.PhaseSprite4 }) Child(phase, "Card_Animation");
		return c;
	}

	// The pentagram page as its prefab holds it: the chart's five area roots that its nodes and lines are drawn under, their templates,
	// each area's part with the backgrounds of its three rings lit when open.
	public static PentagramPageController PentagramPage() => Prefab<PentagramPageController>(p => {
		p.PentagramCamera.AddComponent<Camera>();
		p.PentagramCamera.AddComponent<UICamera>();
		foreach (GameObject part in p.Parts) for (int ring = 1; ring <= 3; ring++) Child(part, "Sprite_bg_on" + ring, typeof(UISprite));
		GameObject chart = new GameObject("chart");
		p.AbilityRoots = Enumerable.Range(1, 5).Select(i => new GameObject("area" + i)).ToArray();
		foreach (GameObject root in p.AbilityRoots) root.transform.parent = chart.transform;
		PentagramBaseController node = p.PentagramBase.AddComponent<PentagramBaseController>();
		node.Img = p.PentagramBase.AddComponent<UISprite>();
		node.Effect = new GameObject("effect", typeof(UISprite));
		node.Effect.transform.parent = p.PentagramBase.transform;
		new GameObject("Sprite_Line", typeof(UISprite)).transform.parent = p.LineBase.transform;
	});

	// The item list page as its prefab holds it: its tabs' toggles and grids, each with its row template (boost items, rise, limit and
	// evolution materials), the materia confirm popups hidden.
	public static ItemListPageController ItemListPage() => Prefab<ItemListPageController>(p => {
		var r = p.Material.RiseMaterial;
		foreach (GameObject label in new[] { r.Confirm1PopupLeftExplain, r.Confirm1PopupRightExplain, r.Confirm2Title, r.Confirm2Explain, r.Confirm3MaterialName, r.Confirm3MaterialDescription }) label.AddComponent<UILabel>();
		foreach (GameObject popup in new[] { r.Confirm1Popup, r.Confirm2Popup, r.Confirm3Popup, p.Material.LimitMaterial.Confirm1Popup, p.Material.LimitMaterial.Confirm3Popup }) popup.SetActive(false);
		foreach (GameObject b in new[] { p.Button1, p.Button2, p.Button3, p.Button4 }) b.AddComponent<UIToggle>();
		foreach (GameObject grid in new[] { p.BoostItem.UIGrid, r.UIGrid, p.Material.LimitMaterial.UIGrid, p.Material.EvolutionMaterial.UIGrid }) grid.AddComponent<UIGrid>();
		p.BoostItem.BoostItemBase.transform.parent = p.BoostItem.UIGrid.transform;
		Fill(p.BoostItem.BoostItemBase.AddComponent<BoostItemBaseController>());
		p.Material.EvolutionMaterial.MaterialBase.transform.parent = p.Material.EvolutionMaterial.UIGrid.transform;
		Fill(p.Material.EvolutionMaterial.MaterialBase.AddComponent<EvolutionMaterialBaseController>());
		foreach (var tab in new[] { new { Base = r.MaterialBase, Grid = r.UIGrid }, new { Base = p.Material.LimitMaterial.MaterialBase, Grid = p.Material.LimitMaterial.UIGrid } }) {
			tab.Base.transform.parent = tab.Grid.transform;
			MaterialBaseController template = Fill(tab.Base.AddComponent<MaterialBaseController>());
			template.grayOut.SetActive(false);
			template.Hint.SetActive(false);
		}
	});

	// The node the pentagram page drew for an ability.
	public static PentagramBaseController PentagramNode(PentagramPageController page, int abilityMstId) => page.AbilityRoots.SelectMany(r => r.GetComponentsInChildren<PentagramBaseController>()).Single(n => n.model.abilityMstId == abilityMstId);

	// The serial code page as its prefab holds it, its event chosen as a player chooses it: its pull-down opens the form page beside it,
	// whose event wheel is centred on the first event, and the form's search button hands that event back.
	public static MenuSerialCodePageController SerialCodePage()
	{
		Switch("menu_serial_code_page", new MenuSerialCodePagePretask());
		GameObject scene = new GameObject("serial_pages");
		MenuSerialCodePageController page = Prefab<MenuSerialCodePageController>(p => {
			p.transform.parent = scene.transform;
			Child(p.SerialFormPullDown, "label", typeof(UILabel));
		});
		Click(page.SerialFormPullDown);
		Assert.True(Run(() => !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		SerialFormPageController form = Prefab<SerialFormPageController>(f => {
			f.Page = f.gameObject;
			f.transform.parent = scene.transform;
			f.UIGridSerialEvent.transform.parent = Child(f.gameObject, "panel", typeof(UIPanel), typeof(UIDraggablePanel)).transform;
			f.UIGridSerialEvent.gameObject.AddComponent<UICenterOnChild>();
			Child(f.UIGridSerialEvent.gameObject, "DragPanelContentsBase/Label", typeof(UILabel));
			f.animation_off_name = "sort_panel_off";
			f.SortGroup.AddComponent<Animation>().AddClip(new AnimationClip { length = 0.3f }, f.animation_off_name);
		});
		Click(form.SearchButton);
		Assert.True(Run(() => page.SerialFormPullDown.GetComponentInChildren<UILabel>().text == Model<SerialEventDataModel[]>()[0].eventName && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		UnityEngine.Object.Destroy(form.gameObject);
		return page;
	}

	// A card or row prefab, kept under the hidden holder: its collider, its controller's parts, its reward icon's.
	static GameObject CardPrefab<T>(GameObject prefabs, string name) where T : MonoBehaviour => Prefab<T>(c => {
		c.name = name;
		c.transform.parent = prefabs.transform;
		c.gameObject.AddComponent<UISprite>();
		if (c.GetComponent<BoxCollider>() == null) c.gameObject.AddComponent<BoxCollider>();
		FieldInfo icon = typeof(T).GetField("ItemIcon");
		if (icon != null) Fill(((GameObject)icon.GetValue(c)).AddComponent<ItemIconController>());
	}).gameObject;

	// The quest selection page as its prefab held it, shown: the quest grid centred in its draggable panel, the card and step row prefabs.
	public static QuestSelectionPageController QuestPage()
	{
		GameObject prefabs = new GameObject("prefabs");
		prefabs.SetActive(false);
		return Prefab<QuestSelectionPageController>(page => {
			GameObject panel = Child(page.gameObject, "QuestPanel", typeof(UIPanel), typeof(UIDraggablePanel));
			page.QuestUIGrid = Child(panel, "QuestGrid").AddComponent<UIGrid>();
			page.UICOC = page.QuestUIGrid.gameObject.AddComponent<CustomUICenterOnChild>();
			page.SubQuestUIGrid = Child(page.gameObject, "SubQuestGrid").AddComponent<UIGrid>();
			page.SubQuestUIGrid.gameObject.AddComponent<UIGridAutoCenter>();
			page.MainStoryBase = CardPrefab<MainStoryBaseController>(prefabs, "MainStoryBase");
			page.FreeEventQuestBase = CardPrefab<MainStoryBaseController>(prefabs, "FreeEventQuestBase");
			foreach (GameObject card in new[] { page.MainStoryBase, page.FreeEventQuestBase }) card.GetComponent<MainStoryBaseController>().ProgressSprite = new[] { Child(card, "Pip1").AddComponent<UISprite>(), Child(card, "Pip2").AddComponent<UISprite>() };
			page.FreeQuestBase = CardPrefab<FreeQuestBaseController>(prefabs, "FreeQuestBase");
			page.SubQuestBase = CardPrefab<SubQuestBaseController>(prefabs, "SubQuestBase");
			// The clear reward's icon prefab, which the reward window shows.
			page.itemIconPrefab.transform.parent = prefabs.transform;
			Fill(page.itemIconPrefab.AddComponent<ItemIconController>());
			page.NGUICamera.AddComponent<Camera>();
			page.NGUICamera.AddComponent<UICamera>();
			page.AllClearTextureObj.AddComponent<UITexture>();
			// The black cover's fade, started when another quest is centred, lists that quest's steps when it ends.
			EventDelegate.Add(page.BlackTexture.AddComponent<TweenAlpha>().onFinished, page.CreateQuestGrid);
			page.BlackTexture.GetComponent<TweenAlpha>().duration = 0.1f;
		});
	}

	// The area page as its field's prefab held it: a city per area and a point per map point at their map places, the road template;
	// the map graph and point popup (beside the page) its Awake makes, each city greyed by it; the map drawn (the cities the data reaches
	// lit) and the character on the latest area as its OnEnable does.
	public static AreaPageController AreaPage()
	{
		GameObject root = new GameObject("area_page");
		AreaPageController page = Prefab<AreaPageController>(wake: false);
		page.transform.parent = root.transform;
		page.CityEnableColor = Color.white;
		page.CityDisableColor = Color.gray;
		page.charaIcon.AddComponent<Animator>();
		page.NextArrow.AddComponent<TweenPosition>();
		Child(page.RoadPrefab, "Sprite_Road").AddComponent<UISprite>();
		AreaMapDataModel[] areas = Model<AreaMapDataModel[]>();
		foreach (AreaMapDataModel a in areas) {
			GameObject city = Child(page.AreaRoot, "City_" + a.areaId);
			city.transform.localPosition = new Vector3(a.mapX, a.mapY, 0);
			city.AddComponent<AreaMapBtnId>();
			Child(city, "Sprite_Img_On").AddComponent<UITexture>();
			page.SetAreaEnable(city, false);
			Child(Child(city, "Sprite_Name"), "Sprite_Quest_Num");
			foreach (AreaMassDataModel m in a.nextAreas.SelectMany(r => r.areaMass)) {
				GameObject mass = Child(page.MassRoot, "Mass_" + m.massId);
				mass.transform.localPosition = new Vector3(m.massX, m.massY, 0);
				mass.AddComponent<AreaMapBtnId>();
				mass.AddComponent<BoxCollider>();
				foreach (string sprite in new[] { "Sprite_Point_Clear", "Sprite_Point_Off", "Sprite_Point_On" }) Child(mass, sprite).AddComponent<UISprite>();
			}
		}
		((AreaMapGraph)typeof(AreaPageController).GetField("mapGraph", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page)).initList();
		typeof(AreaPageController).GetField("areas", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, areas);
		MassPopupController popup = Fill(Child(root, "MassPopup").AddComponent<MassPopupController>());
		Fill(popup.itemIcon.AddComponent<ItemIconController>());
		popup.AreaCamera = page.MainCamera;
		popup.FooterCamera = page.FooterCamera;
		popup.areaPageController = page;
		typeof(AreaPageController).GetField("battleMassPopupController", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, popup);
		page.ShowUserStatus();
		page.ActiveAreas(areas);
		page.ActiveMasses(areas);
		page.crntCharaStandObj = page.AreaRoot.transform.Find("City_" + Model<LatestPositionModel>().latestAreaId).gameObject;
		return page;
	}

	// The step rows the quest selection page lists for the quest it centres.
	public static SubQuestBaseController[] QuestSteps(QuestSelectionPageController page) => page.SubQuestUIGrid.GetComponentsInChildren<SubQuestBaseController>();

	// A party slot's frame as the party pages' prefabs hold it: its controller with its backgrounds, status and change button.
	public static void PartySlot(GameObject frame)
	{
		PartySelectBaseController c = Fill(frame.AddComponent<PartySelectBaseController>());
		c.BGSprite = frame.AddComponent<UISprite>();
		c.LeaderBG = "frame_leader";
		c.FriendBG = "frame_partner";
		c.NormalBG = "frame_normal";
		c.Status.name = "Sprite_Status_Bg";
		Fill(c.Status.AddComponent<UnitStatusBaseController>());
		new GameObject("Button") { tag = "PartyEditUnit" }.transform.parent = c.ChangeUnit.transform;
	}

	// The conversation page as its prefab holds it, tapped a line at a time while `showing` holds; the lines it showed, once `page` is open again.
	public static System.Collections.Generic.List<string> Conversation(Func<bool> showing, string page)
	{
		Singleton<DataBase>.Instance.DeleteModel<StoryMstModel>();
		ConversationPageController talk = Prefab<ConversationPageController>(p => {
			p.Icon.AddComponent<TweenScale>();
			p.blackFadeEffect.AddComponent<TweenAlpha>().onFinished.Add(new EventDelegate(p.OnFadeFinished));
		});
		EngineLoop.RunFrame();
		var lines = new System.Collections.Generic.List<string>();
		Assert.True(Run(() => {
			if (!showing()) return FooterMenuRuntimeModel.Get().PageName == page && !Singleton<PageSwitchManager>.Instance.IsPageSwitching();
			if (talk.LabelContent.GetComponent<CustomTypewriterEffect>() == null && !lines.Contains(talk.LabelContent.text)) lines.Add(talk.LabelContent.text);
			if (talk.NGUICamera.eventReceiverMask != 1 << Config.LAYER_NONE) talk.OnFrameButtonClicked();
			return false;
		}));
		UnityEngine.Object.Destroy(talk.gameObject);
		return lines;
	}
}
