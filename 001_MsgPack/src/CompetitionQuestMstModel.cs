using UnityEngine;

public class CompetitionQuestMstModel : ScriptableObject
{
	public string dispEventEndDate;
	public string dispEventStartDate;
	public string eventTitleLogo;
}
