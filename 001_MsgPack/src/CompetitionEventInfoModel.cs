using UnityEngine;

public class CompetitionEventInfoModel : ScriptableObject
{
	public string link;
	public string title;
}
