/*
 * Queues the ranking page's textures and, for joint or competition battles, a friend ranking
 * request for the selected quest. When the request succeeds, it stores the ranking and queues one
 * unit icon per ranking entry.
 */
using System;
using System.Collections.Generic;

public class EventQuestRankingPagePretask : ConnectionTask
{
	public override void OnStartConnection()
	{
		base.AddTextureList("atlas", new List<string>
		{
			"event_quest_parts.png",
			"quest_result_rank.png"
		}, false);
		BattleSelectedModel model = DataBase.Instance.GetModel<BattleSelectedModel>();
		// Only Joint and Competition send a request; any other battle type loads textures only,
		// and the ranking callback never runs.
		switch (model.battleType)
		{
			case BattleType.Joint:
				this.AddApiRequest(MsgPackDataAPI.CreateConnection<RealtimeRankingRes>("/realtime_ranking/get_ranking_friend_joint_quest?joint_quest_id=" + model.jointQuestId, new Action<RealtimeRankingRes>(this.OnRankingConnectionFinished)));
				break;
			case BattleType.Competition:
				// Competition quests pass questId as competition_quest_id, while joint quests use
				// jointQuestId.
				this.AddApiRequest(MsgPackDataAPI.CreateConnection<RealtimeRankingRes>("/realtime_ranking/get_ranking_friend_competition_quest?competition_quest_id=" + model.questId, new Action<RealtimeRankingRes>(this.OnRankingConnectionFinished)));
				break;
		}
	}

	private void OnRankingConnectionFinished(RealtimeRankingRes res)
	{
		// On failure nothing is stored, so the stored RealtimeRankingModel stays as it was.
		if (!res.header.IsSuccess())
			return;
		DataBase.Instance.SetModel<RealtimeRankingModel>(res.realtimeRanking);
		List<string> list = new List<string>();
		// Each entry adds unitImg plus ".png", and repeated images are added again rather than
		// merged.
		foreach (RankingListModel rankingListModel in res.realtimeRanking.rankingList)
			list.Add(rankingListModel.unitImg + ".png");
		base.AddTextureList("unit/icon", list, false);
	}
}
