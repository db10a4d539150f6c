using UnityEngine;

/// <summary>
/// The quest where a unit can be found.
/// </summary>
public class UnitQuestInfoModel : ScriptableObject
{
	public string areaName;
	public string title;
}
