/*
 * Carries the barrier values set by BarrierRangeLoader; IsValid accepts a unit whose parameter
 * type matches the barrier owner's, so the barrier covers the owner's side.
 */
using System;
using UnityEngine;

public class BarrierRangeTrigger : MonoBehaviour {

	public enum DropItemType {
		Power,
		AllPower,
		Hp
	}

	[Serializable]
	public class DropItemBonus {
		public DropItemType type;
		[Range(0, 1)]
		public float        probability;
		public int          dropCount;
	}

	public float protectionFactor;

	public UnitBattleAttribute protectionAttribute;

	public DropItemBonus[] dropItemBonuses;

	public BattleUnitBase unit;

	float destoryTime;

	public  bool IsValid(BattleUnitBase hitUnit) {
		return unit.unitContext.parameter.type == hitUnit.unitContext.parameter.type;
	}
}
