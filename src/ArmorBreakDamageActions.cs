/*
 * Turns hits into super armor point loss. While the unit is not in break, each hit subtracts a
 * penetration value, and the break start is announced if the unit is in break after that update.
 * Once in break, super armor stops absorbing hits and the damage motion is left running.
 */
using UnityEngine;

/// <summary>
/// スーパーアーマーポイントを消費するダメージを受けるの処理を扱うクラス。
/// </summary>
public class ArmorBreakDamageActions : DamageActions {
	 protected override int DealSuperArmorDamage(AttackRangeTrigger trigger) {
		  if (parameter.isBreak) {
				return 0;
		  }

		  int penetrateValue = CalculatePenetrateValue(trigger);
		  int damage = unitContext.UpdateSuperArmorPoint(-penetrateValue);
		  if (parameter.isBreak) {
				unitContext.NoticeStartBreak();
		  }
		  return damage;
	 }

	 protected override bool IsSuperArmor(int damage) {
		  return !parameter.isBreak;
	 }

	 /// <summary>
	 /// Penetration is attackPenetrate, halved for Normal or Skill attacks, then scaled by the rate
	 /// for the attacker's job type and the attribute factor, and truncated. Example: 100 on a
	 /// Normal attack gives 50, a rate of 1.5 gives 75, and a factor of 0.8 gives 60.
	 /// </summary>
	 private int CalculatePenetrateValue(AttackRangeTrigger trigger) {
		  float value = attackerParameter.attackPenetrate;
		  if (attackerParameter.attackType == AttackType.Normal || attackerParameter.attackType == AttackType.Skill) {
				value /= 2f;
		  }
		  value *= parameter.GetPenetrateRate(trigger.unit.unitContext.initialParameter.jobType);
		  value *= unit.helper.CalculateAttributeFactor(trigger.unit, trigger.attackAttribute);
		  return (int)value;
	 }

	 protected override bool ShouldFinishDamageMotion() {
		  return !parameter.isBreak;
	 }
}
