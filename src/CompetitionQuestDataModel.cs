/*
 * One competition quest: its id, name and end date, gate key limits and counts, the main display
 * item, target distances, and the user's distance and ranking.
 */
using UnityEngine;

public class CompetitionQuestDataModel : ScriptableObject
{
	public int competitionQuestId;
	public string competitionQuestName;
	public string endDate;
	public int gateKeyMax;
	public string gateKeyRemainingTime;
	public CompetitionQuestDistanceItemModel mainDisplayItem;
	public CompetitionQuestTargetDistanceModel[] targetDistance;
	public int useGateKey;
	public int userDistance;
	public int userGateKey;
	public int userRanking;
}
