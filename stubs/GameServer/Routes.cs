// Stands in for the game's server (not rebuilt): the paths the client calls and what each changes in the state.
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;

public partial class GameServer
{
	readonly Dictionary<string, string> migrations = new Dictionary<string, string>();
	bool inviteReceived, competitionTopSeen;
	DateTime migrationIssued;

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
		On<TutorialSerifListRes>("/tutorial/getOtherSerif", c => One(TutorialSerifs(c.Int("serif_id"))));
		On<EmptyRes>("/UserAgeCertification/execInputAgeRange", c => { c.Int("id"); return None; });
		On<CreditDataRes>("/menu/getCredits", null);
		On<InviteDataRes>("/menu/invite", null);
		SeedMenu();
		On<InviteDataRes>("/menu/receive_invite", c => {
			int uid;
			if (!int.TryParse(c.Req<InviteIdReq>().inviteId, out uid) || uid == user.uid || !players.ContainsKey(uid)) throw new Fail(STATUS_BAD, "no such invitation id");
			if (inviteReceived) throw new Fail(STATUS_BAD, "an invitation was already entered");
			inviteReceived = true;
			GiveInviteReward();
			return None;
		});
		On<MigrationInfoRes>("/migration/publish", c => Migration());
		On<MigrationInfoRes>("/migration/reset", c => { migrations.Remove(MigrationId()); return Migration(); });
		// A password that is not four digits is answered without a log id, which the client reads as refused.
		On<MigrationInfoRes>("/migration/set", c => { string pw = c.Req<MigrationPasswordReq>().password ?? string.Empty; if (pw.Length == 4 && pw.All(char.IsDigit)) { migrations[MigrationId()] = pw; migrationIssued = DateTime.Today; } return Migration(); });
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
		// The home page shows banners of types 0 and 3; each leads to its page.
		provided["BannerInfoModel[]"] = () => new[] { new BannerInfoModel { bannerId = 1, img = "bnr_event.jpg", link = "events/event_quest_top_page", text = "Events", startTime = Now(), endTime = DateTime.Today.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss"), type = 0 },
			new BannerInfoModel { bannerId = 2, img = "bnr_campaign.jpg", link = "summon_top_page", text = "Campaign", startTime = Now(), endTime = DateTime.Today.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss"), type = 3 } };
		foreach (string kind in new[] { "total", "friend", "border" }) {
			foreach (string quest in new[] { "", "_day_quest", "_competition_quest" }) On<RealtimeRankingRes>("/realtime_ranking/get_ranking_" + kind + quest, c => One(Ranking(kind == "friend", RankingScore(c, quest))));
		}
		On<RealtimeRankingRes>("/realtime_ranking/get_ranking_friend_joint_quest", c => One(Ranking(true, RankingScore(c, "_joint_quest"))));

		// Quests and maps.
		On<QuestFlashBackQuestListRes>("/quest/flashBackQuestList", FlashBack);
		On<SerifListRes>("/quest/getQuestSerif", QuestSerifs);
		On<SerifListRes>("/quest/get_serif_list", Serifs);
		On<StoryTitleRes>("/quest/storyTitle", c => One(Story(quests.Concat(tutorialQuests).FirstOrDefault(q => q.questId == c.Int("quest_id")) ?? throw new Fail(STATUS_BAD, "no quest " + c.Int("quest_id")))));
		On<QuestListRes>("/quest/quest", c => new object[] { N("questList", quests.Where(q => q.areaId == c.Int("area_id")).ToArray()) });
		On<AreaMapListRes>("/map/get_area_map", AreaMap);
		On<MassBattlePopupRes>("/mass/popup_mass_battle", MassBattlePopup);
		On<MassRewardRes>("/mass/get_mass_reward", MassReward);
		On<DayQuestListRes>("/day_quest/get_day_quest", null);
		On<CompetitionQuestListRes>("/competition/get_competition_quest", null);
		On<JointQuestListRes>("/joint/get_joint_quest", null);
		// Each other player offers the party led by their leader unit for a joint quest.
		On<JointPartnerPartyRes>("/joint/search_parties", c => {
			c.Int("joint_quest_id");
			return new object[] { N("jointPartyList", players.Values.Select(p => new JointPartnerPartyDataModel { partnerUid = p.userData.uid, userData = p.userData, isFriend = friends.Contains(p.userData.uid), takeBattleGachaPoint = 5, userDistance = p.userData.level * 10,
				partyList = new[] { new JointPartyModel { partyDataId = 1, partyUnit = new[] { PartyUnit(p.leaderUnitData, 0) } } } }).ToArray()) };
		});
		// Status 6 is how the client learns the keys were charged.
		On<EmptyRes>("/competition/charge_gate_key", c => {
			Pay(1);
			user.gateKey = GATE_KEY_MAX;
			throw new Fail(STATUS_GATE_KEY_CHARGED, "Gate keys charged.");
		});
		// The competition top (/competition/top) from the competition quest: the user's run and place among friends by distance,
		// its distance rewards (got when the user's distance reaches them), the user with their gate keys; the help shows on the first visit.
		provided["CompetitionTopModel"] = () => {
			CompetitionQuestDataModel q = competitionQuests[0];
			CompetitionRankModel[] ranking = Players(friends).Select(p => new CompetitionRankModel { userData = p.userData, leaderUnit = PartyUnit(p.leaderUnitData, 0), distance = p.userData.level * 100 })
				.Concat(new[] { new CompetitionRankModel { userData = user, leaderUnit = PartyUnit(Leader(), 0), distance = q.userDistance } }).OrderByDescending(r => r.distance).ToArray();
			for (int i = 0; i < ranking.Length; i++) { ranking[i].rank = i + 1; ranking[i].totalDistance = ranking[i].distance; }
			CompetitionDistanceRewardModel[] rewards = q.targetDistance.Select(t => new CompetitionDistanceRewardModel { distance = t.distance, dataType = t.distanceItem[0].itemType, dataId = t.distanceItem[0].itemId,
				unitImg = t.distanceItem[0].unitImg, name = t.distanceItem[0].unitImg, quantity = 1, isGet = q.userDistance >= t.distance }).ToArray();
			bool first = !competitionTopSeen;
			competitionTopSeen = true;
			return new CompetitionTopModel { isCompetitionOpen = true, isEntry = true, isFirst = first, gateKeyRecoverMinute = 30, userData = user, leaderUnit = PartyUnit(Leader(), 0),
				cluster = new CompetitionClusterModel { competitionClusterName = "Class 1", nextCompetitionClusterName = "Class 2", competitionClusterCondition = "Run " + q.targetDistance.Last().distance + "m" },
				competitionQuestMst = new CompetitionQuestMstModel { dispEventStartDate = string.Empty, dispEventEndDate = q.endDate, eventTitleLogo = string.Empty },
				record = new CompetitionRecordModel { distance = q.userDistance }, rankingData = ranking, distanceReward = rewards, nextDistanceReward = rewards.FirstOrDefault(r => !r.isGet),
				rankingReward = new[] { 1, 2, 3 }.Select(r => new CompetitionRankingRewardModel { rank = r, dataType = ItemIconUtility.CATEGORY_PURCASE_MONEY, quantity = 4 - r, name = "Summon stone", unitImg = "item_summonblock" }).ToArray(),
				eventRankingReward = new CompetitionRankingRewardModel[0] };
		};

		// Parties.
		// The partner chosen before a battle takes each party's partner slot (else its first empty one) until the next choice.
		On<PartyRes>("/battle/get_parties", c => {
			players.TryGetValue(c.Int("partner_uid", 0), out partner);
			return partner == null ? None : new object[] { N("partyList", parties.Select(p => new PartyModel { partyDataId = p.partyDataId, partyName = p.partyName, partyUnit = WithPartner(p.partyUnit) }).ToArray()) };
		});
		// The party guide edits the player's own parties.
		On<PartyRes>("/tutorial/getParties", null);
		On<PartyRes>("/party/saveParties", c => {
			// Unchanged parties come with empty slots and partyChanged 0: they stay as they are.
			foreach (PartyModel p in Saved(c).Where(p => p != null && p.partyChanged == 1)) {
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
		On<UnitStoryListRes>("/unit/get_unit_story_list", c => One(Stories(c.Int("unit_mst_id"))));
		// The collection: every unit owned, among all masters.
		provided["CollectionListModel"] = () => new CollectionListModel {
			unitMstSortList = masters.Keys.OrderBy(id => id).Select(id => new UnitMstSortModel { collectionSort = id }).ToArray(),
			collectionList = units.Select(u => masters[u.unitMstId]).Distinct().OrderBy(m => m.unitMstId).Select(m => new CollectionDetailModel { unitDetail = FillBlanks(new UnitDetailModel {
				unitMstId = m.unitMstId, collectionSort = m.unitMstId, name = m.name, img = m.img, assetName = m.assetName, rarity = m.rarity, attribute = m.attribute, deckCost = m.deckCost, unitLevel = 1,
				defaultMaxLevel = m.unitStatusMst.defaultMaxLevel, hp = m.unitStatusMst.defaultHp, attack = m.unitStatusMst.defaultAttack, defense = m.unitStatusMst.defaultDefense,
				defaultHp = m.unitStatusMst.defaultHp, defaultAttack = m.unitStatusMst.defaultAttack, defaultDefense = m.unitStatusMst.defaultDefense }, 0) }).ToArray()
		};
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
			// Gold costs rarity x points, as the enhancement page shows it.
			int gold = u.unitMst.rarity * points;
			if (points <= 0 || points > user.unitGrowthPoint) throw new Fail(STATUS_BAD, "not enough growth points");
			if (gold > user.virtualMoney) throw new Fail(STATUS_BAD, "not enough gold");
			user.unitGrowthPoint -= points;
			user.virtualMoney -= gold;
			UnitStoryMstModel[] closed = Stories(u.unitMstId).Where(st => st.userQuestState != 3).ToArray();
			u.unitExp += points;
			Stats(u);
			// A story the new level opens is told with the result.
			UnitStoryMstModel opened = closed.FirstOrDefault(st => st.openConditionDetail1 <= u.unitLevel);
			if (opened != null) opened.userQuestState = 3;
			return new object[] { u, user, N("eventOccurred", opened != null), N("unitStoryMst", opened) };
		});
		On<UnitEvolutionDetailRes>("/unit/get_evolution_detail", c => Evolution(Unit(c.Int("unit_data_id")), false));
		On<UnitEvolutionDetailRes>("/unit/evolution", c => Evolution(Unit(c.Int("unit_data_id")), true));
		// A union as the unit list counts it: union exp by each material's rarity times its limit breaks plus one,
		// a limit break (up to 4) for each material of the same unit, growth points of base rarity x materials.
		provided["UnitUnionMstModel"] = () => unionMst;
		On<UnitUnionRes>("/unit/union", c => {
			UnitSimpleModel u = Unit(c.Int("base_unit_data_id"));
			UnitSimpleModel[] fed = c.Ints("material_unit_data_ids").Distinct().Select(Unit).ToArray();
			if (fed.Contains(u) || fed.Any(InParty)) throw new Fail(STATUS_BAD, "materials must be other units outside parties");
			int cost = (int)(u.unitMst.rarity * fed.Length * unionMst.consumeGrowthPtFactor);
			if (cost > user.unitGrowthPoint) throw new Fail(STATUS_BAD, "not enough growth points");
			user.unitGrowthPoint -= cost;
			foreach (UnitSimpleModel m in fed) units.Remove(m);
			u.extendPoint += fed.Sum(m => unionMst.unionExp[m.unitMst.rarity] * (m.limitBreakLevel + 1));
			u.limitBreakLevel = Math.Max(u.limitBreakLevel, Math.Min(4, u.limitBreakLevel + fed.Count(m => m.unitMst.unitUniqueId == u.unitMst.unitUniqueId)));
			Stats(u);
			return One(new UnitUnionResultModel { afterBaseUnitData = u, successFactor = new SuccessFactorModel { eType = SuccessFactorModel.Type.SUCCESS }, dividedSkillValue = FillBlanks(new DividedSkillValueModel(), 1) });
		});
		On<UnitDivideExtendPointRes>("/unit/devide_extend_point_into_status", c => {
			UnitSimpleModel u = Unit(c.Int("unit_data_id"));
			int hp = c.Int("add_hp_lv"), attack = c.Int("add_attack_lv"), defense = c.Int("add_defense_lv");
			if (hp < 0 || attack < 0 || defense < 0 || hp + attack + defense > u.extendPoint) throw new Fail(STATUS_BAD, "not enough extend points");
			// The three extend levels together stay within the union limit of the unit's rarity.
			if (u.extendHpLv + u.extendAttackLv + u.extendDefenseLv + hp + attack + defense > unionMst.limitLevel[u.unitMst.rarity]) throw new Fail(STATUS_BAD, "over the union level limit");
			u.extendPoint -= hp + attack + defense;
			u.extendHpLv += hp;
			u.extendAttackLv += attack;
			u.extendDefenseLv += defense;
			Stats(u);
			return One(u);
		});
		On<LimitBreakRes>("/unit/limitBreak", c => {
			UnitSimpleModel u = Unit(c.Int("unit_data_id")), before = Clone(u);
			if (u.limitBreakLevel >= u.unitStatusMst.limitBreakLimit) throw new Fail(STATUS_BAD, "this unit's limit is already broken");
			if (u.limitMateriaCount >= LIMIT_MATERIA_USES) throw new Fail(STATUS_BAD, "this unit has used its limit materia");
			Use(c.Int("materia_mst_id"));
			u.limitBreakLevel++;
			u.limitMateriaCount++;
			Stats(u);
			return One(new LimitBreakResultModel { unitData = u, limitBreakInfo = new LimitBreakInfoModel { beforeUnitDetail = before, afterUnitDetail = u, price = new SellPriceModel() } });
		});
		On<UnitArmMateriaRes>("/unit/armMateria", c => {
			UnitSimpleModel u = Unit(c.Int("unit_data_id"));
			u.materiaMst = Use(c.Int("materia_mst_id"));
			u.materia = u.materiaMst.materiaMstId;
			return new object[] { u, N("status", "OK") };
		});

		// Items, pentagram.
		On<BoostItemInfoRes>("/item_list/boost_item_info", null);
		On<MateriaMstListRes>("/materia/get_materia_mst_all", null);
		// The chosen entry's item as many times as traded, at its price each; a unit traded is the one shown.
		On<MedalShopTradeResultRes>("/item/tradeExec", c => {
			int[] entry;
			int num = c.Int("num"), count = units.Count;
			if (!medalShop.TryGetValue(c.Int("id"), out entry) || entry[0] == 0) throw new Fail(STATUS_BAD, "no such trade");
			if (num <= 0) throw new Fail(STATUS_BAD, "wrong num");
			Medals(num * entry[2]);
			Give(entry[0], entry[1], num);
			return new object[] { N("addUnitDetail", units.Count > count ? units.Last() : new UnitSimpleModel()), N("info", "Traded."), user };
		});
		// Medal shop entry 4, at its price: the ability points spent on the pentagram come back and its abilities start over.
		On<MedalShopTradeResultRes>("/item/tradeAPReset", c => {
			Medals(medalShop[4][2]);
			foreach (UserAbilityDetailModel a in abilities) {
				if (a.status == 2) user.ap += a.abilityCostAp;
				a.status = 0;
			}
			OpenAbilities();
			return new object[] { N("info", "Ability points reset."), user };
		});
		On<PentagramTopRes>("/pentagram/top", null);
		// Taking an ability spends its AP and opens those whose derived conditions (type 6) are all taken, in the rings open.
		On<ProcessAbilityRes>("/pentagram/processAbility", c => {
			UserAbilityDetailModel a = abilities.FirstOrDefault(x => x.userAbilityDataId == c.Int("data_id")) ?? throw new Fail(STATUS_BAD, "no ability " + c.Int("data_id"));
			if (a.status != 1) throw new Fail(STATUS_BAD, "this ability cannot be taken");
			if (user.ap < a.abilityCostAp) throw new Fail(STATUS_BAD, "not enough ability points");
			user.ap -= a.abilityCostAp;
			a.status = 2;
			OpenAbilities();
			return One(a);
		});

		// Shop: only stones already owned are spent; paid purchases go to the billing stand-in, which answers unpaid.
		On<ShopTopRes>("/shop", null);
		On<StaminaRecRsltRes>("/shop/recovery_stamina", c => {
			Pay(1);
			user.stamina = user.staminaMax;
			return One(new StaminaRecRsltModel { afterStamina = user.stamina, staminaMax = user.staminaMax });
		});
		On<UnitExpRsltRes>("/shop/exec_unit_exp", c => { Pay(1); user.maxUnit += 2; return One(new UnitExpRsltModel { afterMaxUnit = user.maxUnit }); });

		// Summon.
		On<AreaSummonInfoRes>("/summon/get_area_summon_info", null);
		provided["AreaSummonInfoModel"] = () => new AreaSummonInfoModel { fieldSummaryList = new[] { 1, 2 }.Select(f => new SummonFieldSummaryModel { fieldId = f, active = true, available = true, isEvent = f == 2, img = "summon_field_" + f, info = string.Empty }).ToArray() };
		// The normal summon is paid with summon points, the medal summon with medals, the others with stones.
		On<SummonResultRes>("/summon/execSummon", c => {
			int num = c.Int("num");
			if (num <= 0) throw new Fail(STATUS_BAD, "wrong num");
			if (c.Int("id") == MEDAL_SUMMON_ID) Medals(MEDAL_SUMMON_COST * num);
			else if (c.Int("id") != NORMAL_SUMMON_ID) Pay(SUMMON_COST * num);
			else if (user.gachaPoint < NORMAL_SUMMON_POINTS * num) throw new Fail(STATUS_NOT_ENOUGH_STONE, "Not enough summon points.");
			else user.gachaPoint -= NORMAL_SUMMON_POINTS * num;
			// The hero is the player's own from the start, never summoned.
			int[] pool = masters.Keys.Where(id => masters[id].majorCharacter == 0).ToArray();
			return Summon(Enumerable.Range(0, num).Select(i => pool[(nextId + i) % pool.Length]).ToArray());
		});
		On<SummonResultRes>("/summon/execTutorialSummon", c => Summon(791));

		// Present box.
		On<PresentBoxTopRes>("/present", null);
		On<PresentReceiveRes>("/present/receive_select_ids", c => Receive(c.Ints("present_data_ids").Select(id => presents.FirstOrDefault(p => p.presentDataId == id) ?? throw new Fail(STATUS_BAD, "no present " + id)).Distinct().ToList()));
		// All at once is at most 20, leaving the units the unit box has no room for, as the present box page tells.
		On<PresentReceiveRes>("/present/receive_all", c => {
			int room = user.maxUnit - units.Count;
			return Receive(Newest().Where(p => p.categoryId != ItemIconUtility.CATEGORY_UNIT || p.num <= room && (room -= p.num) >= 0).Take(20).ToList());
		});

		// Missions: rewards go to the present box.
		On<MissionDataRes>("/mission/top", null);
		On<MissionDataRes>("/mission/history", null);
		On<MissionDataRes>("/mission/receive_reward", c => MissionReward(c, missions.normalMission[0]));
		On<MissionDataRes>("/mission/receive_event_reward", c => MissionReward(c, missions.eventMission.FirstOrDefault(e => e.eventId == c.Int("event_id")) ?? throw new Fail(STATUS_BAD, "no event mission")));

		// Friends.
		provided["searchUsersResult"] = () => new FriendDataModel[0];
		On<ApplyingFriendListRes>("/friend/getApplying", null);
		// The condition search's categories, each with its values: the leader's attribute, or the rank by tens.
		provided["FriendSearchConfigModel"] = () => new FriendSearchConfigModel {
			userSearchCategory = new[] { new UserSearchCategoryModel { category = "attribute", label = "Leader attribute" }, new UserSearchCategoryModel { category = "level", label = "Rank" } },
			userSearchValue = new[] {
				new UserSearchValueModel { category = "attribute", valueList = new[] { "Fire", "Water", "Wind", "Light", "Dark" }.Select((l, i) => new UserSearchValueListModel { label = l, value = i + 1 }).ToArray() },
				new UserSearchValueModel { category = "level", valueList = Enumerable.Range(0, 3).Select(t => new UserSearchValueListModel { label = "Rank " + Math.Max(1, t * 10) + "-" + (t * 10 + 9), value = t * 10 }).ToArray() }
			}
		};
		On<FriendSearchConfigRes>("/friend/get_search_config", null);
		// The keyword (category id_name) is a uid or part of a name; the other categories match their value.
		On<FriendSearchResultRes>("/friend/search_users", c => {
			string category = c.Str("category"), value = c.Str("value");
			Func<FriendDataModel, bool> match = category == "id_name" ? p => p.userData.uid.ToString() == value || p.userData.name.Contains(value)
				: category == "attribute" ? p => p.leaderUnitData.unitMst.attribute == c.Int("value")
				: category == "level" ? (Func<FriendDataModel, bool>)(p => p.userData.level / 10 == c.Int("value") / 10)
				: throw new Fail(STATUS_BAD, "no search category " + category);
			return new object[] { N("searchUsersResult", players.Values.Where(match).ToArray()) };
		});
		// The client has no accept call: applying to a player who applied to you makes you friends.
		On<FriendListRes>("/friend/apply_friend", c => {
			int uid = Player(c.Int("friend_uid")).userData.uid;
			if (friends.Contains(uid) || applying.Contains(uid)) throw new Fail(STATUS_BAD, "already a friend or applied");
			if (friends.Count >= user.maxFriend) throw new Fail(STATUS_BAD, "the friend list is full");
			if (applied.Remove(uid)) friends.Add(uid); else applying.Add(uid);
			return None;
		});
		On<EmptyRes>("/friend/apply_friend", null);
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
		// Story (and tutorial), map point, daily, competition and joint battles.
		On<BattleDataRes>("/battle/get_battle_data", c => {
			string type = c.Query["type"];
			object[] started = type == "joint" ? JointBattle(c.Int("joint_quest_id"), c.Int("partner_uid1"), c.Int("partner_uid2"))
				: type == "mass" ? MassBattle(c.Int("mass_id"), c.Int("party_data_id"))
				: type == "day_quest" ? DayQuestBattle(c.Int("day_quest_id"), c.Int("day_quest_difficulty"), c.Int("party_data_id"))
				: type == "competition" ? CompetitionBattle(c.Int("competition_quest_id"), c.Int("party_data_id"))
				: StartBattle(c.Int("quest_id"), type == "tutorial" ? 1 : c.Int("quest_step_id"), c.Int("party_data_id", 1));
			// Boost items chosen on the party page ("3:7") are used up by the battle; an exp boost (effect target 1) adds half of the exp its result gives.
			battleExpBoost = 0;
			foreach (string id in (c.Query["use_boost_item_list"] ?? string.Empty).Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries)) {
				BoostItemInfoData b = boostItems.FirstOrDefault(x => x.boostItemMstId.ToString() == id && x.num > 0);
				if (b != null) b.num--;
				if (b != null && b.effectTarget == 1) battleExpBoost = 50;
			}
			return started;
		});
		// The party page asks first whether the battle can start; nothing is taken yet.
		On<EmptyRes>("/battle/can_play_battle", c => StartBattle(c.Int("quest_id"), c.Int("quest_step_id"), c.Int("party_data_id"), false));
		On<BattleEffectRes>("/battle/battle_result", c => Result(c.Req<BattleResultReq>().battleResult));
		// The tip shown while a battle loads.
		provided["LoadingTipsModel"] = () => new LoadingTipsModel { titleText = "Attributes", descriptionText = "Water beats fire,<br>fire beats wood.", imageName = "tips_1" };
		// The partner of the last battle, for a friend request from the result page: none when already a friend.
		provided["battlePartner"] = () => partner == null || friends.Contains(partner.userData.uid) ? null : new BattlePartnerModel { userData = partner.userData, leaderUnit = PartyUnit(partner.leaderUnitData, 0), takeBattleGachaPoint = 5 };
		// A lost battle under way can go on: the party comes back at full HP (recovery type 1, 100%) for a summon stone of the user's, or of the products to buy.
		On<BattleContinueRes>("/battle/get_continue_info", c => {
			Pending(c.Int("battle_id"));
			return One(new BattleContinueModel { recoveryType = 1, recoveryVolume = 100, recoveryResult = 1, holdSummonStone = user.coin, productList = Products(), shopEnable = true, message = "Continue for 1 summon stone?" });
		});
		// Continuing the battle under way costs one summon stone; short of it, the continue is refused with status 1 (not enough stones).
		On<SummonstoneContinueRes>("/battle/summonstone_continue", c => { Pending(c.Int("battle_id")); Pay(1); return None; });
		On<BattleNormalSubmitRes>("/battle/can_submit_normal_ss", null);
		On<BattleNormalSubmitRes>("/battle/completed_normal_ss", null);
		On<BaseMsgPackDataRes>("/battle/completed_achievement_ss", null);
		// A battle started and not yet finished (no result sent) is pending: the title offers to resume it, or to drop it.
		provided["PendingBattleModel"] = () => battle == null ? new PendingBattleModel { finishTime = string.Empty }
			: new PendingBattleModel { battleId = battle.battleId, pendingBattleId = battle.battleId, finishTime = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm"), remainCount = 1 };
		On<BattleIdsInfoRes>("/battle/ids_info", c => One(new BattleIdsInfoModel { battleId = (int)Pending(c.Int("battle_id")).battleId, battleType = battle.battleType, questId = battle.questId, questStep = battle.questStepId }));
		On<EmptyRes>("/battle/can_start_pending_battle", c => { Pending(c.Int("pending_battle_id")); return None; });
		On<StartPendingBattleRes>("/battle/start_pending_battle", c => {
			BattleDataModel b = Pending(c.Int("pending_battle_id"));
			QuestDataModel quest = quests.FirstOrDefault(q => b.battleType == (int)BattleType.Normal && q.questId == b.questId);
			AreaMapDataModel area = quest == null ? null : areaMaps.FirstOrDefault(a => a.areaId == quest.areaId);
			return One(new StartPendingBattleModel { battleData = b, areaId = quest?.areaId ?? 0, areaName = quest?.areaName ?? string.Empty, fieldId = area?.fieldId ?? 0, worldId = area?.worldId ?? 0,
				questList = quests.Where(q => q.areaId == quest?.areaId).ToArray(), questStepStatus = quest?.steps.First(s => s.questStepId == b.questStepId).stepStatus ?? 0 });
		});
		On<BaseMsgPackDataRes>("/battle/deny_pending_battle", c => { battle = null; return None; });
	}

	BattleDataModel Pending(long id) => battle != null && battle.battleId == id ? battle : throw new Fail(STATUS_BAD, "no pending battle " + id);

	PartyUnitModel[] WithPartner(PartyUnitModel[] slots)
	{
		int i = Array.FindIndex(slots, m => m.isPartnerUnit == 1);
		if (i < 0) i = Array.FindIndex(slots, m => m.unitDataId == 0);
		PartyUnitModel[] with = (PartyUnitModel[])slots.Clone();
		if (i >= 0) {
			with[i] = PartyUnit(partner.leaderUnitData, i);
			with[i].isLeaderUnit = 0;
			with[i].isPartnerUnit = 1;
		}
		return with;
	}

	PartyModel[] Saved(Call c) => c.Req<SavePartiesReq>().parties ?? throw new Fail(STATUS_BAD, "no parties");

	// A saved party's five slots, checked against the units owned (a partner's slot stays the partner's, empty); the leader is the slot marked so, else the first filled one.
	PartyUnitModel[] Members(PartyModel p)
	{
		PartyUnitModel[] sent = (p.partyUnit ?? new PartyUnitModel[0]).Concat(new PartyUnitModel[5]).Take(5).ToArray();
		PartyUnitModel[] slots = sent.Select(m => m != null && m.unitDataId != 0 && m.isPartnerUnit != 1 ? m : null).ToArray();
		int[] ids = slots.Where(m => m != null).Select(m => m.unitDataId).ToArray();
		if (ids.Length == 0 || ids.Distinct().Count() != ids.Length) throw new Fail(STATUS_BAD, "a party needs distinct units");
		int leader = Array.FindIndex(slots, m => m != null && m.isLeaderUnit == 1);
		if (leader < 0) leader = Array.FindIndex(slots, m => m != null);
		PartyUnitModel[] saved = slots.Select((m, i) => m == null ? new PartyUnitModel { unitOrder = i, isPartnerUnit = sent[i] != null && sent[i].isPartnerUnit == 1 ? 1 : 0 } : PartyUnit(Unit(m.unitDataId), i)).ToArray();
		foreach (PartyUnitModel m in saved) m.isLeaderUnit = m.unitOrder == leader ? 1 : 0;
		return saved;
	}

	// Two stories a unit: the first opens at level 1, the second at level 5 (state 3: open) of an owned unit of it.
	UnitStoryMstModel[] Stories(int mst)
	{
		int level = units.Where(u => u.unitMstId == mst).Select(u => u.unitLevel).DefaultIfEmpty(0).Max();
		return new[] { 1, 5 }.Select((need, i) => FillBlanks(new UnitStoryMstModel { questId = 9000 + mst * 10 + i, title = "Story " + (i + 1), openConditionType1 = 1, openConditionDetail1 = need, userQuestState = level >= need ? 3 : 0 }, 0)).ToArray();
	}

	// The parties with each slot showing its unit as it is now (level, evolution).
	PartyModel[] Current()
	{
		foreach (PartyModel p in parties) {
			p.partyUnit = p.partyUnit.Select(m => {
				if (m.unitDataId == 0) return m;
				PartyUnitModel now = PartyUnit(Unit(m.unitDataId), m.unitOrder);
				now.isLeaderUnit = m.isLeaderUnit;
				return now;
			}).ToArray();
		}
		return parties;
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

	void Pay(int stones)
	{
		if (user.coin < stones) throw new Fail(STATUS_NOT_ENOUGH_STONE, "Not enough summon stones.");
		user.coin -= stones;
	}

	void Medals(int medals)
	{
		if (user.medal < medals) throw new Fail(STATUS_BAD, "not enough medals");
		user.medal -= medals;
	}

	bool InParty(UnitSimpleModel u) => parties.Any(p => p.partyUnit.Any(m => m.unitDataId == u.unitDataId));

	MateriaData Use(int materiaMstId)
	{
		MateriaData m = materia.FirstOrDefault(x => x.materiaMstId == materiaMstId && x.num > 0) ?? throw new Fail(STATUS_BAD, "no materia " + materiaMstId);
		m.num--;
		return m;
	}

	string MigrationId() => "M" + user.uid.ToString("D8");

	object[] Migration() => One(new MigrationInfoModel { migrationData = new MigrationIdModel { migrationId = migrations.ContainsKey(MigrationId()) ? MigrationId() : string.Empty }, migrationLog = new MigrationIdModel { migrationId = migrations.ContainsKey(MigrationId()) && migrationIssued == DateTime.Today ? MigrationId() : string.Empty } });

	static T Clone<T>(T o) => MessagePackSerializer.Deserialize<T>(MessagePackSerializer.Serialize(o, APIRequestBase.Options), APIRequestBase.Options);

	object[] Evolution(UnitSimpleModel u, bool run)
	{
		UnitMstModel next;
		if (!masters.TryGetValue(u.unitMst.evolutionUnitId, out next)) throw new Fail(STATUS_BAD, "this unit does not evolve");
		UnitSimpleModel before = Clone(u), after = run ? u : Clone(u);
		// The materials the master lists are used up, and their gold paid, as the material page counts them.
		UnitEvolutionMaterialDataModel[] need = u.unitMst.unitLostEvolutionMaterial ?? new UnitEvolutionMaterialDataModel[0];
		Func<int, EvolutionMaterialData> stock = id => evoMaterials.FirstOrDefault(m => m.evolutionMaterialMstId == id);
		if (run) {
			int gold = need.Sum(m => m.num * m.evolutionMaterialMst.gold);
			if (u.unitLevel < u.unitMst.evolutionableLevel) throw new Fail(STATUS_BAD, "level " + u.unitMst.evolutionableLevel + " needed");
			if (need.Any(m => stock(m.evolutionMaterialMstId) == null || stock(m.evolutionMaterialMstId).num < m.num)) throw new Fail(STATUS_BAD, "not enough evolution materials");
			if (user.virtualMoney < gold) throw new Fail(STATUS_BAD, "not enough gold");
			user.virtualMoney -= gold;
			foreach (UnitEvolutionMaterialDataModel m in need) stock(m.evolutionMaterialMstId).num -= m.num;
		}
		after.unitMstId = next.unitMstId;
		after.unitMst = next;
		after.unitStatusMst = next.unitStatusMst;
		after.name = next.name;
		after.evolLevel = next.evolutionLevel;
		Stats(after);
		UnitEvolutionMaterialDataModel[] owned = evoMaterials.Select(m => new UnitEvolutionMaterialDataModel { evolutionMaterialMstId = m.evolutionMaterialMstId, num = m.num }).ToArray();
		return new object[] { N("unitData", before), N("unitDataAfterEvolution", after), N("userEvolutionMaterialList", owned), user };
	}

	object[] Summon(params int[] mstIds)
	{
		// Each result is its master copied with the new unit's id (sellInfo) and whether it is new to the user.
		UnitMstModel[] got = mstIds.Select(id => {
			UnitSimpleModel u = NewUnit(id);
			UnitMstModel m = Clone(masters[id]);
			m.isNew = !units.Any(x => x.unitMstId == id);
			m.sellInfo = new UnitSellInfoModel { unitDataId = u.unitDataId, price = u.sellInfo };
			units.Add(u);
			return m;
		}).ToArray();
		Achieve(3);
		// The jewel effect weights per rarity, from rarity 3 up to 7: the higher, the more red and lightning.
		JewelShineModel[] shine = Enumerable.Range(3, 5).Select(r => new JewelShineModel { white = 8 - r, red = r - 2, lightningNone = 8 - r, lightning = r - 2, lightningNoneWhite = 8 - r, lightningWhite = 8 - r, lightningRed = r - 2, whiteLightningNone = 8 - r, whiteLightning = r - 2, redLightningNone = 8 - r, redLightning = r - 2 }).ToArray();
		return One(new SummonResultModel { summonResultUnitList = got, jewelShine = shine, detailButtonClickedCount = new Dictionary<string, int>(), richAnimLookedCount = new Dictionary<string, int>() });
	}

	// The cleared missions of a group (one with mission_id, else all) move their rewards to the present box, and the group's complete reward when all are received.
	object[] MissionReward(Call c, MissionInfoModel info)
	{
		bool lump = c.Query["mission_id"] == null;
		MissionDataModel[] done = info.missionDataList.Where(m => m.condition.status == (int)MissionCondition.CLEAR && (lump || m.missionMst.missionId == c.Int("mission_id"))).ToArray();
		// The pages read a refusal other than a full box as the error dialog's (status ERROR_API_STATUS and up).
		if (done.Length == 0) throw new Fail(NetUIErrorController.ERROR_API_STATUS, "There is no reward to receive.");
		if (presents.Count >= PRESENT_MAX) throw new Fail(STATUS_PRESENT_BOX_FULL, "The present box is full.");
		MissionRewardModel[] rewards = done.SelectMany(m => m.rewardList).ToArray();
		foreach (MissionDataModel m in done) m.condition.status = (int)MissionCondition.COMPLETE;
		bool complete = info.missionDataList.All(m => m.condition.status == (int)MissionCondition.COMPLETE);
		foreach (MissionRewardModel r in complete ? rewards.Concat(info.compRewardList) : rewards) presents.Add(new PresentDataModel { presentDataId = ++nextId, categoryId = r.rewardType, objectId = r.dataId, num = r.num, message = "Mission reward", detail = new PresentDetailModel { img = r.img, name = r.itemName } });
		return One(new MissionRewardReceiveModel { missionRewardReceivedList = rewards, isLumpGet = lump, isComplete = complete });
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

	// A tutorial battle as its guide reads it: the party's first unit is the first battle's main unit, its second the prince, its third the
	// fourth battle's healer, each with a skill to use while the guide holds them. One wave of one enemy that outlasts the first battle's
	// two guided skills (five times the party's best attack) and falls to its ultra skill; the fourth battle's second wave is its boss alone.
	BattleDataModel TutorialBattle(int questId, UnitSimpleModel[] members)
	{
		BattleDataModel b = NewBattle(1, members);
		foreach (PartyUnitDetailModel p in b.partyUnit) p.skillCount = 1;
		b.wave = b.wave.Take(questId == 90004 ? 2 : 1).ToArray();
		foreach (WaveModel w in b.wave) {
			w.enemy = w.enemy.Take(1).ToArray();
			w.enemy[0].hp = 5 * members.Max(u => u.attack);
		}
		if (questId == 90004) b.wave[1].enemy[0].type = (int)EnemyType.Boss;
		return b;
	}

	// A quest's step by its number within the quest (1 to totalStep).
	object[] StartBattle(int questId, int questStepId, int partyDataId, bool run = true)
	{
		QuestDataModel quest = quests.Concat(tutorialQuests).FirstOrDefault(q => q.questId == questId) ?? throw new Fail(STATUS_BAD, "no quest " + questId);
		QuestStepDataModel step = quest.steps.FirstOrDefault(s => s.questStepId == questStepId) ?? throw new Fail(STATUS_BAD, "no step " + questStepId + " of quest " + questId);
		if (!quest.canPlay) throw new Fail(STATUS_BAD, "this quest cannot be played");
		UnitSimpleModel[] members = Fighters(partyDataId);
		if (!run) return Stamina(step.useStamina, false);
		Stamina(step.useStamina, true);
		battle = questId > 90000 ? TutorialBattle(questId, members) : NewBattle(step.difficulty, members);
		battle.questId = quest.questId;
		battle.questStepId = questStepId;
		battle.partyDataId = partyDataId;
		battle.questName = quest.questName;
		battle.stageName = "stage_" + quest.areaId;
		battle.isLastStage = step.questStepId == quest.totalStep;
		Boss(battle, quest);
		return One(battle);
	}

	// The units of a party with the partner chosen for the battle; a battle holds four (the client's battle party, server slots 1 to 4), so
	// the partner fights with a party of fewer.
	UnitSimpleModel[] Fighters(int partyDataId)
	{
		PartyModel party = parties.FirstOrDefault(p => p.partyDataId == partyDataId) ?? throw new Fail(STATUS_BAD, "no party " + partyDataId);
		if (party.partyUnit.All(m => m.unitDataId == 0)) throw new Fail(STATUS_BAD, "this quest cannot be played");
		return party.partyUnit.Where(m => m.unitDataId != 0).Select(m => Unit(m.unitDataId)).Concat(partner == null ? new UnitSimpleModel[0] : new[] { partner.leaderUnitData }).Take(4).ToArray();
	}

	object[] Stamina(int use, bool take)
	{
		if (use > user.staminaMax) throw new Fail(STATUS_STAMINA_MAX, "Maximum stamina is too low.");
		if (use > user.stamina) throw new Fail(STATUS_NOT_ENOUGH_STONE, "Not enough stamina.");
		if (take) user.stamina -= use;
		return None;
	}

	// A daily quest's battle at the difficulty chosen, for its stamina.
	object[] DayQuestBattle(int dayQuestId, int difficulty, int partyDataId)
	{
		DayQuestDataModel q = dayQuests.FirstOrDefault(d => d.dayQuestId == dayQuestId) ?? throw new Fail(STATUS_BAD, "no daily quest " + dayQuestId);
		DayQuestDifficultyModel level = q.difficulties.FirstOrDefault(d => d.dayQuestDifficulty == difficulty) ?? throw new Fail(STATUS_BAD, "no difficulty " + difficulty);
		UnitSimpleModel[] members = Fighters(partyDataId);
		Stamina(level.useStamina, true);
		battle = NewBattle(difficulty, members);
		battle.battleType = (int)BattleType.Daily;
		battle.dayQuestId = dayQuestId;
		battle.dayQuestDifficulty = difficulty;
		battle.partyDataId = partyDataId;
		battle.questName = q.dayQuestName;
		battle.stageName = "stage_day";
		return One(battle);
	}

	// A competition battle, for the quest's gate keys: the distance run is its score.
	object[] CompetitionBattle(int competitionQuestId, int partyDataId)
	{
		CompetitionQuestDataModel q = competitionQuests.FirstOrDefault(j => j.competitionQuestId == competitionQuestId) ?? throw new Fail(STATUS_BAD, "no competition quest " + competitionQuestId);
		UnitSimpleModel[] members = Fighters(partyDataId);
		if (user.gateKey < q.useGateKey) throw new Fail(STATUS_BAD, "Not enough gate keys.");
		user.gateKey -= q.useGateKey;
		battle = NewBattle(1, members);
		battle.battleType = (int)BattleType.Competition;
		battle.competitionQuestId = competitionQuestId;
		battle.partyDataId = partyDataId;
		battle.questName = q.competitionQuestName;
		battle.stageName = "stage_competition";
		battle.distance = q.targetDistance;
		return One(battle);
	}

	// A joint battle: the user's joint party beside the two partners' parties, for the quest's gate keys.
	object[] JointBattle(int jointQuestId, int uid1, int uid2)
	{
		JointQuestDataModel q = jointQuests.FirstOrDefault(j => j.jointQuestId == jointQuestId) ?? throw new Fail(STATUS_BAD, "no joint quest " + jointQuestId);
		FriendDataModel[] mates = { Player(uid1), Player(uid2) };
		if (uid1 == uid2) throw new Fail(STATUS_BAD, "choose two partners");
		if (user.gateKey < q.useGateKey) throw new Fail(STATUS_BAD, "Not enough gate keys.");
		user.gateKey -= q.useGateKey;
		battle = NewBattle(1, jointParties[1].partyUnit.Where(m => m.unitDataId != 0).Select(m => Unit(m.unitDataId)));
		battle.battleType = (int)BattleType.Joint;
		battle.jointQuestId = jointQuestId;
		battle.questName = q.jointQuestName;
		battle.stageName = "stage_joint";
		battle.distance = q.targetDistance;
		battle.friendParty = mates.Select(m => new FriendPartyModel { friendUnit = Details(new[] { m.leaderUnitData }) }).ToArray();
		return One(battle);
	}

	// The client counts battle slots from 1 (BattleDataModel.GetClientUnitIndex): slot 0 stays empty. A unit's super armour (read over its
	// prefab's) holds its stance and attacks against a hit of less than half its hp.
	static PartyUnitDetailModel[] Details(IEnumerable<UnitSimpleModel> members) => new[] { new PartyUnitDetailModel { skillCommands = new SkillCommandsModel[0] } }.Concat(members.Select((u, i) => new PartyUnitDetailModel {
		unitMstId = u.unitMstId, unitDataId = u.unitDataId, isLeaderUnit = i == 0, category = "unit", name = u.unitMst.assetName, unitLevel = u.unitLevel, unitExp = u.unitExp,
		attribute = u.unitMst.attribute, rarity = u.unitMst.rarity, hp = u.hp, attack = u.attack, defense = u.defense, speed = 3, skillCommands = new SkillCommandsModel[0],
		normalSuperArmorRate = 0.5, attacksSuperArmorRate = 0.5
	})).ToArray();

	// A battle of difficulty d for these units: two waves of two enemies; run in SP mode (competition, joint), the same enemies appear every 10 m.
	BattleDataModel NewBattle(int d, IEnumerable<UnitSimpleModel> members)
	{
		WaveModel[] waves = Enumerable.Range(1, 2).Select(w => new WaveModel { optionalEnemy = new OptionalEnemy(), enemy = Enumerable.Range(1, 2).Select(e => new EnemyModel {
			enemyMstId = w * 10 + e, category = "enemy", name = "enemy_" + e, enemyname = "Enemy " + e, tip = string.Empty, level = d * w, exp = 10 * d, attribute = e, hp = 200 * d * w, attack = 40 * d, defense = 20 * d, speed = 2, appearDistance = 10 * (w * 2 + e - 2),
			dropItem = new[] { new DropItemModel { dropItemMstId = w * 10 + e, itemType = ItemIconUtility.CATEGORY_MATERIA, itemId = 11, dropRate = 100, unitImg = string.Empty } }
		}).ToArray() }).ToArray();
		return new BattleDataModel {
			battleId = ++nextId, stageCategory = "stage", bgmCategory = "bgm", bgmName = "battle", bossBgmName = string.Empty, stageBgNormal = string.Empty, stageBgFever = string.Empty,
			playerGainExp = 20 * d, unitGainExp = 50 * d, gainGold = 200 * d, strengthenPoint = 30 * d,
			player = new PlayerModel { uid = user.uid, name = user.name, stamina = user.stamina, staminaMax = user.staminaMax, exp = user.exp, level = user.level, deckCost = user.deckCost, maxFriend = user.maxFriend, ap = user.ap, friendCount = friends.Count, skillCommands = new SkillCommandsModel[0] },
			partyUnit = Details(members),
			wave = waves,
			setting = new BattleSettingModel { attackDamageFactor = 1, defendDamageFactor = 0.5, randomFactorFrom = 0.9, randomFactorTo = 1.1, baseDamageFactor = 1, criticalDamageFactor = 1.5, attributeUpFactor = 1.5, attributeDownFactor = 0.75,
				attributeUpperUpFactor = 2, attributeUpperDownFactor = 0.5, attributeSameTypeUpFactor = 1, attributeSameTypeDownFactor = 1, damageCoefficientAlpha = 1000, damageCoefficientBeta = 0.93, damageMinWhenValueIsMinus = 1, damageMaxWhenValueIsMinus = 10,
				comboFactorThreshold = 10, comboFactorCoefficientAlpha = 0.01, comboFactorCoefficientBeta = 1, comboFactorExponent = 1 },
			plainePartyUnit = new PartyUnitDetailModel[0], battleAchievement = new BattleAchievementModel[0], distance = new CompetitionQuestTargetDistanceModel[0], enemyAppearDistance = new[] { new EventQuestEnemyDistanceModel { appearEnemy = waves.SelectMany(w => w.enemy).ToArray(), forceAppearEnemy = new EnemyModel[0] } },
			friendDistance = new FriendDistanceModel[0], friendParty = new FriendPartyModel[0], powerItemDropProbability = 0.1, powerItemDropMax = 3, hpItemDropProbability = 0.05, feverItemDropProbability = 0.05, feverItemDurationTime = 10, feverItemIntervalTime = 1, feverItemAttackFactor = 1.5
		};
	}

	// A story's (main or event) quest ends on a boss leading its last step's last wave, with the boss music; a free quest's last step is
	// a giant boss battle instead: no waves, one boss of three parts (body, left, right) whose drops are the boss's.
	void Boss(BattleDataModel b, QuestDataModel quest)
	{
		if (!b.isLastStage || !new[] { EquestType.MainStory, EquestType.FreeEventQuest, EquestType.FreeQuest }.Contains(quest.eQuestType)) return;
		EnemyModel boss = b.wave.Last().enemy[0];
		boss.type = (int)EnemyType.Boss;
		boss.hp *= 2;
		b.bossBgmName = "battle_boss";
		if (quest.eQuestType != EquestType.FreeQuest) return;
		b.battleType = (int)BattleType.Boss;
		b.giantBoss = new GiantBossModel { dropItem = boss.dropItem, giantBossPart = Enumerable.Range(0, 3).Select(p => new GiantBossPartModel {
			partType = p, enemyMstId = 100 + p, category = "enemy", name = "giant_boss", enemyname = "Giant boss", tip = string.Empty, type = (int)EnemyType.GaintBoss, level = boss.level,
			exp = boss.exp, attribute = boss.attribute, hp = boss.hp, attack = boss.attack, defense = boss.defense, speed = 1, dropItem = new DropItemModel[0] }).ToArray() };
		b.wave = new WaveModel[0];
	}

	// Exp, gold and drops of a won battle; the rank follows the clear time and the damage taken.
	object[] Result(BattleResultModel r)
	{
		if (r == null || battle == null || r.battleId != battle.battleId) throw new Fail(STATUS_BAD, "no such battle");
		// Each encrypted value must decrypt to its plain one, as the client's CryptUtility wrote it.
		string[][] sent = { new[] { r.competitionQuestIdEnc, r.competitionQuestId.ToString() }, new[] { r.competitionDistanceEnc, r.competitionDistance.ToString() }, new[] { r.feverEnc, r.fever.ToString() }, new[] { r.enemySubjugationEnc, r.enemySubjugation.ToString() } };
		if (sent.Any(v => string.IsNullOrEmpty(v[0]) || CryptUtility.GetDecryptString(v[0]) != v[1])) throw new Fail(STATUS_BAD, "the battle result does not match");
		BattleDataModel b = battle;
		battle = null;
		PlayerEffectModel before = PlayerEffect();
		int rank = !r.win ? 0 : (r.clearTime > 0 && r.clearTime <= 60 ? 2 : 1) + (r.damage == 0 ? 1 : 0);
		string scoreRank = new[] { "C", "B", "A", "S" }[rank];
		double bonus = 1 + rank * 0.1;
		// The exp boost taken at the battle's start adds its share on top of the exp won.
		int playerExp = r.win ? (int)(b.playerGainExp * bonus) : 0, unitExp = (int)(b.unitGainExp * bonus), playerBoost = playerExp * battleExpBoost / 100, unitBoost = unitExp * battleExpBoost / 100;
		List<RewardItemEffectModel> drops = new List<RewardItemEffectModel>();
		List<UnitEffectModel> unitEffects = new List<UnitEffectModel>();
		DayQuestDataModel day = dayQuests.FirstOrDefault(q => q.dayQuestId == b.dayQuestId);
		bool dayOpen = day != null && day.difficulties.Any(d => d.status != DayQuestDifficultyModel.STATUS_CLEARED);
		RewardItemEffectModel clearReward = null;
		// The leader's attribute gains the exp of the enemies beaten.
		PentagramEffectModel pentagram = Pentagram(b.partyUnit.Where(p => p.isLeaderUnit).Select(p => p.attribute).FirstOrDefault(), r.win ? b.wave.SelectMany(w => w.enemy).Concat(b.giantBoss?.giantBossPart ?? new GiantBossPartModel[0]).Sum(e => e.exp) : 0);
		// A joint or competition battle's run ends when its party falls: its distance counts, won or lost.
		foreach (JointQuestDataModel j in jointQuests.Where(j => b.jointQuestId != 0 && j.jointQuestId == b.jointQuestId)) j.userDistance += Math.Max(0, r.jointDistance);
		foreach (CompetitionQuestDataModel j in competitionQuests.Where(j => b.competitionQuestId != 0 && j.competitionQuestId == b.competitionQuestId)) j.userDistance += Math.Max(0, r.competitionDistance);
		if (r.win) {
			user.exp += playerExp + playerBoost;
			user.virtualMoney += b.gainGold;
			user.unitGrowthPoint += b.strengthenPoint;
			Level();
			foreach (PartyUnitDetailModel p in b.partyUnit) {
				UnitSimpleModel u = units.FirstOrDefault(x => x.unitDataId == p.unitDataId);
				if (u == null) continue;
				unitEffects.Add(new UnitEffectModel { unitDataId = u.unitDataId, unitMstId = u.unitMstId, beforeExp = u.unitExp, beforeExpRaw = u.unitExp, beforeLevel = u.unitLevel, unitGainExp = unitExp, unitGainExpBoost = unitBoost, unitLevelMax = MaxLevel(u), unitLevelRank = u.unitMst.unitLevelRank });
				u.unitExp += unitExp + unitBoost;
				Stats(u);
				unitEffects.Last().unitLevel = u.unitLevel;
			}
			// Only the drops picked up in the battle are given: none when getItem is null.
			foreach (DropItemModel d in b.wave.SelectMany(w => w.enemy).SelectMany(e => e.dropItem).Concat(b.giantBoss?.dropItem ?? new DropItemModel[0]).Where(d => r.getItem != null && r.getItem.Any(g => g.dropItemMstId == d.dropItemMstId))) {
				Give(d.itemType, d.itemId, 1);
				drops.Add(new RewardItemEffectModel { dropItemMstId = d.dropItemMstId, itemType = d.itemType, itemId = d.itemId, unitImg = d.unitImg, name = "Materia" + d.itemId });
			}
			// A daily battle clears its difficulty, a map point one its point, a story one its step.
			foreach (AreaMassDataModel m in Masses().Where(m => b.massId != 0 && m.massId == b.massId)) m.massStatus = 1;
			foreach (DayQuestDifficultyModel d in dayQuests.Where(q => q.dayQuestId == b.dayQuestId).SelectMany(q => q.difficulties).Where(d => d.dayQuestDifficulty == b.dayQuestDifficulty)) {
				d.status = DayQuestDifficultyModel.STATUS_CLEARED;
				d.rank = "cbas".IndexOf(scoreRank.ToLowerInvariant()) > "cbas".IndexOf(d.rank) || string.IsNullOrEmpty(d.rank) ? scoreRank.ToLowerInvariant() : d.rank;
			}
			// A daily quest's clear reward comes with the win that clears the last of its difficulties.
			if (dayOpen && day.rewardKind == RewardKind.Quest && day.difficulties.All(d => d.status == DayQuestDifficultyModel.STATUS_CLEARED)) {
				clearReward = day.clearCompReward;
				Give(clearReward.itemType, clearReward.itemId, 1);
			}
			QuestDataModel quest = quests.FirstOrDefault(q => (b.battleType == (int)BattleType.Normal || b.battleType == (int)BattleType.Boss) && q.questId == b.questId);
			if (quest != null) {
				QuestStepDataModel step = quest.steps.First(s => s.questStepId == b.questStepId);
				step.stepStatus = 3;
				step.stepRank = string.CompareOrdinal(scoreRank, step.stepRank) > 0 || string.IsNullOrEmpty(step.stepRank) ? scoreRank : step.stepRank;
				quest.ongoingStep = quest.steps.Count(s => s.stepStatus == 3);
				quest.eQuestState = quest.ongoingStep == quest.totalStep ? EquestState.Cleared : EquestState.Trying;
				// Its last step opens the next quest of its kind (the story goes on from the sixth battle's quest 7 to 101).
				if (step.questStepId == quest.totalStep) foreach (QuestDataModel q in quests.SkipWhile(q => q != quest).Skip(1).Where(q => q.eQuestType == quest.eQuestType).Take(1)) q.canPlay = true;
				// A story quest with a clear reward gives it with the win that clears its last step.
				if (step.questStepId == quest.totalStep && quest.clearCompReward.itemType != 0) Give((clearReward = quest.clearCompReward).itemType, clearReward.itemId, 1);
			}
			Achieve(2);
		}
		long clearTimeScore = r.win ? Math.Max(0, 600 - (long)r.clearTime) * 5 : 0, noInjuryScore = r.win && r.damage == 0 ? 500 : 0;
		long score = r.win ? 1000 + r.combo * 10 + clearTimeScore + noInjuryScore : 0;
		bestScores[ScoreKey(b.questId, b.questStepId, b.dayQuestId, b.dayQuestDifficulty)] = Math.Max(score, BestScore(ScoreKey(b.questId, b.questStepId, b.dayQuestId, b.dayQuestDifficulty)));
		return One(new BattleEffectModel {
			scoreRank = scoreRank, score = score, basicScore = r.win ? 1000 : 0, comboScore = r.combo * 10, clearTimeScore = clearTimeScore, noInjuryScore = noInjuryScore, noInjury = r.damage == 0, combo = r.combo, clearTime = r.clearTime,
			playerGainExp = playerExp, playerGainExpBoost = playerBoost, strengthenPoint = r.win ? b.strengthenPoint : 0, gold = r.win ? b.gainGold : 0, scoreRankBonus = bonus, nextExp = user.playerParameterMst.nextExp,
			playerBefore = before, playerAfter = PlayerEffect(), playerMaxLevel = user.playerParameterMst.maxLevel, unitEffect = unitEffects.ToArray(), obtainedItems = drops.ToArray(),
			compAchievementEffect = new CompAchievementEffectModel[0], unitStoryMst = new UnitStoryMstModel[0], rankingData = new CompetitionRankModel[0], isFinishedByEsoteric = r.isFinishedByEsoteric,
			pentagramEffect = pentagram, rewardKind = clearReward == null ? RewardKind.None : day?.rewardKind ?? RewardKind.Quest, clearCompReward = clearReward, distance = b.jointQuestId != 0 ? r.jointDistance : r.competitionDistance
		});
	}

	// An attribute's pentagram exp grows by gain; each level it gains gives an ability point.
	PentagramEffectModel Pentagram(int attribute, int gain)
	{
		int before = attributeExp[attribute], level = AttributeLevel(attribute);
		attributeExp[attribute] += gain;
		int up = AttributeLevel(attribute) - level;
		user.ap += up;
		return new PentagramEffectModel { leaderUnitAttribute = attribute, gainAttributeExp = gain, attributeLevelUp = up > 0, gainAp = up, beforeAttributeLevel = level,
			beforeAttributeExp = before % ATTRIBUTE_LEVEL_EXP, beforeAttributeNextExp = ATTRIBUTE_LEVEL_EXP - before % ATTRIBUTE_LEVEL_EXP,
			pentagramAttribute = Enumerable.Range(1, 5).Select(a => new PentagramAttributeModel { attribute = a, attributeLevel = AttributeLevel(a), attributeExp = attributeExp[a] % ATTRIBUTE_LEVEL_EXP, attributeNextExp = ATTRIBUTE_LEVEL_EXP - attributeExp[a] % ATTRIBUTE_LEVEL_EXP }).ToArray() };
	}

	PlayerEffectModel PlayerEffect() => new PlayerEffectModel { level = user.level, exp = user.exp, nextExp = user.playerParameterMst.nextExp, stamina = user.stamina, staminaMax = user.staminaMax, deckCost = user.deckCost, maxFriend = user.maxFriend, ap = user.ap };
}
