/*
 * Holds the area, field, world, quest list and battle data needed to start a pending battle.
 */
using UnityEngine;

public class StartPendingBattleModel : ScriptableObject
{
	public int areaId;
	public string areaName;
	public BattleDataModel battleData;
	public int fieldId;
	public QuestDataModel[] questList;
	public int questStepStatus;
	public int worldId;
}
