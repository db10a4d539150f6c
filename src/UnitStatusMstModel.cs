using UnityEngine;

/// <summary>
/// Status growth table of a unit: values at level 1 and at the growth limit, and what each limit break adds.
/// </summary>
public class UnitStatusMstModel : ScriptableObject
{
	public int addAttack;
	public int addDefense;
	public int addHp;
	public int addLevel;
	public int defaultAttack;
	public int defaultDefense;
	public int defaultHp;
	public int defaultMaxLevel;
	public double growthFactor;
	public int growthLimitLevel;
	public int limitBreakLimit;
	public int maxAttack;
	public int maxDefense;
	public int maxHp;
}
