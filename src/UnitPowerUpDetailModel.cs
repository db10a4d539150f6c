/*
 * Holds a power-up result: the unit, its story, the user and an event flag.
 */
using UnityEngine;

public class UnitPowerUpDetailModel : ScriptableObject
{
	public bool eventOccurred;
	public UnitSimpleModel unitData;
	public UnitStoryMstModel unitStoryMst;
	public UserDataModel user;
}
