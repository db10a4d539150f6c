using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class QuestTests
{
	static PageSwitchManager Pages => Singleton<PageSwitchManager>.Instance;

	// The map graph joined as AreaPageController.ActiveMasses/CreateRoad join it: one node per area
	// and mass, roads chained area, masses, next area, each edge costing its straight length.
	static Dictionary<string, AreaMapNode> Graph(AreaMapGraph graph, AreaMapDataModel[] areas)
	{
		graph.initList();
		var nodes = new Dictionary<string, AreaMapNode>();
		System.Func<string, float, float, AreaMapNode> node = (key, x, y) => {
			if (!nodes.ContainsKey(key)) graph.nodes.Add(nodes[key] = new AreaMapNode { index = graph.nodes.Count, pos = new Vector3(x, y, 0) });
			return nodes[key];
		};
		foreach (AreaMapDataModel a in areas) {
			foreach (NextAreaDataModel road in a.nextAreas.Where(r => r.roadOpenFlag == 1)) {
				AreaMapNode from = node("City_" + a.areaId, a.mapX, a.mapY);
				from.areaId = a.areaId;
				foreach (AreaMassDataModel m in road.areaMass) {
					AreaMapNode mass = node("Mass_" + m.massId, m.massX, m.massY);
					mass.massId = m.massId; mass.massType = m.massType; mass.massStatus = m.massStatus;
					Link(from, mass);
					from = mass;
				}
				AreaMapDataModel next = areas.First(x => x.areaId == road.areaId);
				AreaMapNode to = node("City_" + next.areaId, next.mapX, next.mapY);
				to.areaId = next.areaId;
				Link(from, to);
			}
		}
		return nodes;
	}

	static void Link(AreaMapNode a, AreaMapNode b)
	{
		var edge = new AreaMapEdge { cost = (int)Vector3.Distance(a.pos, b.pos) };
		edge.nodes.Add(a); edge.nodes.Add(b);
		a.edges.Add(edge); b.edges.Add(edge);
	}

	[Fact]
	public void WorldMapOpensAreaMapWhoseRouteKeepsOffUnclearedEventMasses()
	{
		TestGame.Start();
		Singleton<DataBase>.Instance.DeleteModel<AreaMapDataModel[]>();
		new GameObject("MapPageWorld1Controller").AddComponent<MapPageWorld1Controller>().OnAreaClicked(new GameObject("1"));
		Assert.True(TestGame.Run(() => TestGame.Model<AreaMapDataModel[]>() != null && !Pages.IsPageSwitching()));
		Assert.Equal(1, BattleSelectedModel.Get().worldId);
		Assert.Equal(1, TestGame.Model<LatestPositionModel>().latestAreaId);

		var graph = new AreaMapGraph();
		Dictionary<string, AreaMapNode> nodes = Graph(graph, TestGame.Model<AreaMapDataModel[]>());
		// The short road to area 2 passes event mass 12, not cleared yet: the walk goes round by area 3.
		List<AreaMapNode> route = graph.Execute(nodes["City_1"], nodes["City_2"]);
		Assert.Equal(new[] { nodes["City_3"], nodes["City_2"] }, route);
		// The uncleared event mass itself can be walked to.
		route = graph.Execute(nodes["City_1"], nodes["Mass_12"]);
		Assert.Equal(new[] { nodes["Mass_13"], nodes["Mass_12"] }, route);
		Assert.Equal(200, route.Sum(n => n.fromEdgeCost));
	}

	static QuestDataModel[] Cards(QuestSelectionPageController page) => page.QuestUIGrid.transform.Cast<Transform>()
		.Select(t => t.GetComponent<MainStoryBaseController>()?.QuestData ?? t.GetComponent<FreeQuestBaseController>().QuestData).ToArray();

	[Fact]
	public void QuestSelectionShowsTheAreasOwnQuestsAsCardsAndSelectsTheAskedQuest()
	{
		TestGame.Start();
		BattleSelectedModel.Get().fieldId = 1;
		TestGame.Switch("quest_selection_page", new QuestSelectionPagePretask(1, false, 2));
		QuestSelectionPageController page = TestGame.QuestPage();
		QuestDataModel[] cards = Cards(page);
		Assert.Equal(TestGame.Model<QuestDataModel[]>().Select(q => q.questId), cards.Select(q => q.questId));
		Assert.Equal(new[] { EquestType.MainStory, EquestType.MainStory, EquestType.FreeQuest }, cards.Select(q => q.eQuestType).ToArray());
		Assert.Equal(System.Array.FindIndex(cards, q => q.questId == 2), BattleSelectedModel.Get().selectedIndex);
		Assert.Equal("Area 1", page.AreaName.text);
		// The page centres the asked quest and lists its steps (none while it is locked); a tap on the first card lists that one's.
		QuestDataModel asked = cards.First(q => q.questId == 2);
		Assert.True(TestGame.Run(() => page.UICOC.centeredObject?.GetComponent<MainStoryBaseController>().QuestData == asked && TestGame.QuestSteps(page).All(r => asked.steps.Contains(r.StepData))));
		TestGame.Click(page.QuestUIGrid.transform.GetChild(0).gameObject);
		Assert.True(TestGame.Run(() => TestGame.QuestSteps(page).FirstOrDefault()?.StepData == cards[0].steps[0]));
		// The step's boss button shows its boss's attribute in the popup (hidden in the prefab), whose OK closes it.
		SubQuestBaseController row = TestGame.QuestSteps(page)[0];
		page.FrontCamera.AddComponent<UICamera>();
		page.BossInfoPopup.SetActive(false);
		Assert.True(TestGame.Run(() => row.BossButton.activeSelf));
		TestGame.Click(row.BossButton);
		Assert.True(page.BossInfoPopup.activeSelf);
		Assert.Equal("Fire", page.BossInfoAttributeText.text);
		TestGame.Click(page.BossInfoOkButton);
		Assert.False(page.BossInfoPopup.activeSelf);
		Object.Destroy(page.gameObject);

		// Another area, tapped on the area map (the character walks there), shows its own: a unit quest's card and an event story's.
		TestGame.Switch("area_page", new AreaPagePretask(1, 1));
		AreaPageController area = TestGame.AreaPage();
		Tap(area, "City_3");
		Assert.True(TestGame.Run(() => !Pages.IsPageSwitching()));
		Object.Destroy(area.transform.parent.gameObject);
		page = TestGame.QuestPage();
		Assert.Equal(new[] { 3, 3 }, Cards(page).Select(q => q.areaId));
		Assert.Equal("Area 3", page.AreaName.text);
		Assert.Equal(new[] { "0_MainStoryBase", "1_FreeEventQuestBase" }, page.QuestUIGrid.transform.Cast<Transform>().Select(t => t.name.Replace("(Clone)", string.Empty)).ToArray());
		Object.Destroy(page.gameObject);
	}

	[Fact]
	public void AWonStepReadsClearedAndTheNextStepIsOfferedAndOnlyTheLastEndsTheTutorialsBattle()
	{
		TestGame.Start();
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		UserDataModel user = TestGame.Server.User;
		user.stamina = user.staminaMax;
		// A step of quest 1 tapped on the quest selection page, which stores it and opens the partner choice, won in the tutorial's step 38,
		// whose battle BattleEndPreTask ends (step 41, saved) only on the quest's last step; the tutorial step it leaves.
		System.Func<QuestSelectionPageController, int, int> win = (page, row) => {
			QuestStepDataModel step = TestGame.QuestSteps(page)[row].StepData;
			TestGame.Click(TestGame.QuestSteps(page)[row].gameObject);
			Assert.True(TestGame.Run(() => !Pages.IsPageSwitching()));
			Object.Destroy(page.gameObject);
			Assert.Equal(new[] { 1, step.questStepId, step.stepStatus }, new[] { bsm.questId, bsm.questStepId, bsm.questStepStatus });
			bsm.partyDataId = 1;
			bsm.IsPendingBattle = false;
			TestGame.StartBattle();
			BattleResultModel result = ScriptableObject.CreateInstance<BattleResultModel>();
			result.battleId = TestGame.Model<BattleDataModel>().battleId;
			result.questId = 1;
			result.questStepId = step.questStepId;
			result.partyDataId = 1;
			result.win = true;
			TutorialManager.inTutorial = true;
			TutorialManager.step = 38;
			TestGame.Switch("battle_scene_pages/quest_result_page", new BattleEndPreTask(result));
			TutorialManager.inTutorial = false;
			return TutorialManager.step;
		};
		try {
			TestGame.Switch("quest_selection_page", new QuestSelectionPagePretask(1));
			Assert.Equal(38, win(TestGame.QuestPage(), 0));

			TestGame.Switch("quest_selection_page", new QuestSelectionPagePretask(1));
			QuestSelectionPageController page = TestGame.QuestPage();
			SubQuestBaseController[] rows = TestGame.QuestSteps(page);
			Assert.Equal(new[] { 1, 2 }, rows.Select(r => r.StepData.questStepId));
			Assert.True(rows[0].Finished);
			Assert.True(rows[1].IsNew);
			MainStoryBaseController card = page.QuestUIGrid.GetComponentsInChildren<MainStoryBaseController>().First(c => c.QuestData.questId == 1);
			Assert.Equal(1, card.FinishedSubQuest);
			Assert.False(card.IsNew);

			Assert.Equal(41, win(page, 1));
			Assert.Equal(41, user.tutorialStep);
		} finally {
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.LastStepEnd);
		}
	}

	// A tap on a city or a map point: the character walks there (iTween calls back at each leg's end) and the city's quests or the point's popup open.
	static GameObject Tap(AreaPageController page, string name)
	{
		GameObject mass = (page.AreaRoot.transform.Find(name) ?? page.MassRoot.transform.Find(name)).gameObject;
		if (name.StartsWith("City_")) page.OnAreaButtonClicked(mass); else page.OnMassButtonClicked(mass);
		MethodInfo legEnd = typeof(AreaPageController).GetMethod("OnCompleteCharaMoveTween", BindingFlags.NonPublic | BindingFlags.Instance);
		FieldInfo moving = typeof(AreaPageController).GetField("isCharaMoving", BindingFlags.NonPublic | BindingFlags.Instance);
		while ((bool)moving.GetValue(page)) legEnd.Invoke(page, null);
		return mass;
	}

	[Fact]
	public void MapPointGivesItsRewardOnceAndReadsClearedAndABattlePointStartsItsBattle()
	{
		// On stamina lent by the test, not the other tests'.
		TestGame.Start();
		UserDataModel user = TestGame.Server.User;
		int staminaBefore = user.stamina;
		user.stamina = user.staminaMax;
		BattleSelectedModel.Get().fieldId = 1;
		TestGame.Switch("area_page", new AreaPagePretask(1, 1));
		int presents = TestGame.PresentCount();
		AreaPageController page = TestGame.AreaPage();
		MassPopupController popup = page.transform.parent.GetComponentInChildren<MassPopupController>();
		Singleton<DataBase>.Instance.DeleteModel<AreaMapDataModel[]>();

		// The event point on the road from area 2 to 3: its three summon stones go to the present box, and the map read again shows it cleared.
		GameObject mass = Tap(page, "Mass_31");
		Assert.True(TestGame.Run(() => TestGame.Model<AreaMapDataModel[]>() != null));
		Assert.True(popup.treasureGetAnim.activeSelf);
		Assert.Equal("×3", popup.itemCountLabel.text);
		Assert.Equal(presents + 1, TestGame.PresentCount());
		Assert.Equal(1, TestGame.Model<AreaMapDataModel[]>().SelectMany(a => a.nextAreas).SelectMany(r => r.areaMass).First(m => m.massId == 31).massStatus);
		Assert.True(mass.transform.Find("Sprite_Point_Clear").GetComponent<UISprite>().enabled);
		Assert.False(mass.GetComponent<BoxCollider>().enabled);
		Object.Destroy(page.transform.parent.gameObject);

		// Tapped again on the map opened afresh (woken once the last map and its popup are gone), it gives nothing: the server refuses it,
		// and the map takes taps again, a city's walking there and opening its quests.
		Assert.True(TestGame.Run(() => popup == null));
		page = TutorialTests.AreaPage();
		Assert.True(TestGame.Run(() => page.MainCamera.eventReceiverMask == 1 << Config.LAYER_DEFAULT));
		Singleton<DataBase>.Instance.DeleteModel<MassRewardModel>();
		Tap(page, "Mass_31");
		Assert.True(TestGame.Run(() => !Pages.IsPageSwitching()));
		Assert.Null(TestGame.Model<MassRewardModel>());
		Assert.Equal(presents + 1, TestGame.PresentCount());
		Assert.True(TestGame.Run(() => page.MainCamera.eventReceiverMask == 1 << Config.LAYER_DEFAULT));
		Tap(page, "City_3");
		Assert.True(TestGame.Run(() => TutorialTests.Shown == "quest_selection_page" && !Pages.IsPageSwitching()));

		// The battle point on the road from area 1 to 2: its popup, then Yes goes to the partner choice, and the battle starts for its stamina.
		page = TestGame.AreaPage();
		popup = page.transform.parent.GetComponentInChildren<MassPopupController>();
		Singleton<DataBase>.Instance.DeleteModel<MassBattlePopupModel>();
		Tap(page, "Mass_13");
		Assert.True(TestGame.Run(() => TestGame.Model<MassBattlePopupModel>() != null));
		Assert.Equal("Battle point 13", popup.questNameLabel.text);
		typeof(AreaPageController).GetMethod("OnBattleMassYesClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);
		Assert.True(TestGame.Run(() => !Pages.IsPageSwitching() && TestGame.Model<PartnerDataModel[]>() != null));
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		Assert.Equal(BattleType.Mass, bsm.battleType);
		bsm.partyDataId = 1;
		bsm.IsPendingBattle = false;
		TestGame.Switch("battle_page", new BattlePreTask());
		BattleDataModel battle = TestGame.Model<BattleDataModel>();
		Assert.Equal((int)BattleType.Mass, battle.battleType);
		Assert.Equal(13, battle.massId);
		Assert.Equal(user.staminaMax - TestGame.Model<MassBattlePopupModel>().useStamina, user.stamina);
		user.stamina = staminaBefore;
		BattleResultModel result = ScriptableObject.CreateInstance<BattleResultModel>();
		result.battleId = battle.battleId;
		result.massId = 13;
		TestGame.Switch("battle_scene_pages/quest_result_page", new BattleEndPreTask(result));
		Object.Destroy(page.transform.parent.gameObject);
	}

	[Fact]
	public void StorySerifsLandAndTheConversationLoadsWhatTheyShow()
	{
		// A new step of quest 1: the party page's start button fetches its story and lines, and opens the conversation before the battle.
		TestGame.Start();
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		bsm.battleType = BattleType.Normal;
		bsm.questId = 1;
		bsm.questStepId = 1;
		bsm.questStepStatus = 1;
		bsm.IsPendingBattle = false;
		TestGame.ChoosePartner(p => true);
		PartySelectPageController page = TestGame.PartySelectPage();
		TestGame.Click(page.StartButton);
		Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "conversation_page" && !Pages.IsPageSwitching()));
		Object.Destroy(page.gameObject);
		TestGame.DropPartner();
		Assert.Equal(BattleSelectedModel.ConversationState.Before, bsm.conversationState);
		Assert.Equal(1, TestGame.Model<StoryMstModel>().questId);
		SerifListModel serifs = TestGame.Model<SerifListModel>();
		Assert.Equal(new[] { 1, 2, 3 }, serifs.serifList.Select(s => s.serifOrder));
		Assert.NotNull(TextureListModel.GetTextureModel("background", serifs.serifList[0].backgroundImg + ".jpg"));
		Assert.NotNull(TextureListModel.GetTextureModel("unit/full", serifs.serifList[0].charaLeftImg + ".png"));
	}

	[Fact]
	public void ImagePageShowsTheLeaderInFullAsPlayerInfoLoadedIt()
	{
		TestGame.Switch("menu_playerinfo_page", new MenuPlayerinfoPagePretask());
		TextureModel full = TextureListModel.GetTextureModel("unit/full", TestGame.Model<MenuPlayerinfoModel>().leaderUnitData.unitMst.img + ".png");
		Assert.NotNull(full.Texture);
		ImagePageController.dataType = ImagePageController.DataType.Playerinfo;
		TestGame.Switch("image_page", null);

		var page = new GameObject("ImagePageController");
		page.SetActive(false);
		var image = page.AddComponent<ImagePageController>();
		image.ImageTexture = page.AddComponent<UITexture>();
		image.DragCamera = page.AddComponent<Camera>();
		page.AddComponent<PinchZoom>();
		image.DragPanel = page.AddComponent<UIPanel>();
		page.SetActive(true);
		TestGame.Run(() => false, 0.2);
		Assert.Same(full.Texture, image.ImageTexture.mainTexture);
		Object.Destroy(page);
	}

	// The event top as its prefab holds it: the daily, competition and joint rows (hidden in its list) that it clones for each event quest.
	static EventQuestTopPageController EventTop() => TestGame.Prefab<EventQuestTopPageController>(p => {
		p.DailyBannerInfo = Row<DailyQuestBannerInfoBaseController>(p.Grid);
		p.CompetitionBannerInfo = Row<CompetitionQuestBannerInfoBaseController>(p.Grid);
		p.JointBannerInfo = Row<JointQuestBannerInfoBaseController>(p.Grid);
	});

	// A list's row template, hidden in its grid, with the reward icon it clones.
	static GameObject Row<T>(GameObject grid) where T : MonoBehaviour => TestGame.Prefab<T>(r => {
		r.transform.parent = grid.transform;
		TestGame.Fill(((GameObject)typeof(T).GetField("ItemIconBase").GetValue(r)).AddComponent<ItemIconController>());
	}, wake: false).gameObject;

	// An event quest chosen on the event top: a tap on the first row of its kind opens the quest's page with its pretask.
	static T Choose<T>() where T : EventQuestTopPageBannerBaseController
	{
		TestGame.Switch("events/event_quest_top_page", new EventQuestTopPagePretask());
		EventQuestTopPageController top = EventTop();
		T row = top.Grid.GetComponentsInChildren<T>().First();
		TestGame.Click(row.gameObject);
		Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName != "events/event_quest_top_page" && !Pages.IsPageSwitching()));
		Object.Destroy(top.gameObject);
		return row;
	}

	[Fact]
	public void CompetitionRunAddsItsDistanceWhichTheResultRankingShowsAsTheUsersScore()
	{
		TestGame.Server.User.gateKey = Mathf.Max(1, TestGame.Server.User.gateKey);
		CompetitionQuestDataModel competition = Choose<CompetitionQuestBannerInfoBaseController>().model;
		Assert.NotEmpty(TestGame.Model<DayQuestDataModel[]>());
		int distance = competition.userDistance;

		// A run of 40 m in the competition chosen on the event top, from its battle to its result.
		BattleSelectedModel selected = BattleSelectedModel.Get();
		selected.IsPendingBattle = false;
		selected.partyDataId = TestGame.PartyWithUnits();
		TestGame.Switch("battle_page", new BattlePreTask());
		BattleResultModel result = ScriptableObject.CreateInstance<BattleResultModel>();
		result.battleId = TestGame.Model<BattleDataModel>().battleId;
		result.competitionQuestId = competition.competitionQuestId;
		result.competitionDistance = 40;
		result.win = true;
		TestGame.Switch("battle_scene_pages/quest_result_page", new BattleEndPreTask(result));
		Assert.True(TestGame.Model<BattleEffectModel>().score > 0);

		// The result page's ranking step, as its prefab holds it: the user's own row shows the competition's distance.
		GameObject resultPage = new GameObject("quest_result_page"), step = new GameObject("ranking");
		resultPage.SetActive(false);
		step.SetActive(false);
		QuestResultRankingController ranking = step.AddComponent<QuestResultRankingController>();
		ranking.resultPageController = resultPage.AddComponent<QuestResultPageController>();
		ranking.resultPageController.NGUICamera = new GameObject("Camera");
		ranking.resultPageController.NGUICamera.AddComponent<UICamera>();
		TestGame.Fill(ranking);
		foreach (GameObject grid in new[] { ranking.GridAll, ranking.GridFriend, ranking.GridBorder, ranking.pageNumBaseGrid }) grid.AddComponent<UIGrid>();
		TestGame.Fill(ranking.RankingBase.AddComponent<RankingUnitBaseController>());
		foreach (var part in new[] { new { name = "LabelLoading", parent = ranking.ScrollPanel }, new { name = "SpriteBg", parent = ranking.RankingBase }, new { name = "Label", parent = ranking.pageNumBase }, new { name = "Background", parent = ranking.pageNumBase } }) {
			GameObject go = new GameObject(part.name);
			go.transform.parent = part.parent.transform;
			if (part.name == "Label") go.AddComponent<UILabel>(); else go.AddComponent<UISprite>();
		}
		step.SetActive(true);
		Assert.True(TestGame.Run(() => ranking.GridBorder.transform.childCount > 0));
		RankingUnitBaseController[] rows = ranking.GridBorder.GetComponentsInChildren<RankingUnitBaseController>();
		RankingUnitBaseController own = rows.Single(r => r.rankerData.uid == TestGame.Model<UserDataModel>().uid);
		Assert.Equal((distance + 40).ToString(), own.scoreLabel.text);
		Assert.Equal("bg_myscore", own.transform.FindChild("SpriteBg").GetComponent<UISprite>().spriteName);
		Assert.Equal(Enumerable.Range(1, rows.Length), rows.Select(r => r.rankerData.rank));
		Assert.Equal(rows.Select(r => r.rankerData.score).OrderByDescending(x => x), rows.Select(r => r.rankerData.score));
		Object.Destroy(step);
		Object.Destroy(resultPage);

		// The event top's quest tells the same rank.
		TestGame.Switch("events/event_quest_top_page", new EventQuestTopPagePretask());
		Assert.Equal(own.rankerData.rank, TestGame.Model<CompetitionQuestDataModel[]>()[0].userRanking);
	}

	[Fact]
	public void DailyDetailKeepsTheChosenQuestAndLoadsItsRewardIcons()
	{
		TestGame.Server.User.stamina = TestGame.Server.User.staminaMax;
		Singleton<DataBase>.Instance.SetModel<DayQuestDataModel>(null);
		DayQuestDataModel daily = Choose<DailyQuestBannerInfoBaseController>().model;
		DayQuestDataModel shown = TestGame.Model<DayQuestDataModel>();
		Assert.Equal(daily.dayQuestId, shown.dayQuestId);
		RewardDataModel reward = shown.difficulties[0].obtainableItem[0];
		Assert.NotNull(TextureListModel.GetTextureModel(reward.itemType == 1 ? "unit/icon" : "item/material", reward.unitImg + (reward.itemType == 1 ? ".png" : ".jpg")));

		// Its first difficulty, tapped on the detail page, won in 30 s without damage: the difficulty's row then shows the S rank.
		DailyQuestDetailPageController page = DailyDetail();
		TestGame.Click(page.Grid.GetComponentsInChildren<DailyQuestDetailBannerInfoBaseController>().First().gameObject);
		Assert.True(TestGame.Run(() => !Pages.IsPageSwitching() && TestGame.Model<PartnerDataModel[]>() != null));
		Object.Destroy(page.gameObject);
		BattleSelectedModel selected = BattleSelectedModel.Get();
		Assert.Equal(new[] { daily.dayQuestId, shown.difficulties[0].dayQuestDifficulty }, new[] { selected.questId, selected.questStepId });
		selected.IsPendingBattle = false;
		selected.partyDataId = TestGame.PartyWithUnits();
		TestGame.Switch("battle_page", new BattlePreTask());
		BattleResultModel result = ScriptableObject.CreateInstance<BattleResultModel>();
		result.battleId = TestGame.Model<BattleDataModel>().battleId;
		result.win = true;
		result.clearTime = 30;
		TestGame.Switch("battle_scene_pages/quest_result_page", new BattleEndPreTask(result));
		BattleEffectModel effect = TestGame.Model<BattleEffectModel>();
		Assert.Equal("S", effect.scoreRank);
		// The result's score panel (a daily battle's), as its prefab holds it, counts up untapped from its open animation's end to the
		// no-damage stamp, whose end shows the rank: its clear bonus shows the win's basic score and its total ends at the score.
		QuestResultScoreController score = TestGame.Prefab<QuestResultScoreController>(s => s.panelTween = s.gameObject.AddComponent<TweenScale>());
		EngineLoop.RunFrame();
		score.OnFinishOpenAnimation();
		Assert.True(TestGame.Run(() => score.noInjuredOnSprite.activeSelf));
		score.OnFinishNoInjureIconAnimation();
		Assert.Equal("icon_rank_s", score.rankSprite.spriteName);
		Assert.Equal(new[] { effect.basicScore, effect.score }.Select(s => s.ToString()), new[] { score.clearBonusLabel.text, score.totalScoreLabel.text });
		Object.Destroy(score.gameObject);
		Singleton<DataBase>.Instance.SetModel<DayQuestDataModel>(null);
		TestGame.Switch("events/daily_quest_detail_page", new DailyQuestDatailPagePretask());
		page = DailyDetail();
		Assert.Equal("icon_s", page.Grid.GetComponentsInChildren<DailyQuestDetailBannerInfoBaseController>().First().RankIcon.spriteName);
		Object.Destroy(page.gameObject);
	}

	// The daily quest's page as its prefab holds it: the difficulty row (hidden in its list) that it clones for each difficulty.
	static DailyQuestDetailPageController DailyDetail() => TestGame.Prefab<DailyQuestDetailPageController>(p => {
		p.BannerInfo = Row<DailyQuestDetailBannerInfoBaseController>(p.Grid);
		p.BannerInfo.GetComponent<DailyQuestDetailBannerInfoBaseController>().ItemGrid.AddComponent<UIGrid>();
	});

	[Fact]
	public void ChargingGateKeysFillsTheJointQuestKeysForOneStone()
	{
		TestGame.Start();
		UserDataModel user = TestGame.Server.User;
		user.gateKey = 0;
		user.coin = System.Math.Max(user.coin, 1);
		Choose<JointQuestBannerInfoBaseController>();
		int coin = TestGame.Model<UserDataModel>().coin;

		// The detail page's charge button asks, and its OK charges: the popup tells so and every key lights.
		EventQuestJointDetailPageController page = DetailPage<EventQuestJointDetailPageController>();
		UISprite[] keys = page.GateKeyGrid.GetComponentsInChildren<UISprite>();
		Assert.All(keys, k => Assert.Equal(Color.gray, k.color));
		TestGame.Click(page.ChargeGateKeyBtn);
		TestGame.Click(page.GatekeyChargeOkBtn);
		Assert.True(TestGame.Run(() => page.ConfirmPopupBody.text == "Gate keys charged."));
		Assert.All(keys, k => Assert.Equal(Color.white, k.color));
		Object.Destroy(page.gameObject);

		TestGame.Switch("events/event_quest_detail_page", new EventQuestDetailPagePretask());
		JointQuestDataModel joint = TestGame.Model<JointQuestDataModel[]>()[0];
		Assert.Equal(joint.gateKeyMax, joint.userGateKey);
		Assert.Equal(coin - 1, TestGame.Model<UserDataModel>().coin);
	}

	// An event detail page as its prefab holds it: the reward list's row and item icon, a friend ranking of two rows, the gate keys.
	static T DetailPage<T>() where T : EventQuestDetailPageController => TestGame.Prefab<T>(p => {
		p.NGUICamera.AddComponent<UICamera>();
		for (int i = 0; i < 4; i++) TestGame.Child(p.GateKeyGrid.gameObject, "GateKey" + i, typeof(UISprite));
		p.RewardListContainer.AddComponent<UIGrid>();
		TestGame.Child(p.RewardListItemBase, "ItemIconContainer");
		TestGame.Child(p.RewardListItemBase, "RangeText", typeof(UILabel));
		TestGame.Child(p.RewardListItemBase, "GetIcon");
		p.IconBase = TestGame.Prefab<ItemIconController>().gameObject;
		for (int i = 0; i < 2; i++) TestGame.Prefab<RankingUnitBaseController>().transform.parent = p.RankingBase.transform;
	});

	[Fact]
	public void RankingButtonOfTheJointAndCompetitionDetailPagesOpensTheRankingOnceTheFriendRankingShows()
	{
		TestGame.Start();
		foreach (BattleType type in new[] { BattleType.Joint, BattleType.Competition }) {
			if (type == BattleType.Joint) Choose<JointQuestBannerInfoBaseController>();
			else Choose<CompetitionQuestBannerInfoBaseController>();
			Singleton<DataBase>.Instance.DeleteModel<RealtimeRankingModel>();
			EventQuestDetailPageController page = type == BattleType.Joint ? (EventQuestDetailPageController)DetailPage<EventQuestJointDetailPageController>() : DetailPage<EventQuestCompetitionDetailPageController>();

			// The friend ranking that lands fills the page's rows in order, and the page is no longer busy.
			Assert.True(TestGame.Run(() => !page.isWorking));
			RankingListModel[] friends = TestGame.Model<RealtimeRankingModel>().rankingList;
			RankingUnitBaseController[] rows = page.RankingBase.GetComponentsInChildren<RankingUnitBaseController>();
			Assert.NotEmpty(friends);
			Assert.Equal(friends.Take(rows.Length).Select(r => r.userName), rows.Take(friends.Length).Select(r => r.nameLabel.text));

			// Its ranking button opens the ranking page, whose pretask reads the ranking afresh.
			Singleton<DataBase>.Instance.DeleteModel<RealtimeRankingModel>();
			TestGame.Click(page.RankingBtn);
			Assert.True(TestGame.Run(() => TestGame.Model<RealtimeRankingModel>() != null && !Pages.IsPageSwitching()));
			Assert.Equal(friends.Select(r => r.uid), TestGame.Model<RealtimeRankingModel>().rankingList.Select(r => r.uid));
			Object.Destroy(page.gameObject);
		}
	}

	// The competition top as its prefab holds it: the rows its ranking, rank and reward lists clone, with the parts they look up.
	static CompetitionTopPageController CompetitionTop() => TestGame.Prefab<CompetitionTopPageController>(p => {
		p.NGUICamera.AddComponent<UICamera>();
		p.GateKey.TimeCount.AddComponent<UILabel>();
		p.ItemBasePrefab = TestGame.Prefab<ItemIconController>().gameObject;
		foreach (string part in new[] { "UnitBase", "Rank_Icon" }) TestGame.Child(p.Top.RakingBasePrefab, part);
		foreach (string label in new[] { "UserName_Label", "bg_Rank/Rank_Label", "Range_Label", "Total_Range_Label" }) TestGame.Child(p.Top.RakingBasePrefab, label, typeof(UILabel));
		foreach (string part in new[] { "UnitBase", "MainRank_Icon", "BgGroup" }) TestGame.Child(p.Rank.RakingBasePrefab, part);
		foreach (string label in new[] { "User_Name", "Range_Label", "Total_Range_Label" }) TestGame.Child(p.Rank.RakingBasePrefab, label, typeof(UILabel));
		foreach (GameObject row in new[] { p.Rank.RakingBasePrefab, p.Reward.RankReward.RewardBasePrefab, p.Reward.EventReward.RewardBasePrefab }) {
			TestGame.Child(row, "RinkingIcon", typeof(UISprite));
			TestGame.Child(row, "RinkingIcon/Num", typeof(UILabel));
		}
		foreach (GameObject row in new[] { p.Reward.AchievementReward.RewardBasePrefab, p.Reward.RankReward.RewardBasePrefab, p.Reward.EventReward.RewardBasePrefab }) {
			TestGame.Child(row, "Item_Label", typeof(UILabel));
			TestGame.Child(row, "ItemBox");
		}
		TestGame.Child(p.Reward.AchievementReward.RewardBasePrefab, "Distance_Label", typeof(UILabel));
		TestGame.Child(p.Reward.AchievementReward.RewardBasePrefab, "Get_Sprite");
		foreach (GameObject button in new[] { p.Reward.AchievementReward.Button, p.Reward.RankReward.Button, p.Reward.EventReward.Button }) {
			TestGame.Child(button, "Background", typeof(UISprite), typeof(TweenColor));
			TestGame.Child(button, "Background/Label", typeof(UIGradientLabel));
		}
	});

	[Fact]
	public void CompetitionTopOpensByItsNameWithItsRankingAndChargesGateKeysForAStone()
	{
		TestGame.Start();
		UserDataModel user = TestGame.Server.User;
		user.gateKey = 0;
		user.coin = System.Math.Max(user.coin, 1);
		int coin = user.coin;
		BattleSelectedModel selected = BattleSelectedModel.Get();
		selected.battleType = BattleType.Joint;	// as a joint quest left it

		// The home page's web view asks for the page by its name.
		GameObject homeObject = new GameObject("HomePageController");
		homeObject.SetActive(false);
		HomePageController home = homeObject.AddComponent<HomePageController>();
		home.NetUICon = Pages.NetUICon;
		home.NGUICamera = homeObject.AddComponent<UICamera>();
		home.RedirectPage(Boomlagoon.JSON.JSONObject.Parse("{\"page\":\"competition_top_page\"}"));
		Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "competition_top_page" && !Pages.IsPageSwitching()));
		Object.Destroy(homeObject);
		CompetitionTopModel top = TestGame.Model<CompetitionTopModel>();

		// The page shows the user's place among the ranked and, with no gate key left, offers the charge.
		CompetitionTopPageController page = CompetitionTop();
		CompetitionRankModel own = top.rankingData.Single(r => r.userData.uid == user.uid);
		Assert.Equal(top.rankingData.Length, page.Top.RankingGrid.transform.childCount);
		Assert.Equal(own.rank + " 位", page.Top.RankingGrid.transform.Find("RankingBox" + own.rank.ToString("00") + "/bg_Rank/Rank_Label").GetComponent<UILabel>().text);
		Assert.Equal(page.DisableColor, page.GateKey.Key01.color);
		TestGame.Click(page.GateKey.ChargeButton);
		TestGame.Click(page.Confirm.RightOkButton);
		Assert.True(TestGame.Run(() => page.Confirm.BodyLabel.text == "Gate keys charged."));
		Assert.Equal(Color.white, page.GateKey.Key04.color);
		Assert.Equal(CompetitionTopPageController.GATE_KEY_MAX, user.gateKey);
		Assert.Equal(coin - 1, user.coin);

		// Its Start opens the partner page for the competition quest served, and the battle then started is that competition's.
		TestGame.Click(page.Confirm.CenterReturnButton);
		Singleton<DataBase>.Instance.DeleteModel<PartnerDataModel[]>();
		TestGame.Click(page.Top.StartButton);
		Assert.True(TestGame.Run(() => TestGame.Model<PartnerDataModel[]>() != null && !Pages.IsPageSwitching()));
		int quest = TestGame.Call<CompetitionQuestListRes>(done => MsgPackDataAPI.CreateConnection("/competition/get_competition_quest", done)).competitionQuestList[0].competitionQuestId;
		Assert.Equal(BattleType.Competition, selected.battleType);
		Assert.Equal(quest, selected.questId);
		selected.partyDataId = TestGame.PartyWithUnits();
		selected.IsPendingBattle = false;
		selected.UseBoostItemList = string.Empty;
		BattleDataModel battle = TestGame.StartBattle();
		Assert.Equal((int)BattleType.Competition, battle.battleType);
		Assert.Equal(quest, battle.competitionQuestId);
		Object.Destroy(page.gameObject);
	}
}
