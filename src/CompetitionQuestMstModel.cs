using UnityEngine;

/// <summary>
/// Master data of the competition event.
/// </summary>
public class CompetitionQuestMstModel : ScriptableObject
{
	public string dispEventEndDate;
	public string dispEventStartDate;
	public string eventTitleLogo;
}
