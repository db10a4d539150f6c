// Stands in for the game's server (not rebuilt): the menu's invitation campaign, credits, story replays and tutorial conversations.
using System;
using System.Collections.Generic;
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
		provided["InviteDataModel"] = () => new InviteDataModel { inviteConfig = InviteConfig(), inviteId = user.inviteId, inviteCount = 0, receivedReward = inviteRewards };
		provided["CreditDataModel"] = () => FillBlanks(new CreditDataModel { positionsList = new[] { "Producer", "Programming" }, projectManager = new[] { "Staff A" }, direction = new[] { "Staff B" } }, 0);
		provided["CopyrightsDataModel"] = () => new CopyrightsDataModel { list = new[] { "Music" }, transform = new[] { "0" }, contents = new[] { "(C) Staff C" } };
	}

	// An entered invitation's stones go to the present box and are listed as received.
	void GiveInviteReward()
	{
		presents.Add(new PresentDataModel { presentDataId = ++nextId, categoryId = ItemIconUtility.CATEGORY_PURCASE_MONEY, num = 5, message = "Invitation", detail = new PresentDetailModel { img = "item_summonblock", name = "Summon stone" } });
		inviteRewards = new[] { new InviteReceivedRewardModel { reward = new[] { new InviteRewardItemModel { name = "Summon stone", num = 5, txt = "個" } } } };
	}

	// Where each tutorial conversation's blocks end (serifGoto -1): on the line before each range TutorialManager.GetTutorialConversationInfo
	// starts and on the last line, but not where the conversation page moves on by itself (at 44 and 97 to the area page, 156 back to
	// the fourth battle, 10032's 15 to the pentagram); and where a map's conversation gives the map back for the tap that goes on with it
	// (after 44, 66, 100 and 141: the page's ends below 45, 67, 101 and 142).
	static readonly Dictionary<int, int[]> TutorialSerifEnds = new Dictionary<int, int[]> {
		{ 1, new[] { 17, 25, 44, 62, 66, 100, 126, 141, 147, 169, 171, 172, 173, 174, 179, 185, 193 } }, { 10002, new[] { 7, 12 } }, { 10003, new[] { 12 } }, { 10004, new[] { 37 } },
		{ 10005, new[] { 9 } }, { 10006, new[] { 9 } }, { 10007, new[] { 3 } }, { 10008, new[] { 2 } }, { 10009, new[] { 3 } }, { 10010, new[] { 4 } }, { 10011, new[] { 14 } },
		{ 10012, new[] { 13 } }, { 10013, new[] { 3 } }, { 10014, new[] { 3 } }, { 10015, new[] { 3 } }, { 10016, new[] { 30 } }, { 10017, new[] { 13 } }, { 10018, new[] { 5 } },
		{ 10019, new[] { 2 } }, { 10020, new[] { 2 } }, { 10021, new[] { 6 } }, { 10022, new[] { 12 } }, { 10023, new[] { 11 } }, { 10024, new[] { 10 } }, { 10025, new[] { 2 } },
		{ 10026, new[] { 4 } }, { 10027, new[] { 28 } }, { 10028, new[] { 6 } }, { 10029, new[] { 5 } }, { 10030, new[] { 7 } }, { 10031, new[] { 4 } }, { 10032, new[] { 44, 85 } }
	};

	// A tutorial conversation: each line goes on to the next, -1 ends a block (TutorialSerifEnds); one not listed there has 50 lines.
	static SerifListModel TutorialSerifs(int id)
	{
		int[] ends;
		if (!TutorialSerifEnds.TryGetValue(id, out ends)) ends = new[] { 50 };
		return new SerifListModel { serifList = Enumerable.Range(1, ends.Max()).Select(o => new SerifDetailModel { serifId = id, serifOrder = o, serifGoto = ends.Contains(o) ? -1 : o + 1, speaker = "Luu", serif = "Line " + o }).ToArray() };
	}

	// The tutorial's story stages (the sixth battle's, 18-19, then TutorialManager's StepX_Y statuses): each stage's first step with the
	// conversation told before a new story step while the saved step is in the stage (24-26 is saved as 25 by the map guide before it; 20,
	// the map guide's, 41, the materia guide, and 65 on have none),
	// and the conversation told after a story battle by the step its win saved (TutorialManager.GetTutorialConversationInfo's ids).
	static readonly int[][] TutorialStoryBefore = {
		new[] { 18, 10001 }, new[] { 20, 0 }, new[] { 22, 10003 }, new[] { 24, 10005 }, new[] { 27, 10007 }, new[] { 30, 10009 }, new[] { 33, 10011 }, new[] { 35, 10013 }, new[] { 38, 10015 }, new[] { 41, 0 },
		new[] { 42, 10017 }, new[] { 45, 10019 }, new[] { 48, 10021 }, new[] { 51, 10023 }, new[] { 53, 10025 }, new[] { 56, 10027 }, new[] { 59, 10029 }, new[] { 62, 10031 }, new[] { 65, 0 }
	};
	static readonly Dictionary<int, int> TutorialStoryAfter = new Dictionary<int, int> {
		{ 20, 10002 }, { 24, 10004 }, { 27, 10006 }, { 30, 10008 }, { 33, 10010 }, { 35, 10012 }, { 38, 10014 }, { 41, 10016 }, { 45, 10018 }, { 48, 10020 }, { 51, 10022 },
		{ 53, 10024 }, { 56, 10026 }, { 59, 10028 }, { 62, 10030 }, { 65, 10032 }
	};
	// The saved step at which the last conversation before a story battle was told: one after the battle is told only once its win moved it.
	int tutorialStoryStep;

	// In the tutorial, a new story step's conversation before its battle (asked by the party page, position 1) or after it (asked by the
	// result page, position 2) is its stage's; null where there is none.
	SerifListModel TutorialStory(Call c)
	{
		int step = user.tutorialStep, id;
		if (step > 66) return null;
		if (c.Int("quest_self_position") == (int)SerifPosition.LEFT) {
			id = TutorialStoryBefore.LastOrDefault(s => s[0] <= step)?[1] ?? 0;
			if (id == 0) return null;
			tutorialStoryStep = step;
			return TutorialSerifs(id);
		}
		return step != tutorialStoryStep && TutorialStoryAfter.TryGetValue(step, out id) ? TutorialSerifs(id) : null;
	}

	// One chapter of the story quests; a quest with all steps cleared can be replayed.
	object[] FlashBack(Call c) => One(new ChapterListModel { chapterHierarchyList = new[] { new ChapterHierarchyModel { stories = quests.Select(Story).ToArray() } } });

	// A story quest's title, as the story list and the conversation's title card show it.
	static StoryMstModel Story(QuestDataModel q) => new StoryMstModel { questId = q.questId, questName = q.questName, title = q.areaName, subtitle = "Story " + q.questId, questType = 1, questStatus = q.steps.All(s => s.stepStatus == 3) ? 3 : 1 };

	// A story quest's lines, or an open unit story's (numbered after the tutorial's conversations, as a quest step's are).
	object[] QuestSerifs(Call c)
	{
		int id = c.Int("quest_id");
		string name = quests.Where(q => q.questId == id).Select(q => q.questName).Concat(masters.Keys.SelectMany(m => Stories(m)).Where(s => s.questId == id && s.userQuestState == 3).Select(s => s.title)).FirstOrDefault() ?? throw new Fail(STATUS_BAD, "no quest " + id);
		return One(new SerifListModel { serifList = Enumerable.Range(1, 3).Select(i => FillBlanks(new SerifDetailModel {
			serifId = 20000 + id * 100, serifOrder = i, serifGoto = i == 3 ? -1 : i + 1, speaker = "Unit101", serif = name + ", line " + i, fontSize = 24,
			backgroundImg = "bg_" + id, bgm = "bgm_story", charaLeftImg = "unit_101", charaLeftFaceImg = "unit_101_face", charaLeftStatus = 1
		}, 0)).ToArray() });
	}
}
