/*
 * Holds ranking rows, reward distance bands and the total count together.
 */
using UnityEngine;

public class RealtimeRankingModel : ScriptableObject
{
	public RankingListModel[] rankingList;
	public EventQuestRankingRewardListModel[] rankingRewardList;
	public int totalCount;
}
