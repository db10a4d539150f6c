using UnityEngine;

/// <summary>
/// The event shown on the competition top.
/// </summary>
public class CompetitionEventInfoModel : ScriptableObject
{
	public string link;
	public string title;
}
