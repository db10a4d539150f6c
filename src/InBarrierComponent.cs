/*
 * While enabled, puts the unit into barrier mode. It hooks the unit context's damage and status
 * callbacks, announces the start and end of the barrier, and switches the unit's item loader on
 * and off. Damage taken is reduced by the barrier's factors, and each hit may queue recovery drops
 * that DropItemLoader later spawns.
 */
using UnityEngine;

/// <summary>
/// バリア特性
/// </summary>
public class InBarrierComponent : MonoBehaviour {

	private BattleUnitBase unit;
	private BattleContext battleContext;
	private BattleUnitContext unitContext;
	
	/// <summary>
	/// Awake caches the references that OnEnable and OnDisable use, so the unit's context must
	/// already exist at this point.
	/// </summary>
	void Awake () {
		unit = GetComponent<BattleUnitBase>();
		unitContext = unit.unitContext;
		battleContext = unit.battleContext;
	}
	
	void OnEnable () {
		unitContext.CalculateDealedDamageEffect += CalculateDealedDamageEffect;
		unitContext.OnDealedDamage += OnDealedDamage;
		unitContext.ShouldProtectBadStatus += MustBeTrue;
		unitContext.ShouldForceSuperArmor += MustBeTrue;
		unitContext.NoticeStartInBarrier();
		
		unit.component.EnableItemLoader();
	}

	void OnDisable () {
		unitContext.CalculateDealedDamageEffect -= CalculateDealedDamageEffect;
		unitContext.OnDealedDamage -= OnDealedDamage;
		unitContext.ShouldProtectBadStatus -= MustBeTrue;
		unitContext.ShouldForceSuperArmor -= MustBeTrue;
		unitContext.NoticeFinishInBarrier();
		
		unit.component.DisableItemLoader();
	}
	
	/// <summary>
	/// ダメージの算出
	/// </summary>
	DamageData CalculateDealedDamageEffect(DamageData damageData, AttackRangeTrigger trigger) {
		var barrier = unitContext.parameter.barrier;

		if (barrier == null) return damageData;
		
		// Integer math applies here. Damage 100 with protectionFactor 0.3 loses 30 and becomes 70,
		// and a matching attack attribute then halves it to 35; odd values truncate.
		damageData.damage -= (int)(damageData.damage * barrier.protectionFactor);
		
		if (trigger.attackAttribute == barrier.protectionAttribute) {
			damageData.damage /= 2;
		}

		damageData.textType = DamageTextType.Protect;
		return damageData;
	}

	void OnDealedDamage() {
		//攻撃を受けたときアイテムを出して回復する処理を追加
		var barrier = unitContext.parameter.barrier;
		if (barrier == null) return;

		foreach (var reward in barrier.dropItemBonuses) {
			// Each bonus rolls on its own, so one hit can add to several counters.
			if (! RandomUtility.IsHitPercent(reward.probability)) continue;
			
			switch (reward.type) {
			case BarrierRangeTrigger.DropItemType.Power:
				unitContext.parameter.powerRecoveryItemCount += reward.dropCount;
				break;
			case BarrierRangeTrigger.DropItemType.AllPower:
				unitContext.parameter.allPowerRecoveryItemCount += reward.dropCount;
				break;
			case BarrierRangeTrigger.DropItemType.Hp:
				unitContext.parameter.hpRecoveryItemCount += reward.dropCount;
				break;
			}
		}
	}
	
	/// <summary>
	/// Answers yes to both bad-status protection and forced super armor for as long as the barrier
	/// is on.
	/// </summary>
	bool MustBeTrue() {
		return true;
	}
}
