/*
 * Adjusts a bad status's resistance factor for a unit. OnInit adds
 * CalculateBadStatusResistanceFactorEffect to the unit context; that handler maps the BadStatus to
 * its ResistanceFactor property and runs the factor through ApplyReflectValue once for each active
 * effect with that property.
 */
using System.Collections.Generic;

public class UnitBadStatusResistanceFactorSkillEffect : UnitSkillEffectComponent
{
	private static Dictionary<BadStatus, UnitSkillEffectProperty> badStatusPropertyMap = new Dictionary<BadStatus, UnitSkillEffectProperty>()
	{
		{ BadStatus.Poison, UnitSkillEffectProperty.PoisonBadStatusResistanceFactor },
		{ BadStatus.Blind, UnitSkillEffectProperty.BlindBadStatusResistanceFactor },
		{ BadStatus.Swoon, UnitSkillEffectProperty.SwoonBadStatusResistanceFactor },
		{ BadStatus.Seal, UnitSkillEffectProperty.SealBadStatusResistanceFactor },
		{ BadStatus.Change, UnitSkillEffectProperty.ChangeBadStatusResistanceFactor },
		{ BadStatus.BarrierDisable, UnitSkillEffectProperty.BarrierDisableBadStatusResistanceFactor },
	};
	
	protected override void OnInit()
	{
		unitContext.CalculateBadStatusResistanceFactorEffect += CalculateBadStatusResistanceFactorEffect;
	}

	private float CalculateBadStatusResistanceFactorEffect(float resistanceFactor, BadStatus badStatus)
	{
		if (badStatus == BadStatus.None) {
			return resistanceFactor;
		}
		
		var property = badStatusPropertyMap[badStatus];
		// The result chains across effects, and only the property mapped from this status counts,
		// so a Blind effect leaves a Poison factor alone.
		foreach (var effect in effectiveEffects) {
			if (effect.property != property) {
				continue;
			}
			
			resistanceFactor = ApplyReflectValue(resistanceFactor, 0f, effect);
		}

		return resistanceFactor;
	}
}
