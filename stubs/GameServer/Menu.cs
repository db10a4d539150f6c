// Stands in for the game's server (not rebuilt): the menu's invitation campaign, credits and story replays.
using System;
using System.Linq;

public partial class GameServer
{
	InviteReceivedRewardModel[] inviteRewards = new InviteReceivedRewardModel[0];

	// The campaign runs for this app version on; its period is shown on the invitation page.
	InviteConfigModel InviteConfig() => new InviteConfigModel {
		dpstart = DateTime.Today.AddDays(-1).ToString("yyyy/MM/dd"), dpend = DateTime.Today.AddDays(30).ToString("yyyy/MM/dd"), inviteMaxCount = 5,
		message = "Play with me! My invitation id is %invite_id%.", pageInfo = "Invite friends and get summon stones.", validVersion = new InviteValidVersionModel { android = "1.8.0" }
	};

	void SeedMenu()
	{
		provided["MenuDataModel"] = () => new MenuDataModel { inviteEnabled = true, inviteConfig = InviteConfig() };
		provided["InviteDataModel"] = () => new InviteDataModel { inviteConfig = InviteConfig(), inviteId = user.uid.ToString(), inviteCount = 0, receivedReward = inviteRewards };
		provided["CreditDataModel"] = () => Deep(new CreditDataModel { positionsList = new[] { "Producer", "Programming" }, projectManager = new[] { "Staff A" }, direction = new[] { "Staff B" } }, 0);
		provided["CopyrightsDataModel"] = () => new CopyrightsDataModel { list = new[] { "Music" }, transform = new[] { "0" }, contents = new[] { "(C) Staff C" } };
	}

	// An entered invitation's stones go to the present box and are listed as received.
	void GiveInviteReward()
	{
		presents.Add(new PresentDataModel { presentDataId = ++nextId, categoryId = ItemIconUtility.CATEGORY_PURCASE_MONEY, num = 5, message = "Invitation", detail = new PresentDetailModel { img = "item_summonblock", name = "Summon stone" } });
		inviteRewards = new[] { new InviteReceivedRewardModel { reward = new[] { new InviteRewardItemModel { name = "Summon stone", num = 5, txt = "個" } } } };
	}

	// One chapter of the story quests; a quest with all steps cleared can be replayed.
	object[] FlashBack(Call c) => One(new ChapterListModel { chapterHierarchyList = new[] { new ChapterHierarchyModel {
		stories = quests.Select(q => new StoryMstModel { questId = q.questId, questName = q.questName, title = q.areaName, subtitle = "Story " + q.questId, questType = 1, questStatus = q.steps.All(s => s.stepStatus == 3) ? 3 : 1 }).ToArray()
	} } });

	object[] QuestSerifs(Call c)
	{
		QuestDataModel q = quests.FirstOrDefault(x => x.questId == c.Int("quest_id")) ?? throw new Fail(STATUS_BAD, "no quest " + c.Query["quest_id"]);
		return One(new SerifListModel { serifList = Enumerable.Range(1, 3).Select(i => Deep(new SerifDetailModel {
			serifId = q.questId, serifOrder = i, serifGoto = i == 3 ? -1 : i + 1, speaker = "Unit101", serif = q.questName + ", line " + i, fontSize = 24,
			backgroundImg = "bg_" + q.questId, bgm = "bgm_story", charaLeftImg = "unit_101", charaLeftFaceImg = "unit_101_face", charaLeftStatus = 1
		}, 0)).ToArray() });
	}
}
