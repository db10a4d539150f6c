/*
 * Plain ScriptableObject data holder with a quest name and the user's ranking.
 */
using UnityEngine;

public class EventQuestGetRankingRewardModel : ScriptableObject
{
	public string questName;
	public int userRanking;
}
