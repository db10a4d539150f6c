/*
 * Wraps the competition home ranking data in a single field.
 */
using UnityEngine;

public class CompetitionHomeRankingModel : ScriptableObject
{
	public CompetitionHomeRankingsModel rankingData;
}
