using UnityEngine;

public class CompetitionClusterModel : ScriptableObject
{
	public string competitionClusterCondition;
	public string competitionClusterName;
	public string nextCompetitionClusterName;
}
