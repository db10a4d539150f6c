/*
 * Holds two integer bounds, lowerDistance and upperDistance, with no checks between them.
 */
using UnityEngine;

public class EventQuestRankingRewardListModel : ScriptableObject
{
	public int lowerDistance;
	public int upperDistance;
}
