using System.Collections.Generic;
using System.Linq;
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
		Assert.Equal(new[] { nodes["Mass_11"], nodes["Mass_12"] }, route);
		Assert.Equal(200, route.Sum(n => n.fromEdgeCost));
	}

	[Fact]
	public void QuestSelectionLandsTheAreaQuestsAndSelectsTheAskedQuest()
	{
		TestGame.Start();
		BattleSelectedModel.Get().fieldId = 1;
		TestGame.Switch("quest_selection_page", new QuestSelectionPagePretask(1, false, 2));
		QuestDataModel[] quests = TestGame.Model<QuestDataModel[]>();
		Assert.NotEmpty(quests);
		Assert.All(quests, q => Assert.Equal(1, q.areaId));
		Assert.Equal(System.Array.FindIndex(quests, q => q.questId == 2), BattleSelectedModel.Get().selectedIndex);
		Assert.Equal("Area 1", BattleSelectedModel.Get().areaName);
		Assert.NotNull(TestGame.Model<UserDataModel>());
	}

	[Fact]
	public void StorySerifsLandAndTheConversationLoadsWhatTheyShow()
	{
		TestGame.Start();
		Singleton<DataBase>.Instance.SetModel<SerifListModel>(null);
		bool done = false;
		var connection = new GroupConnectionTask();
		connection.AddRequest<QuestGetSerifListRequest, SerifListModel>(null, false).SetIds(1, 11, 1);
		connection.OnSuccess = () => done = true;
		connection.Enqueue(PageSwitchManager.Effect.InPageLoading);
		Assert.True(TestGame.Run(() => done && !Pages.IsPageSwitching()));
		SerifListModel serifs = TestGame.Model<SerifListModel>();
		Assert.Equal(new[] { 1, 2, 3 }, serifs.serifList.Select(s => s.serifOrder));

		TestGame.Switch("conversation_page", new ConversationPagePretask());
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

	[Fact]
	public void CompetitionRunAddsItsDistanceWhichTheResultRankingShowsAsTheUsersScore()
	{
		TestGame.Switch("events/event_quest_top_page", new EventQuestTopPagePretask());
		Assert.NotEmpty(TestGame.Model<DayQuestDataModel[]>());
		CompetitionQuestDataModel competition = TestGame.Model<CompetitionQuestDataModel[]>()[0];
		int distance = competition.userDistance;

		// A run of 40 m in the competition chosen on the event top, from its battle to its result.
		BattleSelectedModel selected = BattleSelectedModel.Get();
		selected.battleType = BattleType.Competition;
		selected.questId = competition.competitionQuestId;
		selected.IsPendingBattle = false;
		selected.partyDataId = TestGame.Call<PartyRes>(done => MsgPackDataAPI.CreateConnection("/battle/get_parties", done)).partyList.First(p => p.partyUnit.Any(u => u.unitDataId != 0)).partyDataId;
		TestGame.Server.User.gateKey = Mathf.Max(1, TestGame.Server.User.gateKey);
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
		TestGame.Parts(ranking);
		foreach (GameObject grid in new[] { ranking.GridAll, ranking.GridFriend, ranking.GridBorder, ranking.pageNumBaseGrid }) grid.AddComponent<UIGrid>();
		TestGame.Parts(ranking.RankingBase.AddComponent<RankingUnitBaseController>());
		ranking.pageNumBase.AddComponent<BoxCollider>();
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
		TestGame.Switch("events/event_quest_top_page", new EventQuestTopPagePretask());
		DayQuestDataModel daily = TestGame.Model<DayQuestDataModel[]>()[0];
		BattleSelectedModel.Get().battleType = BattleType.DAILY;
		BattleSelectedModel.Get().questId = daily.dayQuestId;
		Singleton<DataBase>.Instance.SetModel<DayQuestDataModel>(null);

		TestGame.Switch("events/daily_quest_detail_page", new DailyQuestDatailPagePretask());
		DayQuestDataModel shown = TestGame.Model<DayQuestDataModel>();
		Assert.Equal(daily.dayQuestId, shown.dayQuestId);
		RewardDataModel reward = shown.difficulties[0].obtainableItem[0];
		Assert.NotNull(TextureListModel.GetTextureModel(reward.itemType == 1 ? "unit/icon" : "item/material", reward.unitImg + (reward.itemType == 1 ? ".png" : ".jpg")));

		// Its first difficulty won in 30 s without damage: the difficulty's row on the detail page shows the S rank.
		BattleSelectedModel selected = BattleSelectedModel.Get();
		selected.questStepId = shown.difficulties[0].dayQuestDifficulty;
		selected.IsPendingBattle = false;
		selected.partyDataId = TestGame.Call<PartyRes>(done => MsgPackDataAPI.CreateConnection("/battle/get_parties", done)).partyList.First(p => p.partyUnit.Any(u => u.unitDataId != 0)).partyDataId;
		TestGame.Server.User.stamina = TestGame.Server.User.staminaMax;
		TestGame.Switch("battle_page", new BattlePreTask());
		BattleResultModel result = ScriptableObject.CreateInstance<BattleResultModel>();
		result.battleId = TestGame.Model<BattleDataModel>().battleId;
		result.win = true;
		result.clearTime = 30;
		TestGame.Switch("battle_scene_pages/quest_result_page", new BattleEndPreTask(result));
		Assert.Equal("S", TestGame.Model<BattleEffectModel>().scoreRank);
		Singleton<DataBase>.Instance.SetModel<DayQuestDataModel>(null);
		TestGame.Switch("events/daily_quest_detail_page", new DailyQuestDatailPagePretask());
		GameObject row = new GameObject("difficulty");
		DailyQuestDetailBannerInfoBaseController banner = TestGame.Parts(row.AddComponent<DailyQuestDetailBannerInfoBaseController>());
		TestGame.Parts(banner.ItemIconBase.AddComponent<ItemIconController>());
		banner.ItemGrid.AddComponent<UIGrid>();
		banner.model = TestGame.Model<DayQuestDataModel>().difficulties[0];
		banner.Init();
		Assert.Equal("icon_s", banner.RankIcon.spriteName);
		Object.Destroy(row);
	}

	[Fact]
	public void ChargingGateKeysFillsTheJointQuestKeysForOneStone()
	{
		TestGame.Start();
		BattleSelectedModel.Get().battleType = BattleType.JOINT;
		TestGame.Switch("events/event_quest_detail_page", new EventQuestDetailPagePretask());
		JointQuestDataModel joint = TestGame.Model<JointQuestDataModel[]>()[0];
		int coin = TestGame.Model<UserDataModel>().coin;

		EmptyRes res = TestGame.Call<EmptyRes>(done => MsgPackDataAPI.CreateConnection<EmptyRes>("/competition/charge_gate_key", done));
		Assert.Equal(6, res.header.status);

		TestGame.Switch("events/event_quest_detail_page", new EventQuestDetailPagePretask());
		joint = TestGame.Model<JointQuestDataModel[]>()[0];
		Assert.Equal(joint.gateKeyMax, joint.userGateKey);
		Assert.Equal(coin - 1, TestGame.Model<UserDataModel>().coin);
	}
}
