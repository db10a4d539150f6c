/*
 * Start caches the BattleUnitBase on the same GameObject and its two contexts before it calls
 * base.Start, so the fields are ready for anything that call reaches.
 */
using UnityEngine;

public class UnitSkillEffectComponent : SkillEffectComponent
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
