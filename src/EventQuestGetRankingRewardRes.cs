/*
 * Response whose capitalized RankingReward field holds an array of
 * EventQuestGetRankingRewardModel.
 */
using UniLinq;
using UnityEngine;


public  class EventQuestGetRankingRewardRes : BaseMsgPackDataRes
{
	public EventQuestGetRankingRewardModel[] RankingReward;
}
