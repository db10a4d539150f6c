using UnityEngine;

/// <summary>
/// The competition class the player is in and the next one.
/// </summary>
public class CompetitionClusterModel : ScriptableObject
{
	public string competitionClusterCondition;
	public string competitionClusterName;
	public string nextCompetitionClusterName;
}
