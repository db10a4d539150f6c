using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BattleFlowTests
{
	static FriendListRes Friends() => TestGame.Call<FriendListRes>(done => MsgPackDataAPI.CreateConnection("/friend/getList", done));

	static int[] Uids(FriendDataModel[] list) => list.Select(f => f.userData.uid).ToArray();

	// Quest 1 step 1 (played before) as the quest selection page stores it, the partner and party pages with their pretasks, the
	// party page's boost item and start buttons, the battle scene with the battle's own pretask, and the way back to the quest selection.
	static PartnerDataModel Battle(Func<PartnerDataModel, bool> pick, Action inBattle)
	{
		TestGame.Start();
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		bsm.battleType = BattleType.Normal;
		bsm.questId = 1;
		bsm.questStepId = 1;
		bsm.questStepStatus = 2;
		bsm.areaId = 1;
		bsm.IsPendingBattle = false;
		PartnerDataModel partner = TestGame.ChoosePartner(pick);
		Assert.Equal(partner.userData.uid, PartyRuntimeModel.Get().Uid);
		PartySelectPageController page = TestGame.PartySelectPage();
		TestGame.Click(page.UseItemGrid.GetComponentsInChildren<PartySelectBoostItemBaseController>().First(b => b.IsSetBoostItemInfoData() && b.isEnable).gameObject);
		TestGame.Click(page.StartButton);
		try {
			Assert.True(TestGame.Run(() => GameObject.Find("battle_scene") != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
			inBattle();
		} finally {
			PageSwitchUtility.ReturnFromBattleScene();
			Assert.True(TestGame.Run(() => GameObject.Find("main_scene") != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
			TestGame.DropPartner();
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
		// One exp short of the next level, so that the win ranks the player up.
		TestGame.Server.User.exp = TestGame.Server.User.playerParameterMst.nextExp - 1;
		UserDataModel before = TestGame.ReadUser();
		BattleEffectModel effect = null;
		BattlePartnerModel battlePartner = null;
		OnErrorModel refused = null;
		QuestResultPentagramController pentagram = null;
		QuestResultPlayerExpController exp = null;
		QuestResultRankUpController rankUp = null;
		QuestResultUnitExpController unitExp = null;
		QuestResultDropItemController drops = null;
		QuestResultFriendApllyController friend = null;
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

			// The result page's friend apply step offers the partner; its OK (once the partner's icon is in) sends the request, and
			// the step shows it was sent; its back button goes on.
			bool next = false;
			friend = TestGame.Prefab<QuestResultFriendApllyController>(s => {
				s.resultPageController = TestGame.Prefab<QuestResultPageController>(wake: false);
				s.resultPageController.NGUICamera.AddComponent<UICamera>();
				s.GoNext = () => next = true;
				TestGame.UnitCard(s.UnitBase);
				s.ResultPopupPanel.SetActive(false);
			});
			TestGame.Click(friend.ConfirmOKButton);
			Assert.True(TestGame.Run(() => {
				if (friend.ConfirmOKButton.GetComponent<BoxCollider>().enabled) friend.ConfirmOKButton.SendMessage("OnClick");
				return friend.ResultPopupPanel.activeSelf;
			}));
			TestGame.Click(friend.ResultBackButton);
			Assert.True(next);

			// The result page shows its pentagram, exp, rank up, unit exp and drop steps, tapped through, then leaves for the story's next lines.
			pentagram = TestGame.Prefab<QuestResultPentagramController>(s => s.panelTween = s.gameObject.AddComponent<TweenScale>(), wake: false);
			exp = TestGame.Prefab<QuestResultPlayerExpController>(s => s.panelTween = s.gameObject.AddComponent<TweenScale>(), wake: false);
			rankUp = TestGame.Prefab<QuestResultRankUpController>(s => s.upValueColor = Color.red, wake: false);
			unitExp = TestGame.Prefab<QuestResultUnitExpController>(s => {
				s.panelTween = s.gameObject.AddComponent<TweenScale>();
				TestGame.Fill(s.unitPrefab.AddComponent<QuestResultUnitController>());
			}, wake: false);
			drops = TestGame.Prefab<QuestResultDropItemController>(s => {
				s.panelTween = s.gameObject.AddComponent<TweenScale>();
				TestGame.Fill(TestGame.Fill(s.dropItemBase.AddComponent<DropItemBaseController>()).itemIcon.AddComponent<ItemIconController>());
			}, wake: false);
			TestGame.ResultPage(pentagram, exp, rankUp, unitExp, drops);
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
		// The rank up step shows the level gained; the unit exp step the units' exp and its boost.
		Assert.Equal(new[] { before.level, before.level + 1 }.Select(l => l.ToString()), new[] { rankUp.rankLabel.text, rankUp.rankNewLabel.text });
		Assert.Equal(Color.red, rankUp.rankNewLabel.color);
		Assert.Equal(new[] { effect.unitEffect.Max(u => u.unitGainExp), effect.unitEffect.Max(u => u.unitGainExpBoost) }.Select(e => e.ToString()), new[] { unitExp.unitExpLabel.text, unitExp.BoostBonusLabel.text });
		Assert.Equal("S", TestGame.Model<QuestDataModel[]>().First(q => q.questId == 1).steps.First(s => s.questStepId == 1).stepRank);

		// The friend apply step offered the partner, and its request was sent.
		Assert.Equal(partner.userData.uid, battlePartner.userData.uid);
		Assert.Equal("申請完了", friend.ResultTitle.text);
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
		bsm.jointPartnerParty1 = bsm.jointPartnerParty2 = null;
		TestGame.Switch("events/event_quest_partner_select_page", new EventQuestPartnerSelectPagePretask());
		JointPartnerPartyDataModel[] offered = TestGame.Model<JointPartnerPartyDataModel[]>();
		// The partner page as its prefab holds it: a row for each party offered; a row and the popup's OK choose it, the second
		// opens the confirm popup, whose OK starts the battle.
		EventQuestPartnerSelectPageController page = TestGame.Prefab<EventQuestPartnerSelectPageController>(p => {
			TestGame.Child(TestGame.Fill(p.PartnerSelectBase.AddComponent<JointFriendSelectBaseController>()).gameObject, "Unit");
			foreach (GameObject unit in new[] { p.SelectPartyUnitBase, p.ConfirmPartyUnitBase }) TestGame.UnitCard(TestGame.Fill(unit.AddComponent<JointQuestPartnerPartyUnitBaseController>()).unitBase);
			foreach (GameObject grid in new[] { p.SelectPartyUnitContainer, p.ConfirmParty1UnitContainer, p.ConfirmParty2UnitContainer }) grid.AddComponent<UIGrid>();
			foreach (GameObject template in new[] { p.PartnerSelectBase, p.SelectPartyUnitBase, p.ConfirmPartyUnitBase }) template.SetActive(false);
		});
		foreach (JointPartnerPartyDataModel party in offered.Take(2)) {
			TestGame.Click(page.GridPartnerList.GetComponentsInChildren<JointFriendSelectBaseController>().First(r => r.model == party).gameObject);
			Assert.True(TestGame.Run(() => {
				if (page.SelectPartyPopup.activeSelf && page.SelectPartyPopupOkBtn.GetComponent<UICustomButtonMessage>() != null) page.SelectPartyPopupOkBtn.SendMessage("OnClick");
				return !page.SelectPartyPopup.activeSelf;
			}));
		}
		Assert.Same(offered[0], bsm.jointPartnerParty1);
		Assert.Same(offered[1], bsm.jointPartnerParty2);
		Assert.True(page.ConfirmPartyPopup.activeSelf);
		int keys = TestGame.ReadUser().gateKey;
		int before = TestGame.Call<JointQuestListRes>(done => MsgPackDataAPI.CreateConnection("/joint/get_joint_quest", done)).jointQuestList[0].userDistance;
		TestGame.Click(page.ConfirmPartyPopupOkBtn);
		Assert.True(TestGame.Run(() => GameObject.Find("battle_scene") != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));

		BattleDataModel battle = TestGame.Model<BattleDataModel>();
		Assert.Equal((int)BattleType.Joint, battle.battleType);
		Assert.Equal(new[] { offered[0].partyList[0].partyUnit[0].unitDataId, offered[1].partyList[0].partyUnit[0].unitDataId }, battle.friendParty.Select(f => f.friendUnit[1].unitDataId));
		Assert.Equal(keys - 1, TestGame.Server.User.gateKey);

		// The run ends where the party falls: its result, kept by the lose handler, carries the distance, which the joint quest's page
		// (where the result page returns) counts.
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

	// The joint party edit page's prefab: its one party, whose grid of four slots is the page's grid (each a frame controller with its
	// status, a change button, the unit's holder and this page's leader frame name); its leader change button.
	static void JointPartyEditPrefab(JointPartyEditPageController page)
	{
		page.Panel.AddComponent<SelectorPanel>();
		page.Parties = new[] { TestGame.Child(page.gameObject, "Party_1") };
		GameObject grid = TestGame.Child(page.Parties[0], "Units", typeof(UIGrid));
		page.Grid = grid.GetComponent<UIGrid>();
		page.LeaderChangeButton[0].tag = "LeaderChangeButton";
		for (int k = 1; k <= 4; k++) {
			GameObject frame = TestGame.Child(grid, "Unit_" + k + "/Unit_Sprite_BG", typeof(BoxCollider));
			TestGame.Child(frame, "Unit");
			TestGame.PartySlot(frame);
			frame.GetComponent<PartySelectBaseController>().LeaderBG = "bg_leader";
		}
	}

	[Fact]
	public void JointPartyEditSavesParty()
	{
		TestGame.Switch("joint_party_edit_page", new JointPartyEditPagePretask(1));
		JointPartyModel party = TestGame.Model<JointPartyModel[]>()[0];
		int slot = Enumerable.Range(0, 4).Last(i => party.partyUnit[i].isPartnerUnit == 0 && party.partyUnit[i].isLeaderUnit == 0);
		int[] before = party.partyUnit.Take(4).Select(m => m.unitDataId).ToArray();
		UnitSimpleModel pick = TestGame.Units().First(u => party.partyUnit.All(m => m.unitDataId != u.unitDataId));
		JointPartyEditPageController page = TestGame.Prefab<JointPartyEditPageController>(JointPartyEditPrefab);
		PartySelectBaseController frame = page.Parties[0].transform.GetChild(0).GetChild(slot).GetChild(0).GetComponent<PartySelectBaseController>();

		// The leader change button offers the other units; the one tapped becomes the leader in the old one's place.
		PartySelectBaseController leader = page.Grid.GetComponentsInChildren<PartySelectBaseController>().Single(c => c.model.isLeaderUnit == 1);
		PartySelectBaseController other = page.Grid.GetComponentsInChildren<PartySelectBaseController>().First(c => c.model.unitMstId > 0 && c.model.isLeaderUnit == 0 && c.model.isPartnerUnit == 0);
		TestGame.Click(page.LeaderChangeButton[0]);
		TestGame.Click(other.transform.parent.gameObject);
		Assert.Equal(1, other.model.isLeaderUnit);
		Assert.Equal(0, leader.model.isLeaderUnit);

		// The slot's change button opens the unit list, whose unit button brings the unit back to this page (edit mode 3) into the slot.
		TestGame.Click(frame.ChangeUnit.transform.GetChild(0).gameObject);
		Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "party_card_selection_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		page.gameObject.SetActive(false);	// suspended by the switch
		UnitBaseController card = TestGame.Prefab<UnitBaseController>(wake: false);
		card.UnitModel = pick;
		GameObject list = new GameObject("party_card_selection_page");
		list.SetActive(false);
		list.AddComponent<UnitTopPageController>().OnUnitButtonClicked(card.gameObject);
		Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "joint_party_edit_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		page.gameObject.SetActive(true);
		Assert.Equal(pick.unitDataId, frame.model.unitDataId);

		// The decision button saves the party; a later read shows the unit in its slot and the others kept.
		JointPartyModel[] shown = TestGame.Model<JointPartyModel[]>();
		TestGame.Click(page.DecisionButton);
		Assert.True(TestGame.Run(() => TestGame.Model<JointPartyModel[]>() != shown));
		JointPartyModel read = TestGame.Call<JointPartyRes>(done => MsgPackDataAPI.CreateConnection("/party/edit_joint_parties", done)).partyList.First(p => p.partyDataId == party.partyDataId);
		Assert.Equal(before.Select((id, i) => i == slot ? pick.unitDataId : id), read.partyUnit.Take(4).Select(m => m.unitDataId));
		Object.Destroy(page.gameObject);
		Object.Destroy(list);
		Object.Destroy(card.gameObject);
	}

	[Fact]
	public void BattleWithoutStaminaIsRefused()
	{
		TestGame.Start();
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		bsm.battleType = BattleType.Normal;
		bsm.questId = 1;
		bsm.questStepId = 1;
		bsm.questStepStatus = 2;
		bsm.IsPendingBattle = false;
		TestGame.ChoosePartner(p => true);
		PartySelectPageController page = TestGame.PartySelectPage();
		UserDataModel user = TestGame.Server.User;
		int stamina = user.stamina;
		user.stamina = 0;
		try {
			// The party page's start check is refused: its refusal handler turns the start button back on, and no battle starts.
			TestGame.Click(page.StartButton);
			bool off = false;
			Assert.True(TestGame.Run(() => {
				off |= !page.StartButton.GetComponent<UIButton>().enabled;
				return off && page.StartButton.GetComponent<UIButton>().enabled;
			}));
			Assert.True(TestGame.Run(() => !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
			Assert.Null(GameObject.Find("battle_scene"));

			// The battle's pretask keeps the refusal for the battle page and stores no battle.
			Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>();
			TestGame.Switch("battle_page", new BattlePreTask());
			Assert.Null(TestGame.Model<BattleDataModel>());
			Assert.Equal(GameServer.STATUS_NOT_ENOUGH_STONE, TestGame.Model<OnErrorModel>().header.status);
		} finally {
			user.stamina = stamina;
			Object.Destroy(page.gameObject);
			TestGame.DropPartner();
		}
	}
}
