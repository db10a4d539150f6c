/*
 * Hit check for a recovery item. IsValid accepts only the unit stored in target. On a match it
 * clears target, so the hit registers once, and raises OnHit. Further calls return false until
 * target is set again.
 */
using UnityEngine;
using System;

public class RecoveryItemRangeTrigger : MonoBehaviour
{
	public event Action OnHit;

	[HideInInspector]
	public RecoveryItemType itemType;
	[HideInInspector]
	public BattleUnitBase target;
	[HideInInspector]
	public float point;

	public bool IsValid(BattleUnitBase hitUnit)
	{
		if (target == null)
			return false;

		var isValid = target == hitUnit;

		if (isValid)
		{
			target = null;

			if (OnHit != null)
			{
				OnHit ();
			}
		}

		return isValid;
	}

	public enum RecoveryItemType
	{
		Fever,
		Power,
		Hp,
	}
}
