/// <summary>
/// OnInit hooks a handler onto the unit context that runs DamageData's damage through
/// ApplyReflectValue once per active effect, with no filter by property.
/// </summary>
public class UnitDealDamageSkillEffect : UnitSkillEffectComponent
{
	protected override void OnInit()
	{
		unitContext.CalculateDealDamageEffect += CalculateDealDamageEffect;
	}

	private DamageData CalculateDealDamageEffect(DamageData damageData, AttackRangeTrigger trigger, BattleUnitBase target)
	{
		foreach (var effect in effectiveEffects) {
			damageData.damage = ApplyReflectValue(damageData.damage, 0, effect);
		}

		return damageData;
	}
}
