/// <summary>
/// OnInit hooks a handler onto the unit context that runs the skill recovery time through
/// ApplyReflectValue once per active effect, in list order.
/// </summary>
public class UnitSkillRecoveryTimeSkillEffect : UnitSkillEffectComponent
{
	protected override void OnInit()
	{
		unitContext.CalculateSkillRecoveryTimeEffect += CalculateSkillRecoveryTimeEffect;
	}

	private float CalculateSkillRecoveryTimeEffect(float time)
	{
		foreach (var effect in effectiveEffects) {
			time = ApplyReflectValue(time, 0f, effect);
		}

		return time;
	}
}
