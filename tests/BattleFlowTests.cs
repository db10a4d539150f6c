using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BattleFlowTests
{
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
		bsm.questStepId = 1;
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

	[Fact]
	public void PartnerAndPartyChoiceFetchBattleData()
	{
		int stamina = TestGame.ReadUser().stamina;
		PartyModel party = null;
		BattleDataModel battle = null;
		PartnerDataModel partner = Battle(p => true, () => {
			party = TestGame.Model<PartyModel[]>().First(p => p.partyDataId == BattleSelectedModel.Get().partyDataId);
			battle = TestGame.Model<BattleDataModel>();
		});
		Assert.Contains(party.partyUnit, u => u.isPartnerUnit == 1 && u.unitDataId == partner.leaderUnit.unitDataId);
		BoostItemInfoData boost = TestGame.Model<BoostItemInfoDataModel>().boostItemInfoData.First(b => b.boostItemMstId.ToString() == BattleSelectedModel.Get().UseBoostItemList);
		Assert.Equal(1, battle.questStepId);
		Assert.Equal(party.partyUnit.Where(u => u.unitDataId != 0).Select(u => u.unitDataId).OrderBy(id => id), battle.partyUnit.Skip(1).Select(u => u.unitDataId).OrderBy(id => id));
		Assert.Equal(0, battle.partyUnit[0].unitDataId); // the client counts battle slots from 1
		Assert.Equal(stamina - 5, TestGame.ReadUser().stamina);
		Assert.Equal(boost.num - 1, TestGame.Call<BoostItemInfoRes>(done => MsgPackDataAPI.CreateConnection("/item_list/boost_item_info", done)).boostItemInfoData.boostItemInfoData.First(b => b.boostItemMstId == boost.boostItemMstId).num);
	}

	[Fact]
	public void BattleResultRaisesExpAndPartnerCanBeAsked()
	{
		FriendListRes friends = Friends();
		int[] known = Uids(friends.friendList).Concat(Uids(friends.applyFriendList)).Concat(Uids(friends.applyingFriendList)).ToArray();
		UserDataModel before = TestGame.ReadUser();
		BattleEffectModel effect = null;
		BattlePartnerModel battlePartner = null;
		OnErrorModel refused = null;
		QuestResultPentagramController pentagram = null;
		QuestResultPlayerExpController exp = null;
		QuestResultDropItemController drops = null;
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
			// The one drop picked up in the battle, as BattleEndData lists it.
			GetItemModel picked = ScriptableObject.CreateInstance<GetItemModel>();
			picked.dropItemMstId = battle.wave[0].enemy[0].dropItem[0].dropItemMstId;
			result.getItem = new[] { picked };
			TestGame.ShowResult(result);
			effect = TestGame.Model<BattleEffectModel>();
			battlePartner = TestGame.Model<BattlePartnerModel>();

			// The result page shows its pentagram, exp and drop steps, tapped through, then leaves for the story's next lines.
			pentagram = TestGame.Prefab<QuestResultPentagramController>(s => s.panelTween = s.gameObject.AddComponent<TweenScale>(), wake: false);
			exp = TestGame.Prefab<QuestResultPlayerExpController>(s => s.panelTween = s.gameObject.AddComponent<TweenScale>(), wake: false);
			drops = TestGame.Prefab<QuestResultDropItemController>(s => {
				s.panelTween = s.gameObject.AddComponent<TweenScale>();
				TestGame.Fill(TestGame.Fill(s.dropItemBase.AddComponent<DropItemBaseController>()).itemIcon.AddComponent<ItemIconController>());
			}, wake: false);
			TestGame.ResultPage(pentagram, exp, drops);
			Assert.Equal(BattleSelectedModel.ConversationState.After, BattleSelectedModel.Get().conversationState);

			// The same result sent again is refused; the result page finds the error kept for it.
			TestGame.ShowResult(result);
			refused = TestGame.Model<OnErrorModel>();
			Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>();
		});
		Assert.Equal("S", effect.scoreRank);
		Assert.False(refused.header.IsSuccess());
		// The leader's attribute gains the exp of the enemies beaten.
		PentagramEffectModel gained = effect.pentagramEffect;
		Assert.Contains(gained.gainAttributeExp.ToString(), pentagram.contentLabel.text);
		Assert.Equal(gained.pentagramAttribute[gained.leaderUnitAttribute - 1].attributeLevel.ToString(), pentagram.attributeLevelLabel[gained.leaderUnitAttribute - 1].text);
		// The exp boost chosen on the party page adds half again to the player's and each unit's exp.
		Assert.Equal("+" + effect.playerGainExpBoost, exp.BoostBonusLabel.text);
		Assert.Equal(effect.playerGainExp / 2, effect.playerGainExpBoost);
		Assert.All(effect.unitEffect, u => Assert.Equal(u.unitGainExp / 2, u.unitGainExpBoost));
		// Only the drop picked up is won.
		Assert.Equal("宝箱 × 1", drops.itemCountLabel.text);
		UserDataModel after = TestGame.ReadUser();
		Assert.Equal(before.exp + effect.playerGainExp + effect.playerGainExpBoost, after.exp);
		Assert.Equal(effect.playerAfter.level, after.level);
		Assert.Equal("S", TestGame.Model<QuestDataModel[]>().First(q => q.questId == 1).steps.First(s => s.questStepId == 1).stepRank);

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
		int keys = TestGame.ReadUser().gateKey;
		TestGame.Switch("battle_page", new BattlePreTask());

		BattleDataModel battle = TestGame.Model<BattleDataModel>();
		Assert.Equal((int)BattleType.Joint, battle.battleType);
		Assert.Equal(new[] { offered[0].partyList[0].partyUnit[0].unitDataId, offered[1].partyList[0].partyUnit[0].unitDataId }, battle.friendParty.Select(f => f.friendUnit[1].unitDataId));
		Assert.Equal(keys - 1, TestGame.ReadUser().gateKey);

		// The run ends where the party falls: its result, kept by the lose handler, carries the distance, which the joint quest's page
		// (where the result page returns) counts.
		int before = TestGame.Call<JointQuestListRes>(done => MsgPackDataAPI.CreateConnection("/joint/get_joint_quest", done)).jointQuestList[0].userDistance;
		BattleResultModel result = ScriptableObject.CreateInstance<BattleResultModel>();
		result.battleId = battle.battleId;
		result.jointQuestId = battle.jointQuestId;
		result.jointDistance = 120;
		TestGame.ShowResult(result);
		Assert.Equal(120, TestGame.Model<BattleEffectModel>().distance);
		Singleton<DataBase>.Instance.DeleteModel<JointQuestDataModel[]>();
		TestGame.ResultPage();
		Assert.Equal(before + 120, TestGame.Model<JointQuestDataModel[]>()[0].userDistance);
	}

	[Fact]
	public void DailyWinsClearItsDifficultiesAndTheLastBringsItsClearReward()
	{
		// The daily quest chosen on the event top; each difficulty still open is fought from its detail page and won.
		TestGame.Switch("events/event_quest_top_page", new EventQuestTopPagePretask());
		DayQuestDataModel daily = TestGame.Model<DayQuestDataModel[]>()[0];
		DayQuestDifficultyModel[] open = daily.difficulties.Where(d => d.status != DayQuestDifficultyModel.STATUS_CLEARED).ToArray();
		Assert.NotEmpty(open);
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		bsm.battleType = BattleType.DAILY;
		bsm.questId = daily.dayQuestId;
		bsm.partyDataId = TestGame.PartyWithUnits();
		bsm.UseBoostItemList = string.Empty;
		bsm.IsPendingBattle = false;
		foreach (DayQuestDifficultyModel d in open) {
			bsm.questStepId = d.dayQuestDifficulty;
			BattleDataModel battle = TestGame.StartBattle();
			BattleResultModel result = ScriptableObject.CreateInstance<BattleResultModel>();
			result.battleId = battle.battleId;
			result.dayQuestId = battle.dayQuestId;
			result.dayQuestDifficulty = battle.dayQuestDifficulty;
			result.win = true;
			TestGame.ShowResult(result);
			// The win that clears the last open difficulty brings the quest's clear reward, for the event top to show.
			BattleEffectModel effect = TestGame.Model<BattleEffectModel>();
			Assert.Equal(d == open.Last() ? RewardKind.Quest : RewardKind.None, effect.rewardKind);
			Assert.Equal(d == open.Last() ? daily.clearCompReward.itemId : 0, effect.clearCompReward == null ? 0 : effect.clearCompReward.itemId);
		}

		// The result page returns to the event top, where the quest shows cleared.
		Singleton<DataBase>.Instance.DeleteModel<DayQuestDataModel[]>();
		TestGame.ResultPage();
		Assert.All(TestGame.Model<DayQuestDataModel[]>()[0].difficulties, d => Assert.Equal(DayQuestDifficultyModel.STATUS_CLEARED, d.status));
	}

	[Fact]
	public void JointPartyEditSavesParty()
	{
		TestGame.Switch("joint_party_edit_page", new JointPartyEditPagePretask(1));
		JointPartyModel party = TestGame.Model<JointPartyModel[]>()[0];
		int[] owned = TestGame.Units().Select(u => u.unitDataId).ToArray();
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
		bsm.questStepId = 1;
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
