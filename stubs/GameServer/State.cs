// Stands in for the game's server (not rebuilt): the small in-memory state it answers from, seeded at start.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public partial class GameServer
{
	UserDataModel user;
	// The user record, for tests to set the app version and ban record the server answers with.
	public UserDataModel User => user;
	readonly Dictionary<int, UnitMstModel> masters = new Dictionary<int, UnitMstModel>();
	readonly List<UnitSimpleModel> units = new List<UnitSimpleModel>();
	PartyModel[] parties;
	readonly Dictionary<int, JointPartyModel> jointParties = new Dictionary<int, JointPartyModel>();
	readonly Dictionary<int, FriendDataModel> players = new Dictionary<int, FriendDataModel>();
	readonly List<int> friends = new List<int>(), applied = new List<int>(), applying = new List<int>();
	readonly List<PresentDataModel> presents = new List<PresentDataModel>();
	MissionListModel missions;
	QuestDataModel[] quests;
	readonly List<MateriaData> materia = new List<MateriaData>();
	// Pentagram abilities: status 0 closed, 1 can be taken, 2 taken.
	readonly List<UserAbilityDetailModel> abilities = new List<UserAbilityDetailModel>();
	readonly List<EvolutionMaterialData> evoMaterials = new List<EvolutionMaterialData>();
	readonly List<string> usedSerials = new List<string>();
	BattleDataModel battle;
	// The exp boost (percent) taken with the battle under way, from the boost items used at its start.
	int battleExpBoost;
	FriendDataModel partner;
	// Attribute (pentagram) exp of attributes 1 to 5, won by battles led by a unit of that attribute: a level each ATTRIBUTE_LEVEL_EXP, up to
	// ATTRIBUTE_LEVEL_MAX (the pentagram page's attribute gauge has 15 marks).
	readonly int[] attributeExp = new int[6];
	readonly List<BoostItemInfoData> boostItems = new List<BoostItemInfoData> { new BoostItemInfoData { boostItemMstId = 1, name = "Exp boost", note = string.Empty, img = "boost_1", num = 3, possessionLimit = 99, effectTarget = 1 } };
	int nextId = 1000;

	// What a Res field is answered with when the handler gives nothing: by field name, else by type name.
	readonly Dictionary<string, Func<object>> provided = new Dictionary<string, Func<object>>();

	// Union tables by rarity; each extend level costs one union point and adds the seeded per-level stats.
	static readonly UnitUnionMstModel unionMst = new UnitUnionMstModel {
		growupValue = new GrowupValueModel { hp = 30, attack = 10, defense = 5 }, consumeGrowthPtFactor = 10, limitLevel = new[] { 0, 10, 15, 20, 25, 30 }, unionExp = new[] { 0, 1, 2, 3, 4, 5 },
		unionSkillUpProbability = new double[] { 0, 0.1, 0.2, 0.3, 0.4, 0.5 }, lvAverageProficiencySubtractionRate = new double[] { 1, 0.8, 0.6, 0.4, 0.2 },
		extendCostMst = Enumerable.Range(1, 3).SelectMany(t => Enumerable.Range(1, 30).Select(l => new UnitExtendCostMstModel { type = (UnitExtendCostMstModel.TYPE)t, level = l, exp = 1 })).ToArray()
	};

	// Gate keys: four, as the competition top shows them (CompetitionTopPageController.GATE_KEY_MAX).
	const int ATTRIBUTE_LEVEL_EXP = 100, ATTRIBUTE_LEVEL_MAX = 15, GATE_KEY_MAX = 4, SUMMON_COST = 5, PRESENT_MAX = 100, UNIT_MAX_LEVEL = 50, NORMAL_SUMMON_ID = 2, NORMAL_SUMMON_POINTS = 10;
	// Each of a unit's 4 limit breaks raises its max level by UNIT_ADD_LEVEL; its stats grow along their curve up to the top level.
	const int UNIT_ADD_LEVEL = 5, UNIT_TOP_LEVEL = UNIT_MAX_LEVEL + UNIT_ADD_LEVEL * 4;
	// The medal summon and its price in medals a summon; the limit materia a unit may take.
	const int MEDAL_SUMMON_ID = 3, MEDAL_SUMMON_COST = 5, LIMIT_MATERIA_USES = 2;

	// The medal shop by entry id: the item's category, its id and its price in medals; entry 4 is the ability point reset.
	static readonly Dictionary<int, int[]> medalShop = new Dictionary<int, int[]> {
		{ 1, new[] { ItemIconUtility.CATEGORY_UNIT, 401, 10 } }, { 2, new[] { ItemIconUtility.CATEGORY_MATERIA, 21, 5 } }, { 3, new[] { ItemIconUtility.CATEGORY_EVO_MATERIA, 1, 3 } }, { 4, new[] { 0, 0, 5 } }
	};

	void Seed()
	{
		user = new UserDataModel {
			uid = 1, inviteId = "1", name = "Player", comment = string.Empty, level = 1, exp = 0, coin = 10, virtualMoney = 20000, medal = 50,
			gachaPoint = 100, unitGrowthPoint = 3000, stamina = 20, staminaMax = 20, staminaRecoveryIntervalSec = 300, staminaRecoveryVal = 1,
			gateKey = 2, deckCost = 50, maxFriend = 20, maxUnit = 100, ap = 3, tutorialStep = 9999, questId = 1,
			playerParameterMst = new PlayerParameterMstModel(), updateDate = Now()
		};
		Level();
		// 50001 is the hero (the major character), whom the tutorial's guides pick out of the player's units; 791 the tutorial summon's unit, whom
		// the party guide has put in the party.
		int[][] mst = { new[] { 101, 3, 1, 102 }, new[] { 102, 4, 1, 0 }, new[] { 201, 3, 2, 0 }, new[] { 301, 3, 3, 0 }, new[] { 401, 4, 4, 0 }, new[] { 501, 5, 5, 0 }, new[] { 791, 4, 3, 0 }, new[] { 50001, 3, 1, 0 } };
		foreach (int[] m in mst) {
			UnitMstModel u = FillBlanks(new UnitMstModel {
				unitMstId = m[0], name = "Unit" + m[0], shortName = "U" + m[0], rarity = m[1], attribute = m[2], evolutionUnitId = m[3], unitUniqueId = m[0] / 100, battleType = (m[0] / 100 - 1) % 4 + 1,
				evolutionLevel = m[0] % 100 - 1, evolutionableLevel = 3, unitLevelRank = m[1], deckCost = m[1] * 3, img = "unit_" + m[0], assetName = "unit_" + m[0],
				unitStatusMst = new UnitStatusMstModel { defaultHp = 300 * m[1], defaultAttack = 100 * m[1], defaultDefense = 50 * m[1], addHp = 30, addAttack = 10, addDefense = 5, defaultMaxLevel = UNIT_MAX_LEVEL, addLevel = UNIT_ADD_LEVEL, limitBreakLimit = 4, maxHp = 9999, maxAttack = 9999, maxDefense = 9999, growthFactor = 1.2, growthLimitLevel = UNIT_TOP_LEVEL }
			}, 2);
			u.majorCharacter = m[0] == 50001 ? 1 : 0;
			masters[u.unitMstId] = u;
		}
		// Evolving uses up two crests of 500 gold each.
		foreach (UnitMstModel m in masters.Values.Where(m => m.evolutionUnitId != 0)) {
			m.unitLostEvolutionMaterial = new[] { new UnitEvolutionMaterialDataModel { evolutionMaterialMstId = 1, num = 2, evolutionMaterialMst = new EvolutionMaterialMstModel { name = "Fire crest", attribute = 1, rarity = 1, gold = 500 } } };
		}
		foreach (int id in new[] { 101, 201, 301, 101, 401, 201, 201, 301, 301, 50001 }) units.Add(NewUnit(id));
		// Five parties of five slots, as the party pages read them; an empty slot has unitDataId 0.
		parties = Enumerable.Range(1, 5).Select(p => new PartyModel {
			partyDataId = p, partyName = "Party " + p,
			partyUnit = Slots(p == 1 ? units.Take(3).Select((u, i) => PartyUnit(u, i)) : new PartyUnitModel[0])
		}).ToArray();
		jointParties[1] = new JointPartyModel { partyDataId = 1, partyUnit = parties[0].partyUnit };
		for (int uid = 2; uid <= 6; uid++) {
			players[uid] = new FriendDataModel {
				userData = new UserDataModel { uid = uid, name = "Player" + uid, level = uid * 3, comment = string.Empty, updateDate = Now() },
				leaderUnitData = NewUnit(masters.Keys.ElementAt(uid - 2))
			};
		}
		friends.Add(2);
		applied.Add(3);
		presents.Add(new PresentDataModel { presentDataId = ++nextId, categoryId = ItemIconUtility.CATEGORY_PURCASE_MONEY, num = 5, message = "Welcome", detail = new PresentDetailModel { img = "item_summonblock", name = "Summon stone" } });
		presents.Add(new PresentDataModel { presentDataId = ++nextId, categoryId = ItemIconUtility.CATEGORY_UNIT, objectId = 201, num = 1, message = "A new ally", detail = new PresentDetailModel { img = "unit_201", name = "Unit201" } });
		presents.Add(new PresentDataModel { presentDataId = ++nextId, categoryId = ItemIconUtility.CATEGORY_VIRTUAL_MONEY, num = 1000, message = "Gold", detail = new PresentDetailModel { img = "item_gold", name = "Gold" } });
		missions = new MissionListModel {
			normalMission = new[] { new MissionInfoModel { missionLevel = 1, isOpen = true, eventName = string.Empty, compRewardList = CompleteReward(), nextMissionDataList = new MissionDataModel[0],
				missionDataList = new[] { Mission(1, "Log in", 1), Mission(2, "Win a battle", 0), Mission(3, "Summon a unit", 0) } } },
			eventMission = new[] { new MissionInfoModel { eventId = 1, missionLevel = 1, isOpen = true, eventName = "Spring event", dispDate = "~" + DateTime.Today.AddDays(30).ToString("MM/dd"), endDate = DateTime.Today.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss"), compRewardList = CompleteReward(), nextMissionDataList = new MissionDataModel[0],
				missionDataList = new[] { Mission(11, "Join the event", 1, 1), Mission(12, "Clear an event quest", 0, 1), Mission(13, "Log in during the event", 1, 1) } } }
		};
		// Quest id, area, type: the story runs 1, 2 (area 1), 3 (area 2), each opened by clearing the last; a free quest in area 1,
		// a unit quest and an event story in area 3. Steps are numbered 1, 2 within their quest and start new (1); ongoingStep counts the cleared ones.
		int[][] seeded = { new[] { 1, 1, 1 }, new[] { 2, 1, 1 }, new[] { 3, 2, 1 }, new[] { 4, 1, 3 }, new[] { 5, 3, 2 }, new[] { 6, 3, 4 } };
		quests = seeded.Select(q => new QuestDataModel {
			questId = q[0], areaId = q[1], areaName = "Area " + q[1], questName = "Quest " + q[0], eQuestType = (EquestType)q[2], eQuestState = EquestState.New, unitImg = "unit_101",
			clearCompReward = new RewardItemEffectModel { unitImg = string.Empty }, canPlay = q[0] == 1 || q[2] != 1, totalStep = 2, ongoingStep = 0,
			steps = new[] { 1, 2 }.Select(s => new QuestStepDataModel { questStepId = s, difficulty = s, stepStatus = 1, useStamina = 5 * s, stepRank = string.Empty, obtainableItem = new RewardDataModel[0], obtainedItem = new RewardDataModel[0],
				// The step's boss, as the quest page's boss button shows it: the first enemy of its last wave (NewBattle's, fire), with no bad status.
				bossInfo = new BossInfoModel { attributeLabel = "Fire", attributeIconLabel = "icon_fire", weakJobTypeLabel = "None", useBadConditionLabel = "None", useBadConditionIconLabel = string.Empty } }).ToArray()
		}).ToArray();
		// The item list shows a materia's name up to "マテリア"; type 2 arms a unit, type 1 breaks its limit.
		materia.Add(new MateriaData { materiaMstId = 11, name = "Waterマテリア", img = "materia_11", num = 2, type = 2, capableRank = 1, description = string.Empty });
		materia.Add(new MateriaData { materiaMstId = 21, name = "Limitマテリア", img = "materia_21", num = 2, type = 1, capableRank = 1, description = string.Empty });
		evoMaterials.Add(new EvolutionMaterialData { evolutionMaterialMstId = 1, name = "Fire crest", img = "fire_1", num = 3, description = string.Empty });
		SeedQuests();

		provided["UserDataModel"] = () => { user.unitCount = units.Count; return user; };
		provided["UnitListModel"] = () => { units.ForEach(u => u.includeParty = InParty(u)); return new UnitListModel { unitList = units.ToArray() }; };
		provided["PartyModel[]"] = Current;
		provided["friendList"] = () => Players(friends);
		provided["applyFriendList"] = () => Players(applied);
		provided["applyingFriendList"] = () => Players(applying);
		provided["friendApplyCount"] = () => applied.Count;
		provided["maxFriendApplyCount"] = provided["maxFriendApplyingCount"] = () => 10;
		provided["PresentBoxTopModel"] = () => new PresentBoxTopModel { presentList = Newest().ToArray(), unitCount = units.Count, user = user, presentDeleteInfo = new PresentDeleteInfoModel() };
		abilities.Add(new UserAbilityDetailModel { abilityMstId = 1, userAbilityDataId = 501, area = 1, status = 1, abilityCostAp = 1, abilityName = "Flame claw I", abilityStatement = "Fire units attack +30", abilityImg = "btn_fire", positiony = 150, abilityConditionList = new[] { new AbilityConditionDetailModel { conditionType = 1, conditionValue = 1 } } });
		abilities.Add(new UserAbilityDetailModel { abilityMstId = 41, userAbilityDataId = 502, area = 1, status = 0, abilityCostAp = 1, abilityName = "Flame gift I", abilityStatement = "Fire units HP +50", abilityImg = "btn_fire", positiony = 250, abilityConditionList = new[] { new AbilityConditionDetailModel { conditionType = 6, conditionValue = 1 } } });
		// Area 1's limit ability (its outer node, 8): taking it opens the area's limit ring 2.
		abilities.Add(new UserAbilityDetailModel { abilityMstId = 8, userAbilityDataId = 503, area = 1, status = 0, abilityCostAp = 1, abilityName = "Ice-flame barrier I", abilityStatement = "Paralysis evasion +2%", abilityImg = "btn_red", positiony = 200, abilityConditionList = new[] { new AbilityConditionDetailModel { conditionType = 1, conditionValue = 1 }, new AbilityConditionDetailModel { conditionType = 6, conditionValue = 1 } } });
		provided["PentagramTopModel"] = () => new PentagramTopModel { userAbilityDetailList = abilities.ToArray(), userAttributeData = Enumerable.Range(1, 5).Select(a => new UserAttributeDetailModel { attribute = a, attributeLevel = AttributeLevel(a) }).ToArray(),
			userLimitRingList = Enumerable.Range(1, 5).SelectMany(area => Enumerable.Range(1, 3).Select(ring => new UserLimitRingModel { limitRingMstId = (area - 1) * 10 + ring, status = RingOpen(area, ring) ? 1 : 0 })).ToArray() };
		provided["MissionListModel"] = () => { missions.isPresentBoxMaxLimit = presents.Count >= PRESENT_MAX; return missions; };
		provided["MateriaMstListModel"] = () => new MateriaMstListModel { materiaMstList = materia.ToArray() };
		provided["UserMateriaDataModel"] = () => new UserMateriaDataModel { userMateriaData = materia.ToArray(), restrictedLimitMateriaCount = LIMIT_MATERIA_USES };
		provided["UserEvolutionMaterialDataModel"] = () => new UserEvolutionMaterialDataModel { userEvolutionMaterialData = evoMaterials.ToArray() };
		provided["HomeDataModel"] = () => new HomeDataModel { presentNumOnCircle = presents.Count, rank = user.level, staminaMax = user.staminaMax, homeSerifText = string.Empty, homeSerifCharaImg = string.Empty };
		provided["MenuPlayerinfoModel"] = () => new MenuPlayerinfoModel { userData = user, leaderUnitData = Leader(), userCreateDate = user.updateDate, expNeededNext = user.playerParameterMst.nextExp - user.exp, userAttributeData = new UserAttributeDetailModel[0] };
		provided["FieldSummaryModel[]"] = () => new[] { new FieldSummaryModel { fieldId = 1, active = true, available = true, img = "field_1", info = string.Empty, bgm = string.Empty, questNum = quests.Length } };
		provided["ShopTopModel"] = () => new ShopTopModel { shopEnable = true, stamina = user.stamina, staminaMax = user.staminaMax, summonStoneNum = user.coin, maxUnit = user.maxUnit, message = string.Empty, productList = Products(), shopViewList = new ShopViewListModel[0] };
		provided["ProductListDataModel"] = () => new ProductListDataModel { productList = Products() };
		provided["SerialEventDataModel[]"] = () => new[] { new SerialEventDataModel { eventId = 1, eventName = "Campaign", beginDate = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"), endDate = DateTime.Today.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss") } };
		provided["BattleDataModel"] = () => battle;
		provided["BoostItemInfoDataModel"] = () => new BoostItemInfoDataModel { boostItemInfoData = boostItems.ToArray() };
		provided["UnitSimpleModel"] = Leader;
		provided["LevelMstListModel"] = () => new LevelMstListModel { levelMstList = Enumerable.Range(1, 5).SelectMany(rank => Enumerable.Range(1, UNIT_TOP_LEVEL).Select(level => new LevelMstModel { unitLevelRank = rank, level = level, exp = UnitExp(level) })).ToArray() };
		provided["loginBonusResult"] = LoginBonus;
		provided["PartnerDataModel[]"] = () => players.Values.Select(p => new PartnerDataModel { userData = p.userData, leaderUnit = PartyUnit(p.leaderUnitData, 0), isFriend = friends.Contains(p.userData.uid), takeBattleGachaPoint = friends.Contains(p.userData.uid) ? 10 : 5 }).ToArray();
	}

	static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

	// Another player applies to the user (a test's switch), as the friend notice page then shows.
	public void ApplyFrom(int uid)
	{
		lock (gate) applied.Add(uid);
	}

	// The user's units of a master, taken away as a new player has none yet (a test's switch), and given back.
	public List<UnitSimpleModel> TakeUnits(int mstId)
	{
		lock (gate) {
			List<UnitSimpleModel> taken = units.Where(u => u.unitMstId == mstId).ToList();
			units.RemoveAll(taken.Contains);
			return taken;
		}
	}

	public void GiveUnits(List<UnitSimpleModel> back)
	{
		lock (gate) units.AddRange(back);
	}

	// Days the server's calendar is moved on (a test's switch); the login bonus follows it.
	public int DaysLater;
	DateTime loginBonusDay;
	int loginBonusCount;

	// One step of a 7-day sheet on each new day, sent to the present box; none once today's is given.
	LoginBonusResultModel LoginBonus()
	{
		if (DateTime.Today.AddDays(DaysLater) <= loginBonusDay) return null;
		loginBonusDay = DateTime.Today.AddDays(DaysLater);
		LoginBonusMstModel[] sheet = Enumerable.Range(1, 7).Select(s => new LoginBonusMstModel {
			sheet = loginBonusCount / 7 + 1, step = s, rewardType = s == 7 ? ItemIconUtility.CATEGORY_PURCASE_MONEY : ItemIconUtility.CATEGORY_VIRTUAL_MONEY, rewardNum = s == 7 ? 5 : 500 * s, rewardName = s == 7 ? "Summon stone" : "Gold"
		}).ToArray();
		LoginBonusMstModel got = sheet[loginBonusCount++ % 7];
		presents.Add(new PresentDataModel { presentDataId = ++nextId, categoryId = got.rewardType, num = got.rewardNum, message = "Login bonus day " + got.step, detail = new PresentDetailModel { img = got.step == 7 ? "item_summonblock" : "item_gold", name = got.rewardName } });
		return new LoginBonusResultModel { loginBonusList = sheet, loginBonusToday = got, loginBonusNext = sheet[loginBonusCount % 7], loginSpecialRewardToday = new LoginSpecialRewardMstModel[0] };
	}

	// Null class fields of a master record become blank records, so nested reads find something.
	static T FillBlanks<T>(T o, int depth)
	{
		foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (f.GetValue(o) != null || f.FieldType.Assembly != game && !f.FieldType.IsArray && f.FieldType != typeof(string)) continue;
			object v = Blank(f.FieldType);
			if (v != null && depth > 0 && !f.FieldType.IsArray && f.FieldType != typeof(string)) FillBlanks(v, depth - 1);
			f.SetValue(o, v);
		}
		return o;
	}

	UnitSimpleModel NewUnit(int mstId)
	{
		UnitMstModel m = masters[mstId];
		UnitSimpleModel u = new UnitSimpleModel { unitDataId = ++nextId, unitMstId = mstId, unitMst = m, name = m.name, createDate = Now(), updateDate = Now(), isVisible = true, unitLevel = 1, evolLevel = m.evolutionLevel, unitStatusMst = m.unitStatusMst, materiaMst = new MateriaData() };
		Stats(u);
		return u;
	}

	// The exp a unit needs for a level, as the level table served says.
	static int UnitExp(int level) => 100 * (level - 1) * (level - 1);

	// A unit's max level, as the client counts it: the master's, raised by each limit break.
	static int MaxLevel(UnitSimpleModel u) => u.unitMst.unitStatusMst.defaultMaxLevel + u.unitMst.unitStatusMst.addLevel * u.limitBreakLevel;

	// A stat at the unit's level on the master's growth curve (as the enhancement page previews it), with what each limit break adds.
	static int Grown(int min, int max, int add, UnitSimpleModel u)
	{
		UnitStatusMstModel s = u.unitMst.unitStatusMst;
		return (int)(((max - min) * UnityEngine.Mathf.Pow((float)(u.unitLevel - 1) / (s.growthLimitLevel - 1), (float)s.growthFactor)) + min + add * u.limitBreakLevel);
	}

	// Level from exp up to the max level, stats (with the union's per extend level) and sale price from the master.
	static void Stats(UnitSimpleModel u)
	{
		UnitStatusMstModel s = u.unitMst.unitStatusMst;
		GrowupValueModel extend = unionMst.growupValue;
		u.unitLevel = Enumerable.Range(1, MaxLevel(u)).Last(level => UnitExp(level) <= u.unitExp);
		u.hp = u.baseHp = u.originHp = Grown(s.defaultHp, s.maxHp, s.addHp, u) + extend.hp * u.extendHpLv;
		u.attack = u.baseAttack = u.originAttack = Grown(s.defaultAttack, s.maxAttack, s.addAttack, u) + extend.attack * u.extendAttackLv;
		u.defense = u.baseDefense = u.originDefense = Grown(s.defaultDefense, s.maxDefense, s.addDefense, u) + extend.defense * u.extendDefenseLv;
		u.extendTotalLv = u.extendHpLv + u.extendAttackLv + u.extendDefenseLv;
		u.sellInfo = new SellPriceModel { virtualMoney = 100 * u.unitMst.rarity * u.unitLevel, unitGrowthPoint = 10 * u.unitMst.rarity, medal = u.unitMst.rarity >= 4 ? 1 : 0 };
	}

	void Level()
	{
		user.level = 1 + (int)Math.Sqrt(user.exp / 50.0);
		user.playerParameterMst.accumExp = 50 * (user.level - 1) * (user.level - 1);
		user.playerParameterMst.nextExp = 50 * user.level * user.level;
		user.playerParameterMst.maxLevel = 999;
		user.staminaMax = 20 + user.level;
	}

	static PartyUnitModel PartyUnit(UnitSimpleModel u, int order) => new PartyUnitModel {
		unitDataId = u.unitDataId, unitMstId = u.unitMstId, unitOrder = order, isLeaderUnit = order == 0 ? 1 : 0, name = u.name, shortName = u.unitMst.shortName,
		unitLevel = u.unitLevel, originUnitLevel = u.unitLevel, hp = u.hp, attack = u.attack, defense = u.defense, originHp = u.hp, originAttack = u.attack, originDefense = u.defense,
		rarity = u.unitMst.rarity, attribute = u.unitMst.attribute, deckCost = u.unitMst.deckCost, img = u.unitMst.img, assetName = u.unitMst.assetName, evolutionLevel = u.evolLevel,
		unitStatusMst = u.unitStatusMst, limitBreakLevel = u.limitBreakLevel, unitUniqueId = u.unitMst.unitUniqueId, battleType = u.unitMst.battleType,
		leaderSkillName = u.unitMst.leaderSkill?.name, leaderSkillStatement = u.unitMst.leaderSkill?.statement
	};

	// The members, with the partner's slot second (where the party edit page puts it in a party without one), the rest empty.
	static PartyUnitModel[] Slots(IEnumerable<PartyUnitModel> members)
	{
		List<PartyUnitModel> slots = members.Concat(Enumerable.Range(0, 5).Select(i => new PartyUnitModel())).Take(4).ToList();
		slots.Insert(1, new PartyUnitModel { isPartnerUnit = 1 });
		for (int i = 0; i < 5; i++) slots[i].unitOrder = i;
		return slots.ToArray();
	}

	UnitSimpleModel Unit(int unitDataId) => units.FirstOrDefault(u => u.unitDataId == unitDataId) ?? throw new Fail(STATUS_BAD, "no unit " + unitDataId);

	UnitSimpleModel Leader()
	{
		PartyUnitModel p = parties[0].partyUnit.FirstOrDefault(x => x.isLeaderUnit == 1);
		return p == null ? units.FirstOrDefault() : units.FirstOrDefault(u => u.unitDataId == p.unitDataId);
	}

	int AttributeLevel(int attribute) => Math.Min(ATTRIBUTE_LEVEL_MAX, 1 + attributeExp[attribute] / ATTRIBUTE_LEVEL_EXP);

	// An ability's ring, by its id as the pentagram page bands them: 1-40 ring 1, 41-125 ring 2, 126-240 ring 3.
	static int Ring(int abilityMstId) => abilityMstId <= 40 ? 1 : abilityMstId <= 125 ? 2 : 3;

	// An area's ring 1 is open from the start; its limit ring 2 opens once the area's limit ability (its outer node 8, 16, 24, 32 or 40) is taken.
	bool RingOpen(int area, int ring) => ring == 1 || ring == 2 && abilities.Any(a => a.area == area && a.abilityMstId == area * 8 && a.status == 2);

	// Closed abilities in an open ring whose derived abilities (conditions of type 6) are all taken can be taken.
	void OpenAbilities()
	{
		foreach (UserAbilityDetailModel n in abilities.Where(x => x.status == 0 && RingOpen(x.area, Ring(x.abilityMstId)) && x.abilityConditionList.Where(k => k.conditionType == 6).All(k => abilities.Any(t => t.abilityMstId == k.conditionValue && t.status == 2)))) n.status = 1;
	}

	FriendDataModel[] Players(IEnumerable<int> uids) => uids.Select(uid => players[uid]).ToArray();

	static MissionDataModel Mission(int id, string name, int status, int eventId = 0) => new MissionDataModel {
		missionMst = new MissionMstModel { missionId = id, eventId = eventId, missionName = name, missionLevel = 1, description = string.Empty },
		condition = new MissionConditionModel { status = status },
		rewardList = new[] { new MissionRewardModel { dataId = id, rewardType = ItemIconUtility.CATEGORY_PURCASE_MONEY, itemName = "Summon stone", img = "item_summonblock", num = 1 } }
	};

	// What a mission group gives once all its missions are received.
	static MissionRewardModel[] CompleteReward() => new[] { new MissionRewardModel { rewardType = ItemIconUtility.CATEGORY_PURCASE_MONEY, itemName = "Summon stone", img = "item_summonblock", num = 5 } };

	// Marks a mission achieved when its action happened.
	void Achieve(int missionId)
	{
		foreach (MissionDataModel m in missions.normalMission[0].missionDataList) {
			if (m.missionMst.missionId == missionId && m.condition.status == (int)MissionCondition.NONE) m.condition.status = (int)MissionCondition.CLEAR;
		}
	}

	static ProductListModel[] Products() => new[] {
		new ProductListModel { productId = "stone_5", title = "5 summon stones", price = 120, point = 5, img = "item_summonblock", outline = string.Empty, releaseEndDate = string.Empty, marketPointItemList = new[] { new MarketPointItemListModel { typeId = 3, num = 5, icon = "item_summonblock" } } }
	};

	// The present box as the client lists it: newest first.
	IEnumerable<PresentDataModel> Newest() => presents.OrderByDescending(p => p.presentDataId);

	// Gives one present's or reward's contents to the user.
	void Give(int category, int objectId, int num)
	{
		switch (category) {
		case ItemIconUtility.CATEGORY_UNIT: for (int i = 0; i < num; i++) units.Add(NewUnit(objectId)); break;
		case ItemIconUtility.CATEGORY_PURCASE_MONEY: user.coin += num; break;
		case ItemIconUtility.CATEGORY_VIRTUAL_MONEY: user.virtualMoney += num; break;
		case ItemIconUtility.CATEGORY_GACHA_POINT: user.gachaPoint += num; break;
		case ItemIconUtility.CATEGORY_MEDAL: user.medal += num; break;
		case ItemIconUtility.CATEGORY_UNIT_GROWTH_POINT: user.unitGrowthPoint += num; break;
		case ItemIconUtility.CATEGORY_MATERIA: Stock(materia, m => m.materiaMstId == objectId, () => new MateriaData { materiaMstId = objectId, name = "Materia" + objectId + "マテリア", img = "materia_" + objectId, description = string.Empty }).num += num; break;
		case ItemIconUtility.CATEGORY_EVO_MATERIA: Stock(evoMaterials, m => m.evolutionMaterialMstId == objectId, () => new EvolutionMaterialData { evolutionMaterialMstId = objectId, name = "Crest" + objectId, img = "fire_" + objectId, description = string.Empty }).num += num; break;
		}
	}

	static T Stock<T>(List<T> list, Func<T, bool> match, Func<T> make)
	{
		T item = list.FirstOrDefault(match);
		if (item == null) list.Add(item = make());
		return item;
	}
}
