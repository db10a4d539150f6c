/*
 * A target distance and the reward items tied to it.
 */
using UnityEngine;

public class CompetitionQuestTargetDistanceModel : ScriptableObject
{
	public int distance;
	public CompetitionQuestDistanceItemModel[] distanceItem;
}
