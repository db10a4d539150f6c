using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BattleFlowTests
{
	static UserDataModel ReadUser() => TestGame.Call<UserDataRes>(done => MsgPackDataAPI.CreateConnection("/user", done)).user;

	static FriendListRes Friends() => TestGame.Call<FriendListRes>(done => MsgPackDataAPI.CreateConnection("/friend/getList", done));

	static int[] Uids(FriendDataModel[] list) => list.Select(f => f.userData.uid).ToArray();

	// Quest 1 step 1 as the quest selection page stores it, the partner and party pages with their pretasks,
	// then the battle scene with the battle's own pretask, and the way back to the quest selection.
	static PartnerDataModel Battle(Func<PartnerDataModel, bool> pick, Action inBattle)
	{
		TestGame.Start();
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		bsm.battleType = BattleType.Normal;
		bsm.questId = 1;
		bsm.questStepId = 11;
		bsm.questStepStatus = 1;
		bsm.areaId = 1;
		bsm.IsPendingBattle = false;
		TestGame.Switch("friend_select_page", new FriendSelectPretask(false));
		Assert.NotNull(TestGame.Model<LoadingTipsModel>());
		PartnerDataModel partner = TestGame.Model<PartnerDataModel[]>().First(pick);

		// The partner page's button on the entry showing this partner opens the party page with its pretask.
		GameObject entry = new GameObject("partner"), page = new GameObject("friend_select_page");
		entry.SetActive(false);
		page.SetActive(false);
		entry.AddComponent<FriendSelectBaseController>().model = partner;
		FriendSelectPageController friendSelect = page.AddComponent<FriendSelectPageController>();
		friendSelect.Cam = page.AddComponent<UICamera>();
		friendSelect.OnFriendSelectButtonClicked(entry);
		Assert.True(TestGame.Run(() => !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		Object.Destroy(entry);
		Object.Destroy(page);
		Assert.Equal(partner.userData.uid, PartyRuntimeModel.Get().Uid);
		bsm.partyDataId = TestGame.Model<PartyModel[]>().First(p => p.partyUnit.Any(u => u.unitDataId != 0 && u.isPartnerUnit == 0)).partyDataId;
		// The boost item checked on the party page, as its start button stores it.
		bsm.UseBoostItemList = TestGame.Model<BoostItemInfoDataModel>().boostItemInfoData.Where(b => b.num > 0).Select(b => b.boostItemMstId.ToString()).FirstOrDefault() ?? string.Empty;

		PageSwitchUtility.GotoBattleScene();
		try {
			Assert.True(TestGame.Run(() => GameObject.Find("battle_scene") != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
			inBattle();
		} finally {
			PageSwitchUtility.ReturnFromBattleScene();
			Assert.True(TestGame.Run(() => GameObject.Find("main_scene") != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		}
		return partner;
	}

	// The battle page's switch to the result page with its pretask.
	static void ShowResult(BattleResultModel result)
	{
		bool done = false;
		Singleton<PageSwitchManager>.Instance.SwitchPage("battle_scene_pages/quest_result_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new BattleEndPreTask(result), () => done = true);
		Assert.True(TestGame.Run(() => done && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
	}

	[Fact]
	public void PartnerAndPartyChoiceFetchBattleData()
	{
		int stamina = ReadUser().stamina;
		PartyModel party = null;
		BattleDataModel battle = null;
		PartnerDataModel partner = Battle(p => true, () => {
			party = TestGame.Model<PartyModel[]>().First(p => p.partyDataId == BattleSelectedModel.Get().partyDataId);
			battle = TestGame.Model<BattleDataModel>();
		});
		Assert.Contains(party.partyUnit, u => u.isPartnerUnit == 1 && u.unitDataId == partner.leaderUnit.unitDataId);
		BoostItemInfoData boost = TestGame.Model<BoostItemInfoDataModel>().boostItemInfoData.First(b => b.boostItemMstId.ToString() == BattleSelectedModel.Get().UseBoostItemList);
		Assert.Equal(11, battle.questStepId);
		Assert.Equal(party.partyUnit.Where(u => u.unitDataId != 0).Select(u => u.unitDataId).OrderBy(id => id), battle.partyUnit.Skip(1).Select(u => u.unitDataId).OrderBy(id => id));
		Assert.Equal(0, battle.partyUnit[0].unitDataId); // the client counts battle slots from 1
		Assert.Equal(stamina - 5, ReadUser().stamina);
		Assert.Equal(boost.num - 1, TestGame.Call<BoostItemInfoRes>(done => MsgPackDataAPI.CreateConnection("/item_list/boost_item_info", done)).boostItemInfoData.boostItemInfoData.First(b => b.boostItemMstId == boost.boostItemMstId).num);
	}

	[Fact]
	public void BattleResultRaisesExpAndPartnerCanBeAsked()
	{
		FriendListRes friends = Friends();
		int[] known = Uids(friends.friendList).Concat(Uids(friends.applyFriendList)).Concat(Uids(friends.applyingFriendList)).ToArray();
		UserDataModel before = ReadUser();
		BattleEffectModel effect = null;
		BattlePartnerModel battlePartner = null;
		OnErrorModel refused = null;
		PartnerDataModel partner = Battle(p => !known.Contains(p.userData.uid), () => {
			BattleDataModel battle = TestGame.Model<BattleDataModel>();
			BattleResultModel result = ScriptableObject.CreateInstance<BattleResultModel>();
			result.battleId = battle.battleId;
			result.questId = battle.questId;
			result.questStepId = battle.questStepId;
			result.partyDataId = battle.partyDataId;
			result.win = true;
			result.combo = 12;
			result.clearTime = 30;
			result.fever = 2;
			result.enemySubjugation = 4;
			ShowResult(result);
			effect = TestGame.Model<BattleEffectModel>();
			battlePartner = TestGame.Model<BattlePartnerModel>();

			// The same result sent again is refused; the result page finds the error kept for it.
			Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>();
			ShowResult(result);
			refused = TestGame.Model<OnErrorModel>();
			Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>();
		});
		Assert.Equal("S", effect.scoreRank);
		Assert.False(refused.header.IsSuccess());
		UserDataModel after = ReadUser();
		Assert.Equal(before.exp + effect.playerGainExp, after.exp);
		Assert.Equal(effect.playerAfter.level, after.level);
		Assert.Equal("S", TestGame.Model<QuestDataModel[]>().SelectMany(q => q.steps).First(s => s.questStepId == 11).stepRank);

		// The result page's friend apply step offers the partner and sends its request.
		Assert.Equal(partner.userData.uid, battlePartner.userData.uid);
		Assert.True(TestGame.Call<EmptyRes>(done => MsgPackDataAPI.CreateConnection("/friend/apply_friend?friend_uid=" + battlePartner.userData.uid, done)).header.IsSuccess());
		Assert.Contains(partner.userData.uid, Uids(Friends().applyingFriendList));
	}

	[Fact]
	public void JointPartnersChosenStartJointBattle()
	{
		TestGame.Start();
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		bsm.battleType = BattleType.Joint;
		bsm.jointQuestId = 1;
		bsm.IsPendingBattle = false;
		TestGame.Switch("events/event_quest_partner_select_page", new EventQuestPartnerSelectPagePretask());
		JointPartnerPartyDataModel[] offered = TestGame.Model<JointPartnerPartyDataModel[]>();
		// The partner page's SetPartner fills the two slots; the confirm page's Go starts the battle.
		bsm.jointPartnerParty1 = offered[0];
		bsm.jointPartnerParty2 = offered[1];
		int keys = ReadUser().gateKey;
		TestGame.Switch("battle_page", new BattlePreTask());

		BattleDataModel battle = TestGame.Model<BattleDataModel>();
		Assert.Equal((int)BattleType.Joint, battle.battleType);
		Assert.Equal(new[] { offered[0].partyList[0].partyUnit[0].unitDataId, offered[1].partyList[0].partyUnit[0].unitDataId }, battle.friendParty.Select(f => f.friendUnit[1].unitDataId));
		Assert.Equal(keys - 1, ReadUser().gateKey);
	}

	[Fact]
	public void JointPartyEditSavesParty()
	{
		TestGame.Switch("joint_party_edit_page", new JointPartyEditPagePretask(1));
		JointPartyModel party = TestGame.Model<JointPartyModel[]>()[0];
		int[] owned = TestGame.Call<UnitListRes>(done => MsgPackDataAPI.CreateConnection("/unit/get_unit_list", done)).unitList.unitList.Select(u => u.unitDataId).ToArray();
		int[] chosen = owned.Except(party.partyUnit.Select(u => u.unitDataId)).Take(2).ToArray();

		// The page's SaveParty: four slots in order, the empty ones with no unit.
		PartyModel save = ScriptableObject.CreateInstance<PartyModel>();
		save.partyDataId = party.partyDataId;
		save.partyName = "Party0";
		save.partyUnit = Enumerable.Range(0, 4).Select(i => new PartyUnitModel { unitDataId = i < chosen.Length ? chosen[i] : 0, unitOrder = i }).ToArray();
		TestGame.Call<JointPartyRes>(done => MsgPackDataAPI.CreatePostConnection("/party/saveJointParties", new SavePartiesReq(new[] { save }), done));

		JointPartyModel read = TestGame.Call<JointPartyRes>(done => MsgPackDataAPI.CreateConnection("/party/edit_joint_parties", done)).partyList.First(p => p.partyDataId == party.partyDataId);
		Assert.Equal(chosen, read.partyUnit.Where(u => u.unitDataId != 0).Select(u => u.unitDataId));
	}

	[Fact]
	public void BattleWithoutStaminaIsRefused()
	{
		TestGame.Start();
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		bsm.battleType = BattleType.Normal;
		bsm.questId = 1;
		bsm.questStepId = 11;
		bsm.partyDataId = TestGame.Call<PartyRes>(done => MsgPackDataAPI.CreateConnection("/battle/get_parties", done)).partyList.First(p => p.partyUnit.Any(u => u.unitDataId != 0)).partyDataId;
		bsm.IsPendingBattle = false;
		UserDataModel user = TestGame.Server.User;
		int stamina = user.stamina;
		user.stamina = 0;
		try {
			// The party page's start check: a refusal turns its start button back on.
			MsgPackDataHeader refused = null;
			GroupConnectionTask check = new GroupConnectionTask();
			BattleCanPlayBattleRequest request = check.AddRequest<BattleCanPlayBattleRequest>(null, false);
			request.SetIds(bsm.questId, bsm.questStepId, bsm.partyDataId);
			request.SetOnError(header => refused = header);
			check.Enqueue(PageSwitchManager.Effect.InPageLoading);
			Assert.True(TestGame.Run(() => refused != null));

			// The battle's pretask keeps the refusal for the battle page and stores no battle.
			Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>();
			TestGame.Switch("battle_page", new BattlePreTask());
			Assert.Null(TestGame.Model<BattleDataModel>());
			Assert.Equal(refused.status, TestGame.Model<OnErrorModel>().header.status);
		} finally {
			user.stamina = stamina;
		}
	}
}
