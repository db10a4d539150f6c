/*
 * Holds a level and exp for one stat extension. TYPE runs from 1 to 3, so a default 0 is no type.
 */
using UnityEngine;

public class UnitExtendCostMstModel : ScriptableObject
{

	public TYPE type;
	public int level;
	public int exp;

	public enum TYPE
	{
		EXTEND_HP = 1,
		EXTEND_ATTACK,
		EXTEND_DEFENSE
	}
}
