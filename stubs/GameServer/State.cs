// Stands in for the game's server (not rebuilt): the small in-memory state it answers from, seeded at start.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public partial class GameServer
{
	UserDataModel user;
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
	readonly List<EvolutionMaterialData> evoMaterials = new List<EvolutionMaterialData>();
	readonly List<string> usedSerials = new List<string>();
	BattleDataModel battle;
	int nextId = 1000;

	// What a Res field is answered with when the handler gives nothing: by field name, else by type name.
	readonly Dictionary<string, Func<object>> provided = new Dictionary<string, Func<object>>();

	const int GATE_KEY_MAX = 5, SUMMON_COST = 5, PRESENT_MAX = 100, UNIT_MAX_LEVEL = 50;

	void Seed()
	{
		user = new UserDataModel {
			uid = 1, name = "Player", comment = string.Empty, level = 1, exp = 0, coin = 10, virtualMoney = 5000, medal = 0,
			gachaPoint = 100, unitGrowthPoint = 3000, stamina = 20, staminaMax = 20, staminaRecoveryIntervalSec = 300, staminaRecoveryVal = 1,
			gateKey = GATE_KEY_MAX, deckCost = 50, maxFriend = 20, maxUnit = 100, ap = 3, tutorialStep = 9999, questId = 1,
			playerParameterMst = new PlayerParameterMstModel(), updateDate = Now()
		};
		Level();
		int[][] mst = { new[] { 101, 3, 1, 102 }, new[] { 102, 4, 1, 0 }, new[] { 201, 3, 2, 0 }, new[] { 301, 3, 3, 0 }, new[] { 401, 4, 4, 0 }, new[] { 501, 5, 5, 0 } };
		foreach (int[] m in mst) {
			UnitMstModel u = Deep(new UnitMstModel {
				unitMstId = m[0], name = "Unit" + m[0], shortName = "U" + m[0], rarity = m[1], attribute = m[2], evolutionUnitId = m[3],
				evolutionLevel = m[0] % 100 - 1, evolutionableLevel = 5, unitLevelRank = m[1], deckCost = m[1] * 3, img = "unit_" + m[0], assetName = "unit_" + m[0],
				unitStatusMst = new UnitStatusMstModel { defaultHp = 300 * m[1], defaultAttack = 100 * m[1], defaultDefense = 50 * m[1], addHp = 30, addAttack = 10, addDefense = 5, defaultMaxLevel = UNIT_MAX_LEVEL, maxHp = 9999, maxAttack = 9999, maxDefense = 9999 }
			}, 2);
			masters[u.unitMstId] = u;
		}
		foreach (int id in new[] { 101, 201, 301, 101, 401 }) units.Add(NewUnit(id));
		parties = Enumerable.Range(1, 3).Select(p => new PartyModel {
			partyDataId = p, partyName = "Party " + p,
			partyUnit = p == 1 ? units.Take(3).Select((u, i) => PartyUnit(u, i)).ToArray() : new PartyUnitModel[0]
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
			normalMission = new[] { new MissionInfoModel { missionLevel = 1, isOpen = true, eventName = string.Empty, compRewardList = new MissionRewardModel[0], nextMissionDataList = new MissionDataModel[0],
				missionDataList = new[] { Mission(1, "Log in", 1), Mission(2, "Win a battle", 0), Mission(3, "Summon a unit", 0) } } },
			eventMission = new MissionInfoModel[0]
		};
		quests = new[] { 1, 2 }.Select(q => new QuestDataModel {
			questId = q, areaId = 1, areaName = "Area 1", questName = "Quest " + q, canPlay = q == 1, totalStep = 2, ongoingStep = 1,
			steps = new[] { 1, 2 }.Select(s => new QuestStepDataModel { questStepId = q * 10 + s, difficulty = s, useStamina = 5 * s, stepRank = string.Empty, obtainableItem = new RewardDataModel[0], obtainedItem = new RewardDataModel[0] }).ToArray()
		}).ToArray();
		materia.Add(new MateriaData { materiaMstId = 11, name = "Water materia", img = "materia_11", num = 1, capableRank = 1, description = string.Empty });
		evoMaterials.Add(new EvolutionMaterialData { evolutionMaterialMstId = 1, name = "Fire crest", img = "fire_1", num = 3, description = string.Empty });

		provided["UserDataModel"] = () => { user.unitCount = units.Count; return user; };
		provided["UnitListModel"] = () => { units.ForEach(u => u.includeParty = InParty(u)); return new UnitListModel { unitList = units.ToArray() }; };
		provided["PartyModel[]"] = () => parties;
		provided["friendList"] = () => Players(friends);
		provided["applyFriendList"] = () => Players(applied);
		provided["applyingFriendList"] = () => Players(applying);
		provided["friendApplyCount"] = () => applied.Count;
		provided["maxFriendApplyCount"] = provided["maxFriendApplyingCount"] = () => 10;
		provided["PresentBoxTopModel"] = () => new PresentBoxTopModel { presentList = presents.ToArray(), unitCount = units.Count, user = user, presentDeleteInfo = new PresentDeleteInfoModel() };
		provided["MissionListModel"] = () => missions;
		provided["QuestDataModel[]"] = () => quests;
		provided["UserMateriaDataModel"] = () => new UserMateriaDataModel { userMateriaData = materia.ToArray() };
		provided["UserEvolutionMaterialDataModel"] = () => new UserEvolutionMaterialDataModel { userEvolutionMaterialData = evoMaterials.ToArray() };
		provided["HomeDataModel"] = () => new HomeDataModel { presentNumOnCircle = presents.Count, rank = user.level, staminaMax = user.staminaMax, homeSerifText = string.Empty, homeSerifCharaImg = string.Empty };
		provided["MenuPlayerinfoModel"] = () => new MenuPlayerinfoModel { userData = user, leaderUnitData = Leader(), userCreateDate = user.updateDate, expNeededNext = user.playerParameterMst.nextExp - user.exp, userAttributeData = new UserAttributeDetailModel[0] };
		provided["FieldSummaryModel[]"] = () => new[] { new FieldSummaryModel { fieldId = 1, active = true, available = true, img = "field_1", info = string.Empty, bgm = string.Empty, questNum = quests.Length } };
		provided["ShopTopModel"] = () => new ShopTopModel { shopEnable = true, stamina = user.stamina, staminaMax = user.staminaMax, summonStoneNum = user.coin, maxUnit = user.maxUnit, message = string.Empty, productList = Products(), shopViewList = new ShopViewListModel[0] };
		provided["ProductListDataModel"] = () => new ProductListDataModel { productList = Products() };
		provided["SerialEventDataModel[]"] = () => new[] { new SerialEventDataModel { eventId = 1, eventName = "Campaign", beginDate = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"), endDate = DateTime.Today.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss") } };
		provided["BattleDataModel"] = () => battle;
		provided["UnitSimpleModel"] = Leader;
		provided["LevelMstListModel"] = () => new LevelMstListModel { levelMstList = Enumerable.Range(1, 5).SelectMany(rank => Enumerable.Range(1, UNIT_MAX_LEVEL).Select(level => new LevelMstModel { unitLevelRank = rank, level = level, exp = UnitExp(level) })).ToArray() };
		provided["PartnerDataModel[]"] = () => players.Values.Select(p => new PartnerDataModel { userData = p.userData, leaderUnit = PartyUnit(p.leaderUnitData, 0), isFriend = friends.Contains(p.userData.uid), takeBattleGachaPoint = friends.Contains(p.userData.uid) ? 10 : 5 }).ToArray();
	}

	static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

	// Null class fields of a master record become blank records, so nested reads find something.
	static T Deep<T>(T o, int depth)
	{
		foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (f.GetValue(o) != null || f.FieldType.Assembly != game && !f.FieldType.IsArray && f.FieldType != typeof(string)) continue;
			object v = Blank(f.FieldType);
			if (v != null && depth > 0 && !f.FieldType.IsArray && f.FieldType != typeof(string)) Deep(v, depth - 1);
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

	// Level from exp, stats and sale price from the master.
	static void Stats(UnitSimpleModel u)
	{
		UnitStatusMstModel s = u.unitMst.unitStatusMst;
		u.unitLevel = Enumerable.Range(1, UNIT_MAX_LEVEL).Last(level => UnitExp(level) <= u.unitExp);
		u.hp = u.baseHp = u.originHp = s.defaultHp + s.addHp * (u.unitLevel - 1 + u.extendHpLv);
		u.attack = u.baseAttack = u.originAttack = s.defaultAttack + s.addAttack * (u.unitLevel - 1 + u.extendAttackLv);
		u.defense = u.baseDefense = u.originDefense = s.defaultDefense + s.addDefense * (u.unitLevel - 1 + u.extendDefenseLv);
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
		unitStatusMst = u.unitStatusMst, limitBreakLevel = u.limitBreakLevel
	};

	UnitSimpleModel Unit(int unitDataId) => units.FirstOrDefault(u => u.unitDataId == unitDataId) ?? throw new Fail(STATUS_BAD, "no unit " + unitDataId);

	UnitSimpleModel Leader()
	{
		PartyUnitModel p = parties[0].partyUnit.FirstOrDefault(x => x.isLeaderUnit == 1);
		return p == null ? units.FirstOrDefault() : units.FirstOrDefault(u => u.unitDataId == p.unitDataId);
	}

	FriendDataModel[] Players(IEnumerable<int> uids) => uids.Select(uid => players[uid]).ToArray();

	static MissionDataModel Mission(int id, string name, int status) => new MissionDataModel {
		missionMst = new MissionMstModel { missionId = id, missionName = name, missionLevel = 1, description = string.Empty },
		condition = new MissionConditionModel { status = status },
		rewardList = new[] { new MissionRewardModel { dataId = id, rewardType = ItemIconUtility.CATEGORY_PURCASE_MONEY, itemName = "Summon stone", img = "item_summonblock", num = 1 } }
	};

	// Marks a mission achieved when its action happened.
	void Achieve(int missionId)
	{
		foreach (MissionDataModel m in missions.normalMission[0].missionDataList) {
			if (m.missionMst.missionId == missionId && m.condition.status == 0) m.condition.status = 1;
		}
	}

	static ProductListModel[] Products() => new[] {
		new ProductListModel { productId = "stone_5", title = "5 summon stones", price = 120, point = 5, img = "item_summonblock", outline = string.Empty, releaseEndDate = string.Empty, marketPointItemList = new MarketPointItemListModel[0] }
	};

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
		case ItemIconUtility.CATEGORY_MATERIA: Stock(materia, m => m.materiaMstId == objectId, () => new MateriaData { materiaMstId = objectId, name = "Materia" + objectId, img = "materia_" + objectId, description = string.Empty }).num += num; break;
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
