/*
 * Per joint quest state: id and name, end date, gate key counts and timer, the user's distance and
 * ranking, and distance targets.
 */
using UnityEngine;

public class JointQuestDataModel : ScriptableObject
{
	public string endDate;
	public int gateKeyMax;
	public string gateKeyRemainingTime;
	public int jointQuestId;
	public string jointQuestName;
	public CompetitionQuestDistanceItemModel mainDisplayItem;
	public CompetitionQuestTargetDistanceModel[] targetDistance;
	public int useGateKey;
	public int userDistance;
	public int userGateKey;
	public int userRanking;
}
