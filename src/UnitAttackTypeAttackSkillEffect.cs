/*
 * Registers a handler on unitContext.CalculateAttackEffect. For Ground and Air units, the handler
 * applies each active effect matching that type's property to the attack, with a floor of 1. Land
 * and Single units return the attack unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitAttackTypeAttackSkillEffect
	: UnitSkillEffectComponent
{
	private static Dictionary<AttackType, UnitSkillEffectProperty> attackTypePropertyMap;
    
	static UnitAttackTypeAttackSkillEffect()
	{
		attackTypePropertyMap
			= new Dictionary<AttackType, UnitSkillEffectProperty>
				{
					{ AttackType.Ground, UnitSkillEffectProperty.NowGroundAttackEffect },
					{ AttackType.Air, UnitSkillEffectProperty.NowAirAttackEffect },
				};
	}
	
	protected override void OnInit()
	{
		unitContext.CalculateAttackEffect += CalculateAttackEffect;
	}

	private int CalculateAttackEffect( int attack, UnitBattleAttribute attribute )
	{
		AttackType type = unitContext.parameter.attackType;
		if( type == AttackType.Land || type == AttackType.Single ) {
			return attack;
		}

		// The map has entries only for Ground and Air; the early return above keeps Land and
		// Single out.
		UnitSkillEffectProperty property = attackTypePropertyMap[type];
		foreach( var effect in effectiveEffects ) {
			if( effect.property != property ) {
				continue;
			}
			// For example, 100 with Multiply "1.2" gives 120, and Subtract "200" is clamped to 1.
			attack = ApplyReflectValue( attack, 1, effect );
		}
		return attack;
	}
}
