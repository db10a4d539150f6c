/*
 * Holds a unit story quest, its world, area, image and user state, and two opening conditions,
 * each a type with a detail value.
 */
using UnityEngine;

public class UnitStoryMstModel : ScriptableObject
{
	public string areaName;
	public int openConditionDetail1;
	public int openConditionDetail2;
	public int openConditionType1;
	public int openConditionType2;
	public string quest1ToClearName;
	public string quest2ToClearName;
	public int questId;
	public string title;
	public string unitImg;
	public int userQuestState;
	public string worldName;
}
