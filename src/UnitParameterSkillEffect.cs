/*
 * Recomputes a unit's attack and defence from their reset values when a skill effect is enabled or
 * disabled. The work waits until the next Update, so several changes in one frame cost one
 * recalculation.
 */
using UnityEngine;

/// <summary>
/// 能力値の増減を扱うスキル効果
/// </summary>
public class UnitParameterSkillEffect : UnitSkillEffectComponent
{
	protected override void OnEnableSkillEffect(UnitSkillEffect effect)
	{
		enabled = true;
	}

	protected override void OnDisableSkillEffect(UnitSkillEffect effect)
	{
		enabled = true;
	}
	
	private void Update()
	{
		CalculateParameterEffect();
		// Turning the component off stops Update until the next enable or disable turns it on
		// again.
		enabled = false;
	}

	private void CalculateParameterEffect()
	{
		// 一旦、初期値に戻す
		unitContext.ResetParameter();

		// Reapplying every effect after the reset keeps the values from compounding across
		// recalculations. Properties other than Attack and Defence are ignored here.
		var parameter = unitContext.parameter;
		foreach (var effect in effectiveEffects) {
			switch (effect.property) {
			case UnitSkillEffectProperty.Attack:
				parameter.attack = ApplyReflectValue(parameter.attack, 0, effect);
				break;
			
			case UnitSkillEffectProperty.Defence:
				parameter.defence = ApplyReflectValue(parameter.defence, 0, effect);
				break;

			default:
				break;
			}
		}
	}
}
