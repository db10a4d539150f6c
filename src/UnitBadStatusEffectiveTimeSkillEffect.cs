/*
 * Adjusts a bad status's effective time on a unit. OnInit adds
 * CalculateBadStatusEffectiveTimeEffect to the unit context; that handler looks up the
 * EffectiveTime property for the given BadStatus and runs the time through ApplyReflectValue for
 * each active effect with that property, in list order.
 */
using System.Collections.Generic;

public class UnitBadStatusEffectiveTimeSkillEffect : UnitSkillEffectComponent
{
	private static Dictionary<BadStatus, UnitSkillEffectProperty> badStatusPropertyMap = new Dictionary<BadStatus, UnitSkillEffectProperty>()
	{
		{ BadStatus.Poison, UnitSkillEffectProperty.PoisonBadStatusEffectiveTime },
		{ BadStatus.Blind, UnitSkillEffectProperty.BlindBadStatusEffectiveTime },
		{ BadStatus.Swoon, UnitSkillEffectProperty.SwoonBadStatusEffectiveTime },
		{ BadStatus.Seal, UnitSkillEffectProperty.SealBadStatusEffectiveTime },
		{ BadStatus.Change, UnitSkillEffectProperty.ChangeBadStatusEffectiveTime },
		{ BadStatus.BarrierDisable, UnitSkillEffectProperty.BarrierDisableBadStatusEffectiveTime },
	};
	
	protected override void OnInit()
	{
		unitContext.CalculateBadStatusEffectiveTimeEffect += CalculateBadStatusEffectiveTimeEffect;
	}

	private float CalculateBadStatusEffectiveTimeEffect(float effectiveTime, BadStatus badStatus)
	{
		// BadStatus.None is not in the map, and indexing a Dictionary with a missing key throws,
		// so the time is returned as given.
		if (badStatus == BadStatus.None) {
			return effectiveTime;
		}
		
		var property = badStatusPropertyMap[badStatus];
		foreach (var effect in effectiveEffects) {
			if (effect.property != property) {
				continue;
			}
			
			effectiveTime = ApplyReflectValue(effectiveTime, 0f, effect);
		}

		return effectiveTime;
	}
}
