/*
 * Registers a handler on unitContext.CalculateCriticalProbabilityEffect. For Ground and Air units,
 * it applies each active effect matching the type's property to the probability, floored at 0 but
 * not capped. Land and Single pass through unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitAttackTypeCriticalProbabilitySkillEffect
	: UnitSkillEffectComponent
{
	private static Dictionary<AttackType, UnitSkillEffectProperty> attackTypePropertyMap;
    
	static UnitAttackTypeCriticalProbabilitySkillEffect()
	{
		attackTypePropertyMap
			= new Dictionary<AttackType, UnitSkillEffectProperty>
				{
					{ AttackType.Ground, UnitSkillEffectProperty.NowGroundCriticalProbabilityEffect },
					{ AttackType.Air, UnitSkillEffectProperty.NowAirCriticalProbabilityEffect },
				};
	}
	
	protected override void OnInit()
	{
		unitContext.CalculateCriticalProbabilityEffect += CalculateCriticalProbabilityEffect;
	}

	private float CalculateCriticalProbabilityEffect( float probability )
	{
		AttackType type = unitContext.parameter.attackType;
		if( type == AttackType.Land || type == AttackType.Single ) {
			return probability;
		}

		UnitSkillEffectProperty property = attackTypePropertyMap[type];
		foreach( var effect in effectiveEffects ) {
			if( effect.property != property ) {
				continue;
			}
			// For example, 0.1 with Add "0.05" gives 0.15, and Subtract "0.2" is clamped to 0.
			probability = ApplyReflectValue( probability, 0, effect );
		}
		return probability;
	}
}
