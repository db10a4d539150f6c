/*
 * Handles hits like DamageActions, but knockback and bad status are overridden to do nothing.
 */
using UnityEngine;

public class BarrierDamageActions : DamageActions {

	protected override void DealKnockBack(AttackRangeTrigger trigger) {
	}

	protected override void DealBadStatus(AttackRangeTrigger trigger) {
	}
}
