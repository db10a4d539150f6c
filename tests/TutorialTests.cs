using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The tutorial's maps between its battles (steps 5 to 19), as a new player and a returning one go through them.
public class TutorialTests
{
	static PageSwitchManager Pages => Singleton<PageSwitchManager>.Instance;
	static string Page => FooterMenuRuntimeModel.Get().PageName;
	// The page the loader shows last (an additional page too, which the footer's page name does not follow).
	internal static string Shown => (string)typeof(PageLoader).GetField("currentPage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Singleton<PageLoader>.Instance);
	static bool Landed(string page) => TestGame.Run(() => Shown == page && !Pages.IsPageSwitching());

	// The exceptions the game logs (the engine loop logs what a script throws and goes on) while `run` runs.
	internal static List<string> Thrown(Action run)
	{
		TextWriter console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(new Tee(console, log));
		try { run(); } finally { Console.SetOut(console); }
		return log.ToString().Split('\n').Where(l => l.StartsWith("Exception:")).ToList();
	}

	sealed class Tee : TextWriter
	{
		readonly TextWriter a, b;
		public Tee(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
		public override System.Text.Encoding Encoding => a.Encoding;
		public override void Write(char value) { a.Write(value); b.Write(value); }
		public override void Write(string value) { a.Write(value); b.Write(value); }
		public override void WriteLine(string value) { a.WriteLine(value); b.WriteLine(value); }
	}

	// The title (its pending battle check finding none) with the user's saved step and a new player's story (open at the sixth battle's
	// quest 7); its login button resumes the tutorial at that step through the scene's TutorialDebugMode.
	static void ResumeAt(int step)
	{
		TestGame.Start();
		TestGame.Server.StoryAt(7);
		TestGame.Server.User.tutorialStep = step;
		TestGame.Switch("login_page", new LoginPagePretask());
		Singleton<DataBase>.Instance.DeleteModel<PendingBattleModel>();
		LoginPageController title = TestGame.Prefab<LoginPageController>(p => p.OpeningCI.AddComponent<Animation>());
		TestGame.Click(title.LoginButton);
		Assert.True(TestGame.Run(() => Page != "login_page" && !Pages.IsPageSwitching()));
		UnityEngine.Object.Destroy(title.gameObject);
	}

	// The tutorial ended, as after its last step, and the home page opened again.
	static void LeaveTutorial()
	{
		Singleton<TimeManager>.Instance.Resume();
		TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.LastStepEnd);
		Pages.SwitchScene("main_scene", "home_page", PageSwitchManager.Effect.Loading, new HomePagePretask(true));
		Assert.True(TestGame.Run(() => GameObject.Find("main_scene") != null && !Pages.IsPageSwitching()));
	}

	static Dictionary<string, PageRoot> Loaded => (Dictionary<string, PageRoot>)typeof(PageLoader).GetField("pages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Singleton<PageLoader>.Instance);

	// The page the program switched to, as its prefab holds it (the controller under its page root, `depth` levels down): held by the page
	// loader under its name, so that the program's later switches show, hide and destroy it.
	static T Open<T>(string name, Action<T> setup = null, int depth = 0) where T : MonoBehaviour
	{
		Assert.True(Landed(name));
		GameObject root = new GameObject(name);
		PageRoot pageRoot = root.AddComponent<PageRoot>();
		typeof(PageRoot).GetField("opened", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pageRoot, true);
		GameObject at = root;
		for (int i = 0; i < depth; i++) at = TestGame.Child(at, "panel" + i);
		T page = TestGame.Prefab<T>(p => { p.transform.parent = at.transform; setup?.Invoke(p); });
		Loaded[name] = pageRoot;
		return page;
	}

	// The conversation page the program opened, as its prefab holds it (its controller two levels down).
	static ConversationPageController Talk()
	{
		Singleton<DataBase>.Instance.DeleteModel<StoryMstModel>();
		return Open<ConversationPageController>("conversation_page", p => {
			p.Icon.AddComponent<TweenScale>();
			p.blackFadeEffect.AddComponent<TweenAlpha>().onFinished.Add(new EventDelegate(p.OnFadeFinished));
		}, 1);
	}

	// The conversation page the program switched to: the one the loader holds (shown again), else a new one.
	static ConversationPageController Talking()
	{
		Assert.True(Landed("conversation_page"));
		PageRoot held;
		if (Loaded.TryGetValue("conversation_page", out held) && held != null) return held.GetComponentInChildren<ConversationPageController>();
		return Talk();
	}

	// A tap on a city or a point of the map, which takes taps: the character walks there (iTween calls back at each leg's end) and what it
	// leads to opens.
	internal static void TapMap(AreaPageController page, Transform target)
	{
		Assert.NotEqual(1 << Config.LAYER_NONE, (int)page.MainCamera.eventReceiverMask);
		if (target.name.StartsWith("City_")) page.OnAreaButtonClicked(target.gameObject); else page.OnMassButtonClicked(target.gameObject);
		MethodInfo legEnd = typeof(AreaPageController).GetMethod("OnCompleteCharaMoveTween", BindingFlags.NonPublic | BindingFlags.Instance);
		FieldInfo moving = typeof(AreaPageController).GetField("isCharaMoving", BindingFlags.NonPublic | BindingFlags.Instance);
		while ((bool)moving.GetValue(page)) legEnd.Invoke(page, null);
	}

	// The tutorial battle the conversation started, fought by its party to its win.
	static void Fight(out GameObject page)
	{
		Assert.True(TestGame.Run(() => GameObject.Find("battle_scene") != null && !Pages.IsPageSwitching() && TestGame.Model<BattleDataModel>() != null));
		BattleContext context = BattleTests.BattlePage(TestGame.Model<BattleDataModel>(), out page, true);
		bool won = false;
		context.OnWinBattle += () => won = true;
		Assert.True(EngineLoop.RunUntil(() => won, 5000));
	}

	// The player's taps on the conversation's frame (its button waits between taps), a line a tap while it shows and takes them, until
	// `done`; the lines' orders it showed.
	static List<int> Tap(ConversationPageController talk, Func<bool> done, double seconds = 60)
	{
		var orders = new List<int>();
		Assert.True(TestGame.Run(() => {
			if (done()) return true;
			if (talk != null && talk.gameObject.activeInHierarchy && !Pages.IsPageSwitching() && talk.NGUICamera.eventReceiverMask != 1 << Config.LAYER_NONE) {
				if (orders.LastOrDefault() != talk.currentOrder) orders.Add(talk.currentOrder);
				talk.FrameButton.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			}
			return false;
		}, seconds));
		return orders;
	}

	// The chosen field's page prefab, as the area page loads it from its bundle: its panel, the map holding a city per area and a point
	// per map point (each with its parts) at their places, the area template's name sprite.
	static void FieldPrefab()
	{
		GameObject holder = new GameObject("prefabs");
		holder.SetActive(false);
		GameObject field = TestGame.Child(holder, BattleSelectedModel.Get().fieldId.ToString());
		GameObject panel = TestGame.Child(field, "Panel", typeof(UIPanel), typeof(UIDraggablePanel));
		GameObject map = TestGame.Child(panel, "Map");
		foreach (string part in new[] { "Area", "Mass", "Road" }) TestGame.Child(map, part);
		UIAtlas atlas = TestGame.Child(holder, "atlas").AddComponent<UIAtlas>();
		atlas.spriteMaterial = new Material();
		TestGame.Child(map, "AreaPrefab/Sprite_Name", typeof(UISprite)).GetComponent<UISprite>().atlas = atlas;
		AreaMapDataModel[] areas = TestGame.Model<AreaMapDataModel[]>();
		foreach (AreaMapDataModel a in areas) {
			GameObject city = TestGame.Child(map, "Area/City_" + a.areaId, typeof(AreaMapBtnId), typeof(BoxCollider));
			city.transform.localPosition = new Vector3(a.mapX, a.mapY, 0);
			TestGame.Child(city, "Sprite_Img_On", typeof(UITexture));
			TestGame.Child(city, "Sprite_Name/Sprite_Quest_Num");
			foreach (AreaMassDataModel m in a.nextAreas.SelectMany(r => r.areaMass)) {
				GameObject mass = TestGame.Child(map, "Mass/Mass_" + m.massId);
				if (mass.GetComponent<AreaMapBtnId>() != null) continue;
				mass.transform.localPosition = new Vector3(m.massX, m.massY, 0);
				foreach (Type t in new[] { typeof(AreaMapBtnId), typeof(BoxCollider), typeof(UIButtonColorCurve), typeof(UIButtonScaleCurve) }) mass.AddComponent(t);
				foreach (string sprite in new[] { "Sprite_Point_Clear", "Sprite_Point_Off", "Sprite_Point_On" }) TestGame.Child(mass, sprite, typeof(UISprite));
				TestGame.Child(mass, "Sprite_Box");
			}
		}
		typeof(AssetBundle).GetField("main", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AssetbundleListModel.GetAssetbundleModel("page", field.name).Assetbundle, field);
	}

	// The area page the program opened, as its prefab holds it (its field's map from the bundle, the next arrow and the hidden hand, the
	// road and point popup templates), woken: its Awake builds the map from the stored areas (a tutorial step rewriting them first), its
	// OnEnable draws it.
	internal static AreaPageController AreaPage()
	{
		Assert.True(Landed("area_page"));
		FieldPrefab();
		GameObject templates = new GameObject("templates");
		templates.SetActive(false);
		return Open<AreaPageController>("area_page", p => {
			p.CityEnableColor = Color.white;
			p.CityDisableColor = Color.gray;
			p.charaIcon.AddComponent<Animator>();
			p.NextArrow.AddComponent<TweenPosition>();
			p.NextArrow.GetComponent<UISprite>().atlas = new GameObject("arrow atlas").AddComponent<UIAtlas>();
			p.NextArrow.GetComponent<UISprite>().atlas.spriteMaterial = new Material();
			TestGame.Child(p.NextHighlightingHand, "Hand");
			p.NextHighlightingHand.SetActive(false);
			TestGame.Child(p.RoadPrefab, "Sprite_Road", typeof(UISprite));
			p.battleMassPopup = TestGame.Child(templates, "MassPopup");
			MassPopupController popup = TestGame.Fill(p.battleMassPopup.AddComponent<MassPopupController>());
			TestGame.Fill(popup.itemIcon.AddComponent<ItemIconController>());
			TestGame.Child(p.battleMassPopup, "Popup Camera", typeof(UICamera));
		});
	}

	internal static Transform City(AreaPageController page, int id) => page.AreaRoot.transform.Find("City_" + id);
	internal static Transform Mass(AreaPageController page, int id) => page.MassRoot.transform.Find("Mass_" + id);
	static bool On(Transform mass, string sprite) => mass.gameObject.activeSelf && mass.Find(sprite).GetComponent<UISprite>().enabled;
	static Vector3 At(Transform t) => new Vector3(t.localPosition.x, t.localPosition.y, 0);
	// The next arrow bobs just above what it points at.
	internal static void Over(AreaPageController page, Transform target)
	{
		Vector3 arrow = At(page.NextArrow.transform);
		Assert.True(page.NextArrow.activeSelf);
		Assert.Equal(At(target).x, arrow.x);
		Assert.InRange(arrow.y - At(target).y, 0f, 60f);
	}

	// The map of each map step as the step's Awake rewrites the served areas and its OnEnable draws them: the next arrow over the area or
	// point the step leads to, the points of area 3's road to area 4 as far as the step has come, the character where the step left it.
	static void AssertMap(AreaPageController page, int step)
	{
		var masses = new[] { 10, 11 }.Select(id => Mass(page, id)).ToArray();
		Vector3 chara = At(page.charaIcon.transform);
		AreaMapDataModel[] areas = TestGame.Model<AreaMapDataModel[]>();
		switch (step) {
		case 5:
			// The roads out of area 2 but the first, and all of area 3's, are closed; area 2 is next, the character stands in area 1.
			Over(page, City(page, 2));
			Assert.Equal(At(City(page, 1)), chara);
			Assert.All(masses, m => Assert.False(m.gameObject.activeSelf));
			Assert.Equal(0, areas[3].questNum);
			break;
		case 7:
			Over(page, City(page, 3));
			Assert.Equal(At(City(page, 2)), chara);
			Assert.All(masses, m => Assert.False(m.gameObject.activeSelf));
			break;
		case 8:
			Over(page, masses[0]);
			Assert.Equal(At(City(page, 3)), chara);
			Assert.True(On(masses[0], "Sprite_Point_On"));
			Assert.True(On(masses[1], "Sprite_Point_Off"));
			break;
		case 10:
			Over(page, masses[1]);
			Assert.Equal(At(masses[0]), chara);
			Assert.True(On(masses[0], "Sprite_Point_Clear"));
			Assert.True(On(masses[1], "Sprite_Point_On"));
			break;
		case 13:
		case 15:
			// Both points cleared, nothing to tap: the arrow hidden, the points' colliders off.
			Assert.False(page.NextArrow.activeSelf);
			Assert.Equal(At(masses[1]), chara);
			Assert.All(masses, m => Assert.True(On(m, "Sprite_Point_Clear")));
			Assert.All(masses, m => Assert.False(m.GetComponent<BoxCollider>().enabled));
			break;
		default:
			// The road to area 4 open past both cleared points; area 4, the port town, is next.
			Over(page, City(page, 4));
			Assert.Equal(At(masses[1]), chara);
			Assert.All(masses, m => Assert.True(On(m, "Sprite_Point_Clear")));
			Assert.Equal("港町リーザ", areas[3].areaName);
			Assert.True(page.IsAreaEnable(City(page, 4).gameObject));
			break;
		}
	}

	[Fact]
	public void EachTutorialMapOpensOnTheServedFieldInTheShapeItsStepRewritesAndShowsWhereTheStepLeads()
	{
		TestGame.Start();
		AreaPageController page = null;
		try {
			// Resumed from the title at each saved map step (step 5 through the end of the name input's conversation, which opens the map).
			foreach (int step in new[] { 5, 7, 8, 10, 13, 15, 16, 17, 18, 19 }) {
				ResumeAt(step);
				if (step == 5) {
					Tap(Talk(), () => Page == "area_page" && !Pages.IsPageSwitching());
					Assert.Equal(5, TestGame.Server.User.tutorialStep);
				}
				List<string> thrown = Thrown(() => {
					page = AreaPage();
					EngineLoop.RunFrame();
				});
				Assert.Empty(thrown);
				AssertMap(page, step);
				// The step's tutorial goes on a second after the map shows; its next page is the other tests'.
				TestGame.Run(() => false, 1.5);
				Assert.True(TestGame.Run(() => !Pages.IsPageSwitching()));
				Singleton<PageLoader>.Instance.DestroyPageAll();
			}
		} finally {
			LeaveTutorial();
		}
		Assert.False(TutorialManager.inTutorial);
	}

	// The map's conversation, shown a second after the map, is tapped to its block's end, which gives the map back; a tap on the map's
	// next city or point shows it again, and it goes on to what follows. Its orders, in two parts.
	static int[][] MapTalk(AreaPageController map, Transform next, Func<bool> then)
	{
		ConversationPageController talk = Talking();
		List<int> before = Tap(talk, () => !talk.gameObject.activeInHierarchy);
		TapMap(map, next);
		Assert.True(TestGame.Run(() => talk == null || talk.gameObject.activeInHierarchy || then()));
		List<int> after = talk == null || !talk.gameObject.activeInHierarchy ? new List<int>() : Tap(talk, then);
		return new[] { before.ToArray(), after.ToArray() };
	}

	[Fact]
	public void NewPlayersFirstMapsGoFromTheNameInputThroughTheirConversationsAndTapsIntoTheSecondAndThirdBattlesAndTheFourthMapIntoTheFourth()
	{
		TestGame.Start();
		GameObject battle = null;
		// A new player: no quest chosen before.
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		bsm.battleType = BattleType.Normal;
		bsm.questStepStatus = 0;
		try {
			// The conversation after the name input (its saved step resumed from the title) ends on the first map, saving its step (5).
			ResumeAt(5);
			Tap(Talk(), () => Page == "area_page" && !Pages.IsPageSwitching());
			Assert.Equal(5, TestGame.Server.User.tutorialStep);
			AreaPageController map = AreaPage();
			Assert.NotEqual(1 << Config.LAYER_DEFAULT, (int)map.MainCamera.eventReceiverMask);
			// Its conversation gives the map back at its block's end; area 2, tapped, goes on with it to the second battle (step 6).
			int[][] orders = MapTalk(map, City(map, 2), () => GameObject.Find("battle_scene") != null);
			Assert.Equal(new[] { 44 }, orders[0]);
			Assert.Equal(Enumerable.Range(45, 18), orders[1]);
			Assert.Equal(6, TestGame.Server.User.tutorialStep);
			Assert.Equal(90002, TestGame.Model<BattleDataModel>().questId);

			// Its win saves its end (7) and opens the second map: its conversation, then area 3, tapped, goes on to the third map (8).
			Fight(out battle);
			Assert.True(TestGame.Run(() => GameObject.Find("main_scene") != null && Page == "area_page" && !Pages.IsPageSwitching()));
			UnityEngine.Object.Destroy(battle);
			Assert.Equal(7, TestGame.Server.User.tutorialStep);
			map = AreaPage();
			orders = MapTalk(map, City(map, 3), () => Page == "area_page" && !Pages.IsPageSwitching() && TutorialManager.step == 8);
			Assert.Equal(Enumerable.Range(63, 4), orders[0]);
			Assert.Equal(Enumerable.Range(67, 30), orders[1]);
			Assert.Equal(8, TestGame.Server.User.tutorialStep);

			// The third map's conversation; its point 10, tapped, goes on to the third battle (9).
			map = AreaPage();
			orders = MapTalk(map, Mass(map, 10), () => GameObject.Find("battle_scene") != null);
			Assert.Equal(Enumerable.Range(98, 3), orders[0]);
			Assert.Equal(Enumerable.Range(101, 26), orders[1]);
			Assert.Equal(9, TestGame.Server.User.tutorialStep);
			Assert.Equal(90003, TestGame.Model<BattleDataModel>().questId);

			// (Its win, which saves its end, is BattleTests'.) The fourth map, resumed at its step from the title: its point 11 goes on to the
			// fourth battle (12).
			Assert.True(TestGame.Run(() => !Pages.IsPageSwitching()));
			Pages.SwitchScene("main_scene", "home_page", PageSwitchManager.Effect.Loading, new HomePagePretask(true));
			Assert.True(TestGame.Run(() => GameObject.Find("main_scene") != null && !Pages.IsPageSwitching()));
			ResumeAt(10);
			map = AreaPage();
			orders = MapTalk(map, Mass(map, 11), () => GameObject.Find("battle_scene") != null);
			Assert.Equal(Enumerable.Range(127, 15), orders[0]);
			Assert.Equal(Enumerable.Range(142, 6), orders[1]);
			Assert.Equal(12, TestGame.Server.User.tutorialStep);
			Assert.True(TestGame.Run(() => TestGame.Model<BattleDataModel>()?.questId == 90004 && !Pages.IsPageSwitching()));
		} finally {
			if (battle != null) UnityEngine.Object.Destroy(battle);
			LeaveTutorial();
		}
		Assert.False(TutorialManager.inTutorial);
	}

	[Fact]
	public void MapAfterTheFifthBattleSavesTheEnhancementGuidesEndAndTakesTaps()
	{
		TestGame.Start();
		try {
			// After the fifth battle (17) nothing starts the enhancement guide: a second after the map shows it saves the guide's end (18), as the
			// sixth battle's map does, and takes taps (the sixth battle's area is FifthAndSixthBattles').
			ResumeAt(17);
			AreaPageController map = AreaPage();
			Assert.True(TestGame.Run(() => TestGame.Server.User.tutorialStep == 18));
			Assert.Equal(1 << Config.LAYER_DEFAULT, (int)map.MainCamera.eventReceiverMask);
		} finally {
			LeaveTutorial();
		}
		Assert.False(TutorialManager.inTutorial);
	}

	[Fact]
	public void GuidedSummonGoesFromTheMapsFooterThroughTheSummonTopPageItsEffectAndTheUnitDetailsLinesToThePartyGuidesMap()
	{
		TestGame.Start();
		FooterMenuPageController footer = null;
		// A new player has none of the unit the tutorial's summon gives (the server's 791) until it.
		List<UnitSimpleModel> owned = TestGame.Server.TakeUnits(791);
		try {
			// The fourth battle's map, its conversation to its end: the summon's step (14), the guide's overlay over the map and the footer
			// with its summon button.
			ResumeAt(13);
			AreaPage();
			footer = TestGame.FooterPage();
			List<int> orders = Tap(Talking(), () => TestGame.Server.User.tutorialStep == 14 && Shown == "tutorial_overlay_page" && !Pages.IsPageSwitching());
			Assert.Equal(Enumerable.Range(156, 14), orders);
			Assert.True(FooterMenuRuntimeModel.Get().SummonButton);

			// The footer's summon button opens the summon top page (its tabs, its field selector, the tutorial's panel with its summon button,
			// hidden); a second later its conversation, tapped to its end, gives the page back under the guide's overlay.
			TestGame.Click(footer.FooterButtonArray[(int)FooterMenuUtility.FooterType.TypeSummon]);
			SummonTopPageController top = Open<SummonTopPageController>("summon_top_page", p => {
				foreach (Transform part in p.transform) part.gameObject.SetActive(false);
				p.TutorialNormalButton.transform.parent = p.Panel3.transform;
				p.TutorialNormalButton.SetActive(true);
				foreach (GameObject tab in new[] { p.Button1, p.Button2, p.Button3, p.Button4 }) tab.AddComponent<UIToggle>();
				p.FieldSelectorController = TestGame.Prefab<SummonFieldSelectorController>(s => {
					TestGame.Fill(s.FieldIconBase.AddComponent<FieldIconBaseController>());
					s.FieldIconBase.transform.parent = s.UiCircle.transform;
				});
				p.FieldSelectorController.transform.parent = p.transform;
			});
			Assert.Equal(new[] { 170, 171 }, Tap(Talking(), () => Shown == "tutorial_overlay_page" && !Pages.IsPageSwitching()));
			Assert.True(top.Panel3.activeSelf);
			Assert.Equal(1 << Config.LAYER_DEFAULT, (int)top.NGUICamera.eventReceiverMask);
			Assert.Equal(new[] { 14, 208 }, new[] { TestGame.Server.User.tutorialStep, TutorialManager.ppt_id });

			// Its summon button opens the effect page on the tutorial's summon, one new unit; the effect, without its skip button, plays to the
			// unit's reveal and its end (its animations' calls), which open the unit's detail page.
			TestGame.Click(top.TutorialNormalButton);
			SummonEffectController effect = Open<SummonEffectController>("summon_effect_page", e => {
				foreach (Transform part in e.transform) part.gameObject.SetActive(false);
				e.PointPositionList = new List<Vector3> { Vector3.zero };
				TestGame.Child(e.ReraSterUnitAnimationBase, "smn_unit_point/UnitBox");
				foreach (string claw in new[] { "resoult_R", "resoult_SR", "resoult_UR", "resoult_LR", "resoult_GR" }) TestGame.Child(e.ResoultRoot, claw);
				e.RareStarBase.AddComponent<SummonStarSprite>();
				e.RareStarBase.SetActive(true);
				e.StarGroup.SetActive(true);
			});
			UnitMstModel got = TestGame.Model<SummonResultModel>().summonResultUnitList.Single();
			Assert.True(got.isNew);
			Assert.Equal(SummonTopPageController.SummonType.Normal, TestGame.Model<SummonSelectedModel>().type);
			Assert.False(effect.Button.activeSelf);
			effect.OnFinishRootAnimation();
			effect.OnFinishUnitAnimation();

			// The detail page (as its prefab holds it, its popups hidden) reveals the new unit; taps on the reveal close it, and a moment later
			// the tutorial's line (172) ends on the map, at the party select guide's step (15), whose overlay opens.
			UnitDetailPageController detail = Open<UnitDetailPageController>("unit_detail_page", p => {
				TestGame.UnitDetailPrefab(p);
				p.EvolutionStatusPopup.SetActive(false);
			});
			Assert.Equal(got.unitMstId, TestGame.Model<UnitSelectedModel>().unitMstModel.unitMstId);
			Assert.True(detail.RichAnimRoot.activeSelf);
			Assert.True(TestGame.Run(() => {
				if (detail.RichAnimRoot.activeSelf && detail.RichAnimBackgd.GetComponent<UICustomButtonMessage>() != null) detail.RichAnimBackgd.SendMessage("OnClick");
				return !detail.RichAnimRoot.activeSelf;
			}));
			Assert.Equal(new[] { 172 }, Tap(Talking(), () => Page == "area_page" && !Pages.IsPageSwitching()));
			AreaPage();
			Assert.True(Landed("tutorial_overlay_page"));
			Assert.Equal(new[] { 15, 212 }, new[] { TestGame.Server.User.tutorialStep, TutorialManager.ppt_id });
			Assert.True(FooterMenuRuntimeModel.Get().UnitSubMenuCompositionButton);
			Assert.Contains(TestGame.Units(), u => u.unitDataId == got.sellInfo.unitDataId);
		} finally {
			if (footer != null) UnityEngine.Object.Destroy(footer.transform.root.gameObject);
			LeaveTutorial();
			TestGame.Server.TakeUnits(791);
			TestGame.Server.GiveUnits(owned);
		}
		Assert.False(TutorialManager.inTutorial);
	}

	[Fact]
	public void PartyGuideGoesFromTheMapsOverlayThroughTheFootersPartyButtonThePartyEditPageAndTheUnitListBackToTheSixthBattlesMap()
	{
		TestGame.Start();
		FooterMenuPageController footer = null;
		GameObject scene = new GameObject("scene");
		// A player back at the guide owns the unit of the tutorial's summon (791), which the guide puts in party 1 (saved back as it was at the end).
		List<UnitSimpleModel> owned = TestGame.Server.TakeUnits(791);
		PartyModel party = TestGame.Call<PartyRes>(done => MsgPackDataAPI.CreateConnection("/battle/get_parties", done)).partyList[0];
		try {
			TestGame.Call<SummonResultRes>(done => MsgPackDataAPI.CreateConnection("/summon/execTutorialSummon", done));
			// The pages' pretasks read the units and parties afresh.
			Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
			Singleton<DataBase>.Instance.DeleteModel<PartyModel[]>();

			// The party select guide's map (a fresh start: no guide line shown yet) saves its start (15) and opens its overlay over the footer,
			// whose unit menu shows with its party button.
			TutorialManager.ppt_id = 0;
			ResumeAt(15);
			AreaPage();
			footer = TestGame.FooterPage();
			Assert.True(Landed("tutorial_overlay_page"));
			Assert.Equal(15, TestGame.Server.User.tutorialStep);
			Assert.Equal(212, TutorialManager.ppt_id);
			Assert.True(FooterMenuRuntimeModel.Get().UnitSubMenuCompositionButton);

			// The party button opens the party edit page (its tutorial buttons: the change buttons of party 1's leader and next three slots),
			// where only the guide's slot takes a tap.
			TestGame.Click(footer.UnitButtonArray[(int)FooterMenuUtility.UnitButtonType.Composition]);
			Assert.Equal(215, TutorialManager.ppt_id);
			PartyEditPageController edit = Open<PartyEditPageController>("party_edit_page", p => {
				UnitTests.PartyEditPrefab(p);
				foreach (GameObject b in new[] { p.ClearButton, p.LeaderChangeButton }) TestGame.Child(b, "Label", typeof(UIGradientLabel));
				GameObject[] buttons = Enumerable.Range(0, 4).Select(k => p.Parties[0].transform.GetChild(0).GetChild(k).GetChild(0).GetComponent<PartySelectBaseController>().ChangeUnit.transform.GetChild(0).gameObject).ToArray();
				foreach (GameObject b in buttons) b.AddComponent<UISprite>();
				p.TutorialButtonLeader = buttons[0];
				p.TutorialButton = buttons.Skip(1).ToArray();
			});
			Assert.True(TestGame.Run(() => TutorialManager.ppt_id == 9217 && Shown == "tutorial_overlay_page" && !Pages.IsPageSwitching()));
			TestGame.Click(edit.TutorialButton[1]);
			Assert.Equal(9218, TutorialManager.ppt_id);

			// The unit list (in its select mode) shows the player's units; the summon's unit, tapped, goes back to the party edit page with it.
			Assert.True(Landed("unit_top_page"));
			edit.gameObject.SetActive(false);	// suspended by the switch
			UnitTopPageController top = TestGame.UnitTopPage(scene);
			UnitBaseController card = top.UIGrid.GetComponentsInChildren<UnitBaseController>().First(c => c.UnitModel?.unitMstId == 791);
			TestGame.Click(card.gameObject);
			Assert.Equal(9221, TutorialManager.ppt_id);
			Assert.True(Landed("party_edit_page"));
			UnityEngine.Object.Destroy(top.gameObject);
			edit.gameObject.SetActive(true);
			PartySelectBaseController slot = edit.Parties[0].transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<PartySelectBaseController>();
			Assert.Equal(card.UnitModel.unitDataId, slot.model.unitDataId);

			// The guide's line on the party (9221), tapped, points at the footer's story button (9222), which goes back to the map.
			TutorialOverlayPageController overlay = TutorialStoryTests.Overlay();
			Assert.True(TestGame.Run(() => overlay.Info.gameObject.activeSelf && overlay.Info.GetComponent<UICustomButtonMessage>() != null && !Pages.IsPageSwitching()));
			overlay.Info.SendMessage("OnClick");
			Assert.Equal(9222, TutorialManager.ppt_id);
			TestGame.Click(footer.QuestButtonArray[(int)FooterMenuUtility.QuestButtonType.Story]);
			Assert.True(TestGame.Run(() => Page == "area_page" && !Pages.IsPageSwitching()));
			UnityEngine.Object.Destroy(overlay.gameObject);

			// The guide's end (FirstQuestStart) saves the sixth battle's map step (18), as the enhancement guide's end does: the fifth battle and
			// the enhancement guide are passed over. A second after the map shows, it takes taps. The party saved on the way holds the unit.
			Assert.Equal(18, TestGame.Server.User.tutorialStep);
			AreaPageController map = AreaPage();
			Assert.True(TestGame.Run(() => map.MainCamera.eventReceiverMask == 1 << Config.LAYER_DEFAULT));
			Assert.Equal(18, TestGame.Server.User.tutorialStep);
			Assert.Contains(TestGame.Call<PartyRes>(done => MsgPackDataAPI.CreateConnection("/battle/get_parties", done)).partyList[0].partyUnit, u => u.unitDataId == card.UnitModel.unitDataId);
		} finally {
			if (footer != null) UnityEngine.Object.Destroy(footer.transform.root.gameObject);
			UnityEngine.Object.Destroy(scene);
			LeaveTutorial();
			TestGame.Server.TakeUnits(791);
			TestGame.Server.GiveUnits(owned);
			party.partyChanged = 1;
			TestGame.Call<PartyRes>(done => MsgPackDataAPI.CreatePostConnection<SavePartiesReq, PartyRes>("/party/saveParties", new SavePartiesReq(new[] { party }), done));
		}
		Assert.False(TutorialManager.inTutorial);
	}

	// The quest page the program opened, as its prefab holds it, with this quest centred: its first step's row, tapped.
	static void StartQuest(int questId)
	{
		QuestSelectionPageController quests = TestGame.QuestPage();
		Assert.True(TestGame.Run(() => TestGame.QuestSteps(quests).Any(r => r.StepData.questStepId == 1)));
		Assert.Equal(questId, quests.UICOC.centeredObject?.GetComponent<MainStoryBaseController>().QuestData.questId);
		TestGame.Click(TestGame.QuestSteps(quests).Single(s => s.StepData.questStepId == 1).gameObject);
		Assert.True(TestGame.Run(() => !Pages.IsPageSwitching()));
		UnityEngine.Object.Destroy(quests.gameObject);
	}

	// The partner page's button on a partner, then the party page's start button (once the tutorial's guide lets it be tapped).
	static void ChooseAndStart()
	{
		TestGame.ChoosePartner(p => true);
		PartySelectPageController party = TestGame.PartySelectPage(false);
		TestGame.Click(party.StartButton);
		Assert.True(TestGame.Run(() => Pages.IsPageSwitching() || GameObject.Find("battle_scene") != null || Shown == "conversation_page"));
		Assert.True(TestGame.Run(() => !Pages.IsPageSwitching()));
		UnityEngine.Object.Destroy(party.gameObject);
	}

	[Fact]
	public void FifthAndSixthBattlesGoFromThePartnerAndPartyPagesToTheirWinsWhoseResultPagesSaveTheirEnds()
	{
		TestGame.Start();
		GameObject battle = null;
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		try {
			// The fifth battle (step 16): the partner page (as the map opens it), then the party page's start, opens quest 90005's battle; its win,
			// through the result page, saves its end (17) and opens the map.
			ResumeAt(16);
			Assert.True(TestGame.Run(() => !Pages.IsPageSwitching()));
			Singleton<PageLoader>.Instance.DestroyPageAll();
			bsm.battleType = BattleType.Normal;
			bsm.questStepStatus = 0;
			Singleton<DataBase>.Instance.DeleteModel<BattleDataModel>();
			ChooseAndStart();
			Fight(out battle);
			Assert.Equal(90005, TestGame.Model<BattleDataModel>().questId);
			Assert.True(TestGame.Run(() => TestGame.Model<BattleEffectModel>() != null && !Pages.IsPageSwitching()));
			TestGame.ResultPage();
			UnityEngine.Object.Destroy(battle);
			Assert.Equal("area_page", Page);
			Assert.Equal(17, TestGame.Server.User.tutorialStep);
			Singleton<PageLoader>.Instance.DestroyPageAll();
			TestGame.DropPartner();

			// The sixth battle (step 18): area 4's quest page, the story quest's step, the partner and party pages; conversation 10001, tapped to its
			// end, saves the quest's start and starts the battle, whose win saves its end (20), opens the story's first stage (quest 101, area 11)
			// and tells conversation 10002.
			ResumeAt(18);
			AreaPageController map = AreaPage();
			Assert.True(TestGame.Run(() => map.MainCamera.eventReceiverMask == 1 << Config.LAYER_DEFAULT));
			TapMap(map, City(map, 4));
			Assert.True(Landed("quest_selection_page"));
			StartQuest(7);
			ChooseAndStart();
			ConversationPageController talk = Talking();
			Assert.Equal(10001, talk.SerifId);
			Singleton<DataBase>.Instance.DeleteModel<BattleDataModel>();
			Tap(talk, () => GameObject.Find("battle_scene") != null && TestGame.Model<BattleDataModel>() != null);
			Assert.Equal(new[] { 18, 235 }, new[] { TestGame.Server.User.tutorialStep, TutorialManager.ppt_id });
			Fight(out battle);
			Assert.Equal(7, TestGame.Model<BattleDataModel>().questId);
			Assert.True(TestGame.Run(() => TestGame.Model<BattleEffectModel>() != null && !Pages.IsPageSwitching()));
			TestGame.ResultPage();
			Assert.Equal(20, TestGame.Server.User.tutorialStep);
			Assert.True(TestGame.Call<QuestListRes>(done => MsgPackDataAPI.CreateConnection("/quest/quest?area_id=11", done)).questList.Single(q => q.questId == 101).canPlay);
			Assert.Equal(10002, Talking().SerifId);
			TestGame.DropPartner();
		} finally {
			if (battle != null) UnityEngine.Object.Destroy(battle);
			LeaveTutorial();
		}
		Assert.False(TutorialManager.inTutorial);
	}
}
