/*
 * Attack range trigger that always reports fixed damage, using the inspector value fixedDamage,
 * which defaults to 1.
 */
using UnityEngine;

public class FixedAttackRangeTrigger : AttackRangeTrigger
{
	public int fixedDamage = 1;

	public override bool isUsingFixedDamage
	{
		get { return true; }
	}

	public override int fixedDamageValue
	{
		get { return fixedDamage; }
	}
}
