/*
 * One ranking row with rank, distances, combo, leader unit and user data.
 */
using UnityEngine;

public class CompetitionRankModel : ScriptableObject
{
	public int combo;
	public int distance;
	public PartyUnitModel leaderUnit;
	public int rank;
	public int totalDistance;
	public UserDataModel userData;
}
