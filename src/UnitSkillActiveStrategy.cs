/*
 * Start fills unit, unitContext and battleContext from the sibling BattleUnitBase before
 * base.Start calls OnInit, so subclass OnInit code can use all three.
 */
using UnityEngine;

public class UnitSkillActiveStrategy
	: SkillActiveStrategyComponent
{
	protected BattleUnitBase unit;
	protected BattleContext battleContext;
	protected BattleUnitContext unitContext;

	protected override void Start()
	{
		unit = GetComponent<BattleUnitBase>();
		unitContext = unit.unitContext;
		battleContext = unit.battleContext;

		base.Start();
	}
}
