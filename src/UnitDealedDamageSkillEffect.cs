/// <summary>
/// OnInit hooks a handler onto the unit context that runs dealed DamageData's damage through
/// ApplyReflectValue once per active effect, with no filter by property.
/// </summary>
public class UnitDealedDamageSkillEffect : UnitSkillEffectComponent
{
	protected override void OnInit()
	{
		unitContext.CalculateDealedDamageEffect += CalculateDealedDamageEffect;
	}

	private DamageData CalculateDealedDamageEffect(DamageData damageData, AttackRangeTrigger trigger)
	{
		foreach (var effect in effectiveEffects) {
			damageData.damage = ApplyReflectValue(damageData.damage, 0, effect);
		}

		return damageData;
	}
}
