/*
 * The user's competition record: combo, distance, enemySubjugation, fever and playCount.
 */
using UnityEngine;

public class CompetitionRecordModel : ScriptableObject
{
	public int combo;
	public int distance;
	public int enemySubjugation;
	public int fever;
	public int playCount;
}
