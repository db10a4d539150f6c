// Stands in for the game's server (not rebuilt): the paths the client calls and what each changes in the state.
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;

public partial class GameServer
{
	readonly Dictionary<string, string> migrations = new Dictionary<string, string>();
	bool inviteReceived;

	void Routes()
	{
		// User, tutorial, menu.
		On<UserDataRes>("/user", null);
		On<UserDataRes>("/user/saveName", c => { user.name = Text(c.Req<UserNameReq>().name, 10); return None; });
		On<UserDataRes>("/user/saveComment", c => { user.comment = Text(c.Req<UserCommentReq>().comment, 40); return None; });
		On<MateriaRes>("/user/get_user_materia_data", null);
		On<EvolutionMaterialRes>("/user/get_user_evolution_material_data", null);
		On<MenuPlayerinfoRes>("/user/other_player_info", c => {
			FriendDataModel p = Player(c.Int("uid"));
			return new object[] { new MenuPlayerinfoModel { userData = p.userData, leaderUnitData = p.leaderUnitData, otherPlayerInfo = true, userCreateDate = p.userData.updateDate, userAttributeData = new UserAttributeDetailModel[0] } };
		});
		On<UserDataRes>("/tutorial/save_step", c => { user.tutorialStep = c.Int("step"); return None; });
		On<TutorialMateriaRes>("/tutorial/enableMateria", null);
		On<TutorialSerifListRes>("/tutorial/getOtherSerif", null);
		On<EmptyRes>("/UserAgeCertification/execInputAgeRange", c => { c.Int("id"); return None; });
		On<CreditDataRes>("/menu/getCredits", null);
		On<InviteDataRes>("/menu/invite", null);
		provided["InviteDataModel"] = () => new InviteDataModel { inviteId = user.uid.ToString(), inviteCount = 0, receivedReward = new InviteReceivedRewardModel[0] };
		On<InviteDataRes>("/menu/receive_invite", c => {
			int uid;
			if (!int.TryParse(c.Req<InviteIdReq>().inviteId, out uid) || uid == user.uid || !players.ContainsKey(uid)) throw new Fail(STATUS_BAD, "no such invitation id");
			if (inviteReceived) throw new Fail(STATUS_BAD, "an invitation was already entered");
			inviteReceived = true;
			user.coin += 5;
			return None;
		});
		On<MigrationInfoRes>("/migration/publish", c => Migration());
		On<MigrationInfoRes>("/migration/reset", c => { migrations.Remove(MigrationId()); return Migration(); });
		On<MigrationInfoRes>("/migration/set", c => { migrations[MigrationId()] = Text(c.Req<MigrationPasswordReq>().password, 20); return Migration(); });
		On<EmptyRes>("/migration/exec", c => {
			MigrationReq req = c.Req<MigrationReq>();
			string password;
			if (!migrations.TryGetValue(req.migrationId ?? string.Empty, out password) || password != req.password) throw new Fail(STATUS_BAD, "wrong migration id or password");
			return None;
		});

		// Home, information, rankings.
		On<HomeDataRes>("/home/getInfoNews", null);
		On<HomeDataRes>("/present/getCount", null);
		On<FieldSummaryListRes>("/home/get_field_summary_list", null);
		foreach (string kind in new[] { "total", "friend", "border" }) {
			foreach (string quest in new[] { "", "_day_quest", "_competition_quest", "_joint_quest" }) On<RealtimeRankingRes>("/realtime_ranking/get_ranking_" + kind + quest, null);
		}

		// Quests and maps.
		On<QuestFlashBackQuestListRes>("/quest/flashBackQuestList", null);
		On<SerifListRes>("/quest/getQuestSerif", null);
		On<SerifListRes>("/quest/get_serif_list", null);
		On<AreaMapListRes>("/map/get_area_map", null);
		On<MassBattlePopupRes>("/mass/popup_mass_battle", null);
		On<MassRewardRes>("/mass/get_mass_reward", null);
		On<DayQuestListRes>("/day_quest/get_day_quest", null);
		On<CompetitionQuestListRes>("/competition/get_competition_quest", null);
		On<JointQuestListRes>("/joint/get_joint_quest", null);
		On<JointPartnerPartyRes>("/joint/search_parties", null);
		// Status 6 is how the client learns the keys were charged.
		On<EmptyRes>("/competition/charge_gate_key", c => {
			Pay(1);
			user.gateKey = GATE_KEY_MAX;
			throw new Fail(STATUS_GATE_KEY_CHARGED, "Gate keys charged.");
		});

		// Parties.
		On<PartyRes>("/battle/get_parties", null);
		On<PartyRes>("/party/saveParties", c => {
			foreach (PartyModel p in Saved(c)) {
				int i = Array.FindIndex(parties, x => x.partyDataId == p.partyDataId);
				if (i < 0) throw new Fail(STATUS_BAD, "no party " + p.partyDataId);
				parties[i] = new PartyModel { partyDataId = p.partyDataId, partyName = p.partyName ?? parties[i].partyName, partyUnit = Members(p) };
			}
			return None;
		});
		provided["JointPartyModel[]"] = () => jointParties.Values.ToArray();
		On<JointPartyRes>("/party/edit_joint_parties", null);
		On<JointPartyRes>("/party/saveJointParties", c => {
			foreach (PartyModel p in Saved(c)) jointParties[p.partyDataId] = new JointPartyModel { partyDataId = p.partyDataId, partyUnit = Members(p) };
			return None;
		});

		// Units.
		On<UnitListRes>("/unit/get_unit_list", null);
		On<EntireUnitRes>("/unit/get_entire_unit", c => One(Unit(c.Int("unit_data_id"))));
		On<UnitStoryListRes>("/unit/get_unit_story_list", null);
		On<UnitSellResultRes>("/unit/sell_unit", c => {
			UnitSimpleModel[] sold = c.Ints("unit_data_ids").Distinct().Select(Unit).ToArray();
			if (sold.Any(InParty)) throw new Fail(STATUS_BAD, "a unit in a party cannot be sold");
			SellPriceModel total = new SellPriceModel { virtualMoney = sold.Sum(u => u.sellInfo.virtualMoney), unitGrowthPoint = sold.Sum(u => u.sellInfo.unitGrowthPoint), medal = sold.Sum(u => u.sellInfo.medal) };
			foreach (UnitSimpleModel u in sold) units.Remove(u);
			user.virtualMoney += total.virtualMoney;
			user.unitGrowthPoint += total.unitGrowthPoint;
			user.medal += total.medal;
			return One(total);
		});
		On<UnitPowerUpRes>("/unit/power_up", c => {
			UnitSimpleModel u = Unit(c.Int("unit_data_id"));
			int points = c.Int("unit_growth_point");
			if (points <= 0 || points > user.unitGrowthPoint) throw new Fail(STATUS_BAD, "not enough growth points");
			user.unitGrowthPoint -= points;
			u.unitExp += points;
			Stats(u);
			return new object[] { u, user };
		});
		On<UnitEvolutionDetailRes>("/unit/get_evolution_detail", c => Evolution(Unit(c.Int("unit_data_id")), false));
		On<UnitEvolutionDetailRes>("/unit/evolution", c => Evolution(Unit(c.Int("unit_data_id")), true));
		On<UnitUnionRes>("/unit/union", c => {
			UnitSimpleModel u = Unit(c.Int("base_unit_data_id"));
			UnitSimpleModel[] fed = c.Ints("material_unit_data_ids").Distinct().Select(Unit).ToArray();
			if (fed.Contains(u) || fed.Any(InParty)) throw new Fail(STATUS_BAD, "materials must be other units outside parties");
			foreach (UnitSimpleModel m in fed) units.Remove(m);
			u.extendPoint += fed.Length;
			u.unitEsotericSkillLevel += fed.Count(m => m.unitMstId == u.unitMstId);
			return new object[] { u, user };
		});
		On<UnitDivideExtendPointRes>("/unit/devide_extend_point_into_status", c => {
			UnitSimpleModel u = Unit(c.Int("unit_data_id"));
			int hp = c.Int("add_hp_lv"), attack = c.Int("add_attack_lv"), defense = c.Int("add_defense_lv");
			if (hp < 0 || attack < 0 || defense < 0 || hp + attack + defense > u.extendPoint) throw new Fail(STATUS_BAD, "not enough extend points");
			u.extendPoint -= hp + attack + defense;
			u.extendHpLv += hp;
			u.extendAttackLv += attack;
			u.extendDefenseLv += defense;
			Stats(u);
			return One(u);
		});
		On<LimitBreakRes>("/unit/limitBreak", c => { UnitSimpleModel u = Unit(c.Int("unit_data_id")); Use(c.Int("materia_mst_id")); u.limitBreakLevel++; return One(u); });
		On<UnitArmMateriaRes>("/unit/armMateria", c => {
			UnitSimpleModel u = Unit(c.Int("unit_data_id"));
			u.materiaMst = Use(c.Int("materia_mst_id"));
			u.materia = u.materiaMst.materiaMstId;
			return new object[] { u, N("status", "ok") };
		});

		// Items, pentagram.
		On<BoostItemInfoRes>("/item_list/boost_item_info", null);
		On<MateriaMstListRes>("/materia/get_materia_mst_all", null);
		On<MedalShopTradeResultRes>("/item/tradeExec", c => {
			int num = c.Int("num");
			if (num <= 0 || user.medal < num * 10) throw new Fail(STATUS_BAD, "not enough medals");
			user.medal -= num * 10;
			UnitSimpleModel u = NewUnit(401);
			units.Add(u);
			return new object[] { N("addUnitDetail", u), N("info", "Traded."), user };
		});
		On<MedalShopTradeResultRes>("/item/tradeAPReset", null);
		On<PentagramTopRes>("/pentagram/top", null);
		On<ProcessAbilityRes>("/pentagram/processAbility", c => {
			if (user.ap <= 0) throw new Fail(STATUS_BAD, "not enough ability points");
			user.ap--;
			return One(new UserAbilityDetailModel { userAbilityDataId = c.Int("data_id"), status = 1, abilityConditionList = new AbilityConditionDetailModel[0] });
		});

		// Shop: only stones already owned are spent; paid purchases go to the billing stand-in, which answers unpaid.
		On<ShopTopRes>("/shop", null);
		On<StaminaRecRsltRes>("/shop/recovery_stamina", c => {
			Pay(1);
			user.stamina = user.staminaMax;
			return One(new StaminaRecRsltModel { afterStamina = user.stamina, staminaMax = user.staminaMax });
		});
		On<UnitExpRsltRes>("/shop/exec_unit_exp", c => { Pay(1); user.maxUnit += 5; return One(new UnitExpRsltModel { afterMaxUnit = user.maxUnit }); });

		// Summon.
		On<AreaSummonInfoRes>("/summon/get_area_summon_info", null);
		On<SummonResultRes>("/summon/execSummon", c => {
			int num = c.Int("num");
			if (num <= 0) throw new Fail(STATUS_BAD, "wrong num");
			Pay(SUMMON_COST * num);
			return Summon(Enumerable.Range(0, num).Select(i => masters.Keys.ElementAt(nextId % masters.Count)).ToArray());
		});
		On<SummonResultRes>("/summon/execTutorialSummon", c => Summon(501));

		// Present box.
		On<PresentBoxTopRes>("/present", null);
		On<PresentReceiveRes>("/present/receive_select_ids", c => Receive(c.Ints("present_data_ids").Select(id => presents.FirstOrDefault(p => p.presentDataId == id) ?? throw new Fail(STATUS_BAD, "no present " + id)).Distinct().ToList()));
		On<PresentReceiveRes>("/present/receive_all", c => Receive(presents.ToList()));

		// Missions: rewards go to the present box.
		On<MissionDataRes>("/mission/top", null);
		On<MissionDataRes>("/mission/history", null);
		On<MissionDataRes>("/mission/receive_reward", c => {
			MissionDataModel[] list = missions.normalMission[0].missionDataList;
			MissionDataModel[] done = c.Query["mission_id"] == null ? list.Where(m => m.condition.status == 1).ToArray() : list.Where(m => m.missionMst.missionId == c.Int("mission_id")).ToArray();
			if (done.Length == 0 || done.Any(m => m.condition.status != 1)) throw new Fail(STATUS_BAD, "no reward to receive");
			if (presents.Count >= PRESENT_MAX) throw new Fail(STATUS_PRESENT_BOX_FULL, "The present box is full.");
			MissionRewardModel[] rewards = done.SelectMany(m => m.rewardList).ToArray();
			foreach (MissionDataModel m in done) m.condition.status = 2;
			foreach (MissionRewardModel r in rewards) presents.Add(new PresentDataModel { presentDataId = ++nextId, categoryId = r.rewardType, objectId = r.dataId, num = r.num, message = "Mission reward", detail = new PresentDetailModel { img = r.img, name = r.itemName } });
			return One(new MissionRewardReceiveModel { missionRewardReceivedList = rewards, isLumpGet = c.Query["mission_id"] == null, isComplete = list.All(m => m.condition.status == 2) });
		});
		On<MissionDataRes>("/mission/receive_event_reward", c => { c.Int("event_id"); throw new Fail(STATUS_BAD, "no event mission"); });

		// Friends.
		provided["searchUsersResult"] = () => new FriendDataModel[0];
		On<FriendNoticeRes>("/friend/get_apply", null);
		On<ApplyingFriendListRes>("/friend/getApplying", null);
		On<FriendSearchConfigRes>("/friend/get_search_config", null);
		On<FriendSearchResultRes>("/friend/search_users", c => {
			string value = c.Str("value");
			return new object[] { N("searchUsersResult", players.Values.Where(p => p.userData.uid.ToString() == value || p.userData.name.Contains(value)).ToArray()) };
		});
		On<FriendListRes>("/friend/apply_friend", c => {
			int uid = Player(c.Int("friend_uid")).userData.uid;
			if (friends.Contains(uid) || applying.Contains(uid)) throw new Fail(STATUS_BAD, "already a friend or applied");
			if (friends.Count >= user.maxFriend) throw new Fail(STATUS_BAD, "the friend list is full");
			if (applied.Remove(uid)) friends.Add(uid); else applying.Add(uid);
			return None;
		});
		On<EmptyRes>("/friend/apply_friend", null);
		On<FriendListRes>("/friend/accept_friend", c => { int uid = Applied(c); if (friends.Count >= user.maxFriend) throw new Fail(STATUS_BAD, "the friend list is full"); friends.Add(uid); return None; });
		On<FriendListRes>("/friend/refuse_friend", c => { Applied(c); return None; });
		On<FriendListRes>("/friend/remove_friend", c => { if (!friends.Remove(c.Int("friend_uid"))) throw new Fail(STATUS_BAD, "not a friend"); return None; });

		// Serial codes: each known code once.
		On<SerialEventDataRes>("/serial_code/get_serial_event_data_list", null);
		On<InputSerialCodeRes>("/serial_code/input_serial_code", c => {
			string code = (c.Req<InputSerialCodeReq>().serialCode ?? string.Empty).Trim().ToUpperInvariant();
			int result = !code.StartsWith("GIFT") ? 5 : usedSerials.Contains(code) ? 3 : 1;
			if (result == 1) {
				usedSerials.Add(code);
				presents.Add(new PresentDataModel { presentDataId = ++nextId, categoryId = ItemIconUtility.CATEGORY_PURCASE_MONEY, num = 3, message = "Serial code " + code, detail = new PresentDetailModel { img = "item_summonblock", name = "Summon stone" } });
			}
			return One(new InputSerialCodeResultModel { resultCode = result });
		});

		// Battle.
		// Story quests and their tutorial battles; the other kinds have no quests in this state.
		On<BattleDataRes>("/battle/get_battle_data", c => StartBattle(c.Query["type"] == "tutorial" ? c.Int("quest_id") * 10 + 1 : c.Int("quest_step_id"), c.Int("party_data_id", 1)));
		On<BattleEffectRes>("/battle/battle_result", c => Result(c.Req<BattleResultReq>().battleResult));
		On<BattleContinueRes>("/battle/get_continue_info", null);
		On<BattleNormalSubmitRes>("/battle/can_submit_normal_ss", null);
		On<BattleNormalSubmitRes>("/battle/completed_normal_ss", null);
		On<BaseMsgPackDataRes>("/battle/completed_achievement_ss", null);
		provided["PendingBattleModel"] = () => new PendingBattleModel { finishTime = string.Empty };
	}

	PartyModel[] Saved(Call c) => c.Req<SavePartiesReq>().parties ?? throw new Fail(STATUS_BAD, "no parties");

	// A saved party's members, checked against the units owned.
	PartyUnitModel[] Members(PartyModel p)
	{
		PartyUnitModel[] members = (p.partyUnit ?? new PartyUnitModel[0]).Where(m => m != null && m.unitDataId != 0).ToArray();
		if (members.Length == 0 || members.Select(m => m.unitDataId).Distinct().Count() != members.Length) throw new Fail(STATUS_BAD, "a party needs distinct units");
		return members.Select((m, n) => PartyUnit(Unit(m.unitDataId), n)).ToArray();
	}

	static readonly object[] None = new object[0];

	static object[] One(object o) => new[] { o };

	static string Text(string s, int max)
	{
		if (string.IsNullOrEmpty(s) || s.Trim().Length == 0 || s.Length > max) throw new Fail(STATUS_BAD, "enter 1 to " + max + " characters");
		return s;
	}

	FriendDataModel Player(int uid)
	{
		FriendDataModel p;
		if (!players.TryGetValue(uid, out p)) throw new Fail(STATUS_BAD, "no player " + uid);
		return p;
	}

	int Applied(Call c)
	{
		int uid = c.Int("friend_uid");
		if (!applied.Remove(uid)) throw new Fail(STATUS_BAD, "no application from " + uid);
		return uid;
	}

	void Pay(int stones)
	{
		if (user.coin < stones) throw new Fail(STATUS_NOT_ENOUGH_STONE, "Not enough summon stones.");
		user.coin -= stones;
	}

	bool InParty(UnitSimpleModel u) => parties.Any(p => p.partyUnit.Any(m => m.unitDataId == u.unitDataId));

	MateriaData Use(int materiaMstId)
	{
		MateriaData m = materia.FirstOrDefault(x => x.materiaMstId == materiaMstId && x.num > 0) ?? throw new Fail(STATUS_BAD, "no materia " + materiaMstId);
		m.num--;
		return m;
	}

	string MigrationId() => "M" + user.uid.ToString("D8");

	object[] Migration() => One(new MigrationInfoModel { migrationData = new MigrationIdModel { migrationId = migrations.ContainsKey(MigrationId()) ? MigrationId() : string.Empty }, migrationLog = new MigrationIdModel { migrationId = string.Empty } });

	static T Clone<T>(T o) => MessagePackSerializer.Deserialize<T>(MessagePackSerializer.Serialize(o, APIRequestBase.Options), APIRequestBase.Options);

	object[] Evolution(UnitSimpleModel u, bool run)
	{
		UnitMstModel next;
		if (!masters.TryGetValue(u.unitMst.evolutionUnitId, out next)) throw new Fail(STATUS_BAD, "this unit does not evolve");
		UnitSimpleModel before = Clone(u), after = run ? u : Clone(u);
		if (run) {
			if (u.unitLevel < u.unitMst.evolutionableLevel) throw new Fail(STATUS_BAD, "level " + u.unitMst.evolutionableLevel + " needed");
			if (user.virtualMoney < 1000 * next.rarity) throw new Fail(STATUS_BAD, "not enough gold");
			user.virtualMoney -= 1000 * next.rarity;
		}
		after.unitMstId = next.unitMstId;
		after.unitMst = next;
		after.name = next.name;
		after.evolLevel = next.evolutionLevel;
		Stats(after);
		return new object[] { N("unitData", before), N("unitDataAfterEvolution", after), user };
	}

	object[] Summon(params int[] mstIds)
	{
		UnitSimpleModel[] got = mstIds.Select(NewUnit).ToArray();
		units.AddRange(got);
		Achieve(3);
		return One(new SummonResultModel { summonResultUnitList = got.Select(u => u.unitMst).ToArray(), jewelShine = got.Select(u => new JewelShineModel()).ToArray(), detailButtonClickedCount = new Dictionary<string, int>(), richAnimLookedCount = new Dictionary<string, int>() });
	}

	object[] Receive(List<PresentDataModel> list)
	{
		if (list.Count == 0) throw new Fail(STATUS_BAD, "no present to receive");
		if (units.Count + list.Where(p => p.categoryId == ItemIconUtility.CATEGORY_UNIT).Sum(p => p.num) > user.maxUnit) throw new Fail(STATUS_BAD, "the unit box is full");
		List<PresentReceiveModel> got = new List<PresentReceiveModel>();
		foreach (PresentDataModel p in list) {
			Give(p.categoryId, p.objectId, p.num);
			presents.Remove(p);
			UnitMstModel m = p.categoryId == ItemIconUtility.CATEGORY_UNIT ? masters[p.objectId] : null;
			got.Add(new PresentReceiveModel { presentDataId = p.presentDataId, categoryId = p.categoryId, name = p.detail.name, img = p.detail.img, afterUnitDataId = m == null ? 0 : units.Last().unitDataId, rarity = m == null ? 0 : m.rarity, attribute = m == null ? 0 : m.attribute });
		}
		return One(new PresentReceiveListModel { receivedPresentList = got.ToArray() });
	}

	object[] StartBattle(int questStepId, int partyDataId)
	{
		QuestDataModel quest = quests.FirstOrDefault(q => q.steps.Any(s => s.questStepId == questStepId)) ?? throw new Fail(STATUS_BAD, "no quest step " + questStepId);
		QuestStepDataModel step = quest.steps.First(s => s.questStepId == questStepId);
		PartyModel party = parties.FirstOrDefault(p => p.partyDataId == partyDataId) ?? throw new Fail(STATUS_BAD, "no party " + partyDataId);
		if (!quest.canPlay || party.partyUnit.Length == 0) throw new Fail(STATUS_BAD, "this quest cannot be played");
		if (step.useStamina > user.staminaMax) throw new Fail(STATUS_STAMINA_MAX, "Maximum stamina is too low.");
		if (step.useStamina > user.stamina) throw new Fail(STATUS_NOT_ENOUGH_STONE, "Not enough stamina.");
		user.stamina -= step.useStamina;
		int d = step.difficulty;
		battle = new BattleDataModel {
			battleId = ++nextId, questId = quest.questId, questStepId = questStepId, partyDataId = partyDataId, questName = quest.questName,
			stageCategory = "stage", stageName = "stage_" + quest.areaId, bgmCategory = "bgm", bgmName = "battle", bossBgmName = string.Empty, stageBgNormal = string.Empty, stageBgFever = string.Empty,
			playerGainExp = 20 * d, unitGainExp = 50 * d, gainGold = 200 * d, strengthenPoint = 30 * d, isLastStage = step.difficulty == quest.totalStep,
			player = new PlayerModel { uid = user.uid, name = user.name, stamina = user.stamina, staminaMax = user.staminaMax, exp = user.exp, level = user.level, deckCost = user.deckCost, maxFriend = user.maxFriend, ap = user.ap, friendCount = friends.Count, skillCommands = new SkillCommandsModel[0] },
			partyUnit = party.partyUnit.Select(m => Unit(m.unitDataId)).Select((u, i) => new PartyUnitDetailModel {
				unitMstId = u.unitMstId, unitDataId = u.unitDataId, isLeaderUnit = i == 0, category = "unit", name = u.unitMst.assetName, unitLevel = u.unitLevel, unitExp = u.unitExp,
				attribute = u.unitMst.attribute, rarity = u.unitMst.rarity, hp = u.hp, attack = u.attack, defense = u.defense, speed = 100, skillCommands = new SkillCommandsModel[0]
			}).ToArray(),
			wave = Enumerable.Range(1, 2).Select(w => new WaveModel { enemy = Enumerable.Range(1, 2).Select(e => new EnemyModel {
				enemyMstId = w * 10 + e, category = "enemy", name = "enemy_" + e, enemyname = "Enemy " + e, tip = string.Empty, level = d * w, exp = 10 * d, attribute = e, hp = 200 * d * w, attack = 40 * d, defense = 20 * d, speed = 80,
				dropItem = new[] { new DropItemModel { dropItemMstId = w * 10 + e, itemType = ItemIconUtility.CATEGORY_MATERIA, itemId = 11, dropRate = 100, unitImg = string.Empty } }
			}).ToArray() }).ToArray(),
			setting = new BattleSettingModel { attackDamageFactor = 1, defendDamageFactor = 0.5, randomFactorFrom = 0.9, randomFactorTo = 1.1, baseDamageFactor = 1, criticalDamageFactor = 1.5, attributeUpFactor = 1.5, attributeDownFactor = 0.75,
				attributeUpperUpFactor = 2, attributeUpperDownFactor = 0.5, attributeSameTypeUpFactor = 1, attributeSameTypeDownFactor = 1, damageCoefficientAlpha = 1, damageCoefficientBeta = 0, damageMinWhenValueIsMinus = 1, damageMaxWhenValueIsMinus = 10,
				comboFactorThreshold = 10, comboFactorCoefficientAlpha = 0.01, comboFactorCoefficientBeta = 1, comboFactorExponent = 1 },
			plainePartyUnit = new PartyUnitDetailModel[0], battleAchievement = new BattleAchievementModel[0], distance = new CompetitionQuestTargetDistanceModel[0], enemyAppearDistance = new EventQuestEnemyDistanceModel[0],
			friendDistance = new FriendDistanceModel[0], friendParty = new FriendPartyModel[0], powerItemDropProbability = 0.1, powerItemDropMax = 3, hpItemDropProbability = 0.05, feverItemDropProbability = 0.05, feverItemDurationTime = 10, feverItemIntervalTime = 1, feverItemAttackFactor = 1.5
		};
		return One(battle);
	}

	// Exp, gold and drops of a won battle; the rank follows the clear time and the damage taken.
	object[] Result(BattleResultModel r)
	{
		if (r == null || battle == null || r.battleId != battle.battleId) throw new Fail(STATUS_BAD, "no such battle");
		BattleDataModel b = battle;
		battle = null;
		PlayerEffectModel before = PlayerEffect();
		int rank = !r.win ? 0 : (r.clearTime > 0 && r.clearTime <= 60 ? 2 : 1) + (r.damage == 0 ? 1 : 0);
		string scoreRank = new[] { "C", "B", "A", "S" }[rank];
		double bonus = 1 + rank * 0.1;
		List<RewardItemEffectModel> drops = new List<RewardItemEffectModel>();
		List<UnitEffectModel> unitEffects = new List<UnitEffectModel>();
		if (r.win) {
			user.exp += (int)(b.playerGainExp * bonus);
			user.virtualMoney += b.gainGold;
			user.unitGrowthPoint += b.strengthenPoint;
			Level();
			foreach (PartyUnitDetailModel p in b.partyUnit) {
				UnitSimpleModel u = units.FirstOrDefault(x => x.unitDataId == p.unitDataId);
				if (u == null) continue;
				unitEffects.Add(new UnitEffectModel { unitDataId = u.unitDataId, unitMstId = u.unitMstId, beforeExp = u.unitExp, beforeExpRaw = u.unitExp, beforeLevel = u.unitLevel, unitGainExp = (int)(b.unitGainExp * bonus), unitLevelMax = UNIT_MAX_LEVEL, unitLevelRank = u.unitMst.unitLevelRank });
				u.unitExp += (int)(b.unitGainExp * bonus);
				Stats(u);
				unitEffects.Last().unitLevel = u.unitLevel;
			}
			foreach (DropItemModel d in b.wave.SelectMany(w => w.enemy).SelectMany(e => e.dropItem).Where(d => r.getItem == null || r.getItem.Any(g => g.dropItemMstId == d.dropItemMstId))) {
				Give(d.itemType, d.itemId, 1);
				drops.Add(new RewardItemEffectModel { dropItemMstId = d.dropItemMstId, itemType = d.itemType, itemId = d.itemId, unitImg = d.unitImg, name = "Materia" + d.itemId });
			}
			QuestDataModel quest = quests.First(q => q.questId == b.questId);
			QuestStepDataModel step = quest.steps.First(s => s.questStepId == b.questStepId);
			step.stepStatus = 1;
			step.stepRank = string.CompareOrdinal(scoreRank, step.stepRank) > 0 || string.IsNullOrEmpty(step.stepRank) ? scoreRank : step.stepRank;
			quest.ongoingStep = Math.Min(quest.totalStep, Math.Max(quest.ongoingStep, step.difficulty + 1));
			if (step.difficulty == quest.totalStep) foreach (QuestDataModel q in quests.Where(q => q.questId == quest.questId + 1)) q.canPlay = true;
			Achieve(2);
		}
		long score = r.win ? 1000 + r.combo * 10 + Math.Max(0, 600 - (long)r.clearTime) * 5 + (r.damage == 0 ? 500 : 0) : 0;
		return One(new BattleEffectModel {
			scoreRank = scoreRank, score = score, basicScore = r.win ? 1000 : 0, comboScore = r.combo * 10, noInjury = r.damage == 0, combo = r.combo, clearTime = r.clearTime,
			playerGainExp = r.win ? (int)(b.playerGainExp * bonus) : 0, strengthenPoint = r.win ? b.strengthenPoint : 0, gold = r.win ? b.gainGold : 0, scoreRankBonus = bonus, nextExp = user.playerParameterMst.nextExp,
			playerBefore = before, playerAfter = PlayerEffect(), playerMaxLevel = user.playerParameterMst.maxLevel, unitEffect = unitEffects.ToArray(), obtainedItems = drops.ToArray(),
			compAchievementEffect = new CompAchievementEffectModel[0], unitStoryMst = new UnitStoryMstModel[0], rankingData = new CompetitionRankModel[0], isFinishedByEsoteric = r.isFinishedByEsoteric
		});
	}

	PlayerEffectModel PlayerEffect() => new PlayerEffectModel { level = user.level, exp = user.exp, nextExp = user.playerParameterMst.nextExp, stamina = user.stamina, staminaMax = user.staminaMax, deckCost = user.deckCost, maxFriend = user.maxFriend, ap = user.ap };
}
