/*
 * Holds two rank lists: the event ranking and the regular ranking.
 */
using UnityEngine;

public class CompetitionHomeRankingsModel : ScriptableObject
{
	public CompetitionRankModel[] eventRanking;
	public CompetitionRankModel[] ranking;
}
