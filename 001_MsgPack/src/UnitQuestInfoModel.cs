using UnityEngine;

public class UnitQuestInfoModel : ScriptableObject
{
	public string areaName;
	public string title;
}
