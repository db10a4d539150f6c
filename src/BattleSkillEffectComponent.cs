/*
 * Recomputes battle-wide runtime settings from the active skill effects. Enabling or disabling an
 * effect only switches the component on. The next Update recalculates once and switches it off, so
 * several changes in one frame cost one recalculation.
 */
using UnityEngine;

public class BattleSkillEffectComponent
	: SkillEffectComponent
{
	public BattleContext battleContext;
	
	protected override void OnEnableSkillEffect( UnitSkillEffect effect )
	{
		enabled = true;
	}

	protected override void OnDisableSkillEffect( UnitSkillEffect effect )
	{
		// Also sets true, because removing an effect needs the same recalculation as adding one.
		enabled = true;
	}
	
	private void Update()
	{
		CalculateBattleEffect();
		enabled = false;
	}
	
	private void CalculateBattleEffect()
	{
		// Resets first so each pass applies effects to the base values rather than stacking on the
		// last result.
		battleContext.ResetRuntimeSetting();
		
		var runtime = battleContext.runtimeSetting;
		
		// Every property is clamped at 0. HashSet order decides how mixed effects combine: base 2
		// with Add 1 then Multiply 2 gives 6, but the other order gives 5.
		foreach( var effect in effectiveEffects ) {
			switch( effect.property ) {
			case UnitSkillEffectProperty.NowHpItemDropProbability:
				runtime.hpItemDropProbability = ApplyReflectValue( runtime.hpItemDropProbability, 0, effect );
				break;
			case UnitSkillEffectProperty.NowSkillItemDropProbability:
				runtime.powerItemDropProbability = ApplyReflectValue( runtime.powerItemDropProbability, 0, effect );
				break;
			case UnitSkillEffectProperty.NowAllSkillItemDropProbability:
				runtime.allPowerItemDropProbability = ApplyReflectValue( runtime.allPowerItemDropProbability, 0, effect );
				break;
			case UnitSkillEffectProperty.NowHpItemEffect:
				runtime.hpItemRecoveryFactor = ApplyReflectValue( runtime.hpItemRecoveryFactor, 0, effect );
				break;
			case UnitSkillEffectProperty.NowSkillItemEffect:
				runtime.powerItemRecoveryFactor = ApplyReflectValue( runtime.powerItemRecoveryFactor, 0, effect );
				break;
			case UnitSkillEffectProperty.NowComboExtend:
				// The combined combo extension changes both the ground and air limits.
				runtime.comboLimitTimeOnGround = ApplyReflectValue( runtime.comboLimitTimeOnGround, 0, effect );
				runtime.comboLimitTimeInAir = ApplyReflectValue( runtime.comboLimitTimeInAir, 0, effect );
				break;
			case UnitSkillEffectProperty.NowComboExtendOnGround:
				runtime.comboLimitTimeOnGround = ApplyReflectValue( runtime.comboLimitTimeOnGround, 0, effect );
				break;
			case UnitSkillEffectProperty.NowComboExtendInAir:
				runtime.comboLimitTimeInAir = ApplyReflectValue( runtime.comboLimitTimeInAir, 0, effect );
				break;
			}
		}
	}
}
