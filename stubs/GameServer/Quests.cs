// Stands in for the game's server (not rebuilt): the area map, story lines, and the daily, competition and joint quests.
using System;
using System.Collections.Generic;
using System.Linq;

public partial class GameServer
{
	AreaMapDataModel[] areaMaps;
	DayQuestDataModel[] dayQuests;
	CompetitionQuestDataModel[] competitionQuests;
	JointQuestDataModel[] jointQuests;
	// The tutorial's battles (quests 90001 to 90005, one step each, as BattleTutorialPreTask and the party page's fifth battle ask them): no stamina, always open.
	readonly QuestDataModel[] tutorialQuests = Enumerable.Range(90001, 5).Select(q => new QuestDataModel { questId = q, areaId = 1, areaName = "Area 1", questName = "Tutorial " + (q - 90000), canPlay = true, totalStep = 1, ongoingStep = 1,
		steps = new[] { new QuestStepDataModel { questStepId = 1, difficulty = 1, stepRank = string.Empty, obtainableItem = new RewardDataModel[0], obtainedItem = new RewardDataModel[0] } } }).ToArray();

	void SeedQuests()
	{
		// The tutorial's story: the sixth battle's quest 7 in area 4, then its stages 24 to 61 (as TutorialManager numbers them), a quest a
		// stage in area 11, each opened by clearing the one before; stage 38-40's has two steps, whose last ends it. Then the material quest
		// (stage 62-64) in area 18 of field 2, world 0, the gate, whose road on to area 19 is shown and not open. The tutorial's steps take no stamina.
		quests = quests.Concat(new[] { StoryQuest(7, 4, 1) }).Concat(Enumerable.Range(0, 14).Select(i => StoryQuest(101 + i, i < 13 ? 11 : 18, i == 5 ? 2 : 1))).ToArray();
		// Field 1, world 1: the road from area 1 to area 2 passes a cleared battle mass and an unopened event mass; area 3 is the way round.
		// The road from area 2 to area 3 passes another event mass; area 2's second road (to area 4) is not open. Area 3's first road leads
		// to area 4 past the two battle masses of the tutorial's third and fourth battles (10 and 11), cleared. The tutorial's maps rewrite
		// these slots in place (AreaPageController.MakeStep5Data to MakeStep20Data): area 2's second road, area 3's first road and area 4.
		// Area 4's road on to area 11, the story's (where the map guide's next arrow points), passes three unopened treasure boxes, 19 to 21,
		// along which the guide's hand goes.
		areaMaps = new[] {
			Area(1, 0, 0, Road(2, Mass(13, 1, 1, 100, 0, 1, 2, 1), Mass(12, 2, 0, 200, 0)), Road(3)),
			Area(2, 300, 0, Road(3, Mass(31, 2, 0, 300, 300, 2, 3)), Shut(Road(4))),
			Area(3, 0, 300, Road(4, Mass(10, 1, 1, 0, 400, 3, 4, 1), Mass(11, 1, 1, 0, 500, 3, 4, 2)), Road(2)),
			Area(4, 0, 600, Road(11, Mass(19, 2, 0, 230, 465, 4, 11), Mass(20, 2, 0, 300, 365, 4, 11), Mass(21, 2, 0, 400, 365, 4, 11))),
			Area(11, 600, 600),
			Area(18, 0, 0, Road(19)), Area(19, 300, 0)
		};
		foreach (AreaMapDataModel a in areaMaps.Where(a => a.areaId >= 18)) { a.fieldId = 2; a.worldId = 0; }
		areaMaps.First(a => a.areaId == 18).nextAreas[0].roadOpenFlag = 0;
		string end = DateTime.Today.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss");
		dayQuests = new[] { FillBlanks(new DayQuestDataModel {
			dayQuestId = 1, dayQuestName = "Materia trial", dayQuestType = 8, rewardKind = 1, endDate = end,
			clearCompReward = new RewardItemEffectModel { itemType = ItemIconUtility.CATEGORY_MATERIA, itemId = 11, unitImg = "materia_11", name = "Water materia" },
			difficulties = new[] { 1, 2, 3 }.Select(d => new DayQuestDifficultyModel { dayQuestDifficulty = d, enemyLevel = 5 * d, useStamina = 5 * d, rank = string.Empty,
				obtainableItem = new[] { new RewardDataModel { itemType = ItemIconUtility.CATEGORY_MATERIA, itemId = 11, unitImg = "materia_11" } }, obtainedItem = new RewardDataModel[0] }).ToArray()
		}, 0) };
		competitionQuests = new[] { new CompetitionQuestDataModel { competitionQuestId = 1, competitionQuestName = "Distance trial", endDate = end, gateKeyMax = GATE_KEY_MAX, gateKeyRemainingTime = "00:30:00", useGateKey = 1, mainDisplayItem = Distances()[0].distanceItem[0], targetDistance = Distances() } };
		jointQuests = new[] { new JointQuestDataModel { jointQuestId = 1, jointQuestName = "Joint raid", endDate = end, gateKeyMax = GATE_KEY_MAX, gateKeyRemainingTime = "00:30:00", useGateKey = 1, mainDisplayItem = Distances()[0].distanceItem[0], targetDistance = Distances() } };

		// The footer's story shortcut: the field and world of the next story quest; off once all are cleared.
		provided["NextStoryDataModel"] = () => {
			AreaMapDataModel area = NextStoryArea();
			return new NextStoryDataModel { enableShortcut = area != null, nextStoryFieldId = area?.fieldId ?? 0, nextStoryWorldId = area?.worldId ?? 0 };
		};
		// Gate keys are the user's, shared by both kinds; the user's ranking is by the quest's distance.
		provided["DayQuestDataModel[]"] = () => dayQuests;
		provided["CompetitionQuestDataModel[]"] = () => { foreach (var q in competitionQuests) { q.userGateKey = user.gateKey; q.userRanking = UserRank(q.userDistance); } return competitionQuests; };
		provided["JointQuestDataModel[]"] = () => { foreach (var q in jointQuests) { q.userGateKey = user.gateKey; q.userRanking = UserRank(q.userDistance); } return jointQuests; };
		provided["CompetitionHomeRankingModel"] = CompetitionInformation;

		// Stage 38-40's quest gives the water materia that the materia guide (step 41) after it shows.
		quests.First(q => q.questId == 106).clearCompReward = new RewardItemEffectModel { itemType = ItemIconUtility.CATEGORY_MATERIA, itemId = 11, unitImg = "materia_11", name = "Water materia" };
	}

	// The user's best score on each story step (by quest and step) and daily difficulty, which their rankings show.
	readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
	// Each competition quest's distance as the home page last told it.
	readonly Dictionary<int, int> competitionTold = new Dictionary<int, int>();

	static string ScoreKey(int questId, int questStepId, int dayQuestId, int difficulty) => dayQuestId != 0 ? "day " + dayQuestId + " " + difficulty : "step " + questId + " " + questStepId;

	long BestScore(string key)
	{
		long score;
		return bestScores.TryGetValue(key, out score) ? score : 0;
	}

	// The value a ranking route ranks the user by: its competition or joint quest's distance, its daily difficulty's or story step's best score.
	long RankingScore(Call c, string quest)
	{
		switch (quest) {
		case "_competition_quest": return (competitionQuests.FirstOrDefault(q => q.competitionQuestId == c.Int("competition_quest_id")) ?? throw new Fail(STATUS_BAD, "no competition quest")).userDistance;
		case "_joint_quest": return (jointQuests.FirstOrDefault(q => q.jointQuestId == c.Int("joint_quest_id")) ?? throw new Fail(STATUS_BAD, "no joint quest")).userDistance;
		case "_day_quest": return BestScore(ScoreKey(0, 0, c.Int("day_quest_id"), c.Int("day_quest_difficulty")));
		default: return BestScore(ScoreKey(c.Int("quest_id"), c.Int("quest_step_id"), 0, 0));
		}
	}

	// The user by this score among the friends (or all players), each of them scoring by level, ranked from 1.
	RealtimeRankingModel Ranking(bool friendsOnly, long score)
	{
		RankingListModel[] rows = (friendsOnly ? friends : players.Keys.ToList()).Select(uid => players[uid].userData).Concat(new[] { user }).Select(u => new RankingListModel { uid = u.uid, userName = u.name, score = u.uid == user.uid ? (int)score : u.level * 100, unitImg = "unit_101" }).OrderByDescending(r => r.score).ToArray();
		for (int i = 0; i < rows.Length; i++) rows[i].rank = rows[i].ranking = i + 1;
		return new RealtimeRankingModel { rankingList = rows, totalCount = rows.Length, rankingRewardList = new[] { new EventQuestRankingRewardListModel { upperDistance = 500 }, new EventQuestRankingRewardListModel { lowerDistance = 500 } } };
	}

	int UserRank(long score) => Ranking(false, score).rankingList.First(r => r.uid == user.uid).rank;

	// The user's standing in each competition quest whose distance grew since the home page last told it.
	CompetitionHomeRankingModel CompetitionInformation()
	{
		CompetitionRankModel[] ranks = competitionQuests.Where(q => q.userDistance > (competitionTold.ContainsKey(q.competitionQuestId) ? competitionTold[q.competitionQuestId] : 0)).Select(q => new CompetitionRankModel {
			rank = UserRank(q.userDistance), distance = q.userDistance, totalDistance = q.userDistance, userData = user, leaderUnit = PartyUnit(Leader(), 0)
		}).ToArray();
		foreach (CompetitionQuestDataModel q in competitionQuests) competitionTold[q.competitionQuestId] = q.userDistance;
		return new CompetitionHomeRankingModel { rankingData = new CompetitionHomeRankingsModel { ranking = ranks, eventRanking = new CompetitionRankModel[0] } };
	}

	static CompetitionQuestTargetDistanceModel[] Distances() => new[] {
		new CompetitionQuestTargetDistanceModel { distance = 100, distanceItem = new[] { new CompetitionQuestDistanceItemModel { itemType = ItemIconUtility.CATEGORY_MATERIA, itemId = 11, unitImg = "materia_11" } } },
		new CompetitionQuestTargetDistanceModel { distance = 500, distanceItem = new[] { new CompetitionQuestDistanceItemModel { itemType = ItemIconUtility.CATEGORY_UNIT, itemId = 201, unitImg = "unit_201" } } }
	};

	// The tutorial's story (area 4's quest 7, the sixth battle's, then 101 on) as a player has it who cleared it up to this quest of it (a
	// test's switch): the quests before it cleared, it open and new, the ones after it new and not yet open.
	public void StoryAt(int questId)
	{
		lock (gate) {
			foreach (QuestDataModel q in quests.Where(q => q.questId > 100 || q.questId == 7)) {
				foreach (QuestStepDataModel s in q.steps) s.stepStatus = q.questId < questId ? 3 : 1;
				q.ongoingStep = q.questId < questId ? q.totalStep : 0;
				q.eQuestState = q.questId < questId ? EquestState.Cleared : EquestState.New;
				q.canPlay = q.questId <= questId;
			}
		}
	}

	// A story quest of this many new steps, opened by clearing the one before.
	static QuestDataModel StoryQuest(int id, int area, int steps) => new QuestDataModel {
		questId = id, areaId = area, areaName = "Area " + area, questName = "Quest " + id, eQuestType = EquestType.MainStory, eQuestState = EquestState.New, unitImg = "unit_101",
		clearCompReward = new RewardItemEffectModel { unitImg = string.Empty }, canPlay = false, totalStep = steps, ongoingStep = 0,
		steps = Enumerable.Range(1, steps).Select(s => new QuestStepDataModel { questStepId = s, difficulty = 1, stepStatus = 1, stepRank = string.Empty, obtainableItem = new RewardDataModel[0], obtainedItem = new RewardDataModel[0],
			bossInfo = new BossInfoModel { attributeLabel = "Fire", attributeIconLabel = "icon_fire", weakJobTypeLabel = "None", useBadConditionLabel = "None", useBadConditionIconLabel = string.Empty } }).ToArray()
	};

	AreaMapDataModel Area(int id, int x, int y, params NextAreaDataModel[] roads) => new AreaMapDataModel {
		areaId = id, areaName = "Area " + id, areaText = string.Empty, cityIcon = "city_" + id, iconName = "city_" + id, fieldId = 1, worldId = 1,
		mapX = x, mapY = y, mapWidth = 100, mapHeight = 100, questNum = quests.Count(q => q.areaId == id), nextAreas = roads
	};

	static NextAreaDataModel Road(int to, params AreaMassDataModel[] masses) => new NextAreaDataModel { areaId = to, showRoadImg = 1, roadOpenFlag = 1, areaMass = masses };

	// A road not open yet: not drawn, its far area not reached by it.
	static NextAreaDataModel Shut(NextAreaDataModel road) { road.showRoadImg = 0; road.roadOpenFlag = 0; return road; }

	// A map point; its order on its road is its id's last digit unless given.
	static AreaMassDataModel Mass(int id, int type, int status, int x, int y, int from = 1, int next = 2, int order = 0) => new AreaMassDataModel { massId = id, massType = type, massStatus = status, massX = x, massY = y, fromAreaId = from, nextAreaId = next, massOrderId = order != 0 ? order : id % 10 };

	AreaMassDataModel[] Masses() => areaMaps.SelectMany(a => a.nextAreas).SelectMany(r => r.areaMass).ToArray();

	// A map point of this type (1 battle, 2 event) by the id asked.
	AreaMassDataModel MassOf(int massId, int type) => Masses().FirstOrDefault(m => m.massId == massId && m.massType == type) ?? throw new Fail(STATUS_BAD, "no such map point " + massId);

	// A battle point's battle: its order on the road is its difficulty; stamina 5 a difficulty; its enemies drop water materia.
	object[] MassBattlePopup(Call c)
	{
		AreaMassDataModel m = MassOf(c.Int("mass_id"), AreaMassDataModel.massTypeBattle);
		return One(new MassBattlePopupModel { massId = m.massId, massBattleName = "Battle point " + m.massId, difficulty = m.massOrderId, useStamina = 5 * m.massOrderId,
			dropItem = new[] { new MassDropItemModel { itemType = ItemIconUtility.CATEGORY_MATERIA, itemId = 11, unitImg = "materia_11" } } });
	}

	object[] MassBattle(int massId, int partyDataId)
	{
		AreaMassDataModel m = MassOf(massId, AreaMassDataModel.massTypeBattle);
		UnitSimpleModel[] members = Fighters(partyDataId);
		Stamina(5 * m.massOrderId, true);
		battle = NewBattle(m.massOrderId, members);
		battle.battleType = (int)BattleType.Mass;
		battle.massId = massId;
		battle.partyDataId = partyDataId;
		battle.questName = "Battle point " + massId;
		battle.stageName = "stage_mass";
		return One(battle);
	}

	// An open event point gives its 3 summon stones once, to the present box (the popup counts them by rewardId); it reads cleared from then on.
	object[] MassReward(Call c)
	{
		AreaMassDataModel m = MassOf(c.Int("mass_id"), AreaMassDataModel.massTypeEvent);
		if (m.massStatus != 0) throw new Fail(STATUS_BAD, "no reward at this map point");
		m.massStatus = 1;
		presents.Add(new PresentDataModel { presentDataId = ++nextId, categoryId = ItemIconUtility.CATEGORY_PURCASE_MONEY, num = 3, message = "Map point reward", detail = new PresentDetailModel { img = "item_summonblock", name = "Summon stone" } });
		return One(new MassRewardModel { massId = m.massId, rewardType = ItemIconUtility.CATEGORY_PURCASE_MONEY, rewardId = 3, unitImg = "item_summonblock" });
	}

	// The area of the next story quest: the last one open and not cleared, on a map.
	AreaMapDataModel NextStoryArea()
	{
		QuestDataModel next = quests.LastOrDefault(q => q.eQuestType == EquestType.MainStory && q.canPlay && q.eQuestState != EquestState.Cleared && areaMaps.Any(a => a.areaId == q.areaId));
		return next == null ? null : areaMaps.First(a => a.areaId == next.areaId);
	}

	// A field's areas, the next story's flagged by the map's NEXT arrow.
	object[] AreaMap(Call c)
	{
		int field = c.Int("field_id"), world = c.Int("world_id");
		AreaMapDataModel[] areas = areaMaps.Where(a => a.fieldId == field && a.worldId == world).ToArray();
		AreaMapDataModel next = NextStoryArea();
		foreach (AreaMapDataModel a in areas) a.nextIconOnFlag = a == next ? 1 : 0;
		return new object[] { areas, new LatestPositionModel { latestType = 0, latestAreaId = areas.Select(a => a.areaId).DefaultIfEmpty(1).First() } };
	}

	// The lines told before a story quest's step (a conversation numbered after the tutorial's 1 and 10002..10032, which the
	// conversation page and the tutorial's pretask tell apart by id); none for other steps.
	object[] Serifs(Call c)
	{
		int questId = c.Int("quest_id"), stepId = c.Int("quest_step_id");
		bool known = quests.Any(q => q.questId == questId && q.steps.Any(s => s.questStepId == stepId));
		SerifListModel tutorial = known && quests.Any(q => q.questId == questId && q.eQuestType == EquestType.MainStory) ? TutorialStory(c) : null;
		if (tutorial != null) return One(tutorial);
		return One(new SerifListModel { serifList = Enumerable.Range(1, known ? 3 : 0).Select(i => FillBlanks(new SerifDetailModel {
			serifId = 20000 + questId * 100 + stepId, serifOrder = i, serifGoto = i == 3 ? -1 : i + 1, speaker = "Unit101", serif = "Quest " + questId + ", line " + i, fontSize = 24,
			backgroundImg = "bg_" + questId, bgm = "bgm_story", charaLeftImg = "unit_101", charaLeftFaceImg = "unit_101_face", charaLeftStatus = 1
		}, 0)).ToArray() });
	}
}
