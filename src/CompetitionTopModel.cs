/*
 * Aggregates the competition top data: cluster and quest master data, event info, distance and
 * ranking rewards with the next distance reward, regular and event rankings, the leader unit, the
 * record and user data, the gate key recovery minutes, and the open, entry, event and first flags.
 */
using UnityEngine;

public class CompetitionTopModel : ScriptableObject
{
	public CompetitionClusterModel cluster;
	public CompetitionQuestMstModel competitionQuestMst;
	public CompetitionDistanceRewardModel[] distanceReward;
	public CompetitionEventInfoModel eventInfo;
	public CompetitionRankModel eventRankingData;
	public CompetitionRankingRewardModel[] eventRankingReward;
	public int gateKeyRecoverMinute;
	public bool isCompetitionOpen;
	public bool isEntry;
	public bool isEvent;
	public bool isFirst;
	public PartyUnitModel leaderUnit;
	public CompetitionDistanceRewardModel nextDistanceReward;
	public CompetitionRankModel[] rankingData;
	public CompetitionRankingRewardModel[] rankingReward;
	public CompetitionRecordModel record;
	public UserDataModel userData;
}
