/*
 * Adjusts a bad status's probability value for a unit. OnInit adds
 * CalculateBadStatusProbabilityEffect to the unit context; that handler picks the matching
 * Probability property for the BadStatus and applies each active effect that has it.
 */
using System.Collections.Generic;

public class UnitBadStatusProbabilitySkillEffect : UnitSkillEffectComponent
{
	private static Dictionary<BadStatus, UnitSkillEffectProperty> badStatusPropertyMap = new Dictionary<BadStatus, UnitSkillEffectProperty>()
	{
		{ BadStatus.Poison, UnitSkillEffectProperty.PoisonBadStatusProbability },
		{ BadStatus.Blind, UnitSkillEffectProperty.BlindBadStatusProbability },
		{ BadStatus.Swoon, UnitSkillEffectProperty.SwoonBadStatusProbability },
		{ BadStatus.Seal, UnitSkillEffectProperty.SealBadStatusProbability },
		{ BadStatus.Change, UnitSkillEffectProperty.ChangeBadStatusProbability },
		{ BadStatus.BarrierDisable, UnitSkillEffectProperty.BarrierDisableBadStatusProbability },
	};
	
	protected override void OnInit()
	{
		unitContext.CalculateBadStatusProbabilityEffect += CalculateBadStatusProbabilityEffect;
	}

	private float CalculateBadStatusProbabilityEffect(float probability, BadStatus badStatus)
	{
		if (badStatus == BadStatus.None) {
			return probability;
		}
		
		var property = badStatusPropertyMap[badStatus];
		// With two PoisonBadStatusProbability effects active, the value goes through
		// ApplyReflectValue twice, and the second call takes the first call's result. Effects for
		// other statuses are ignored.
		foreach (var effect in effectiveEffects) {
			if (effect.property != property) {
				continue;
			}
			
			probability = ApplyReflectValue(probability, 0f, effect);
		}

		return probability;
	}
}
