/*
 * Attack range trigger that only calls the base Clear each time it is enabled.
 */
using UnityEngine;

public class DirectAttackRangeTrigger : AttackRangeTrigger 
{
	protected override void OnEnable()
	{
		Clear();
	}
}
