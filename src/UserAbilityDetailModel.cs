/*
 * Holds one user ability: its master data, AP cost, unlock conditions, status, and position given
 * by positionx and positiony.
 */
using UnityEngine;

public class UserAbilityDetailModel : ScriptableObject
{
	public AbilityConditionDetailModel[] abilityConditionList;
	public int abilityCostAp;
	public string abilityImg;
	public int abilityMstId;
	public string abilityName;
	public string abilityStatement;
	public int area;
	public int positionx;
	public int positiony;
	public int status;
	public int userAbilityDataId;
}
