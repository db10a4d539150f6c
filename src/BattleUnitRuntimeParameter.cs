/*
 * Mutable per-battle state of a unit: current stats, skill counts and damage multipliers, combo,
 * super armor and break, air and knock-back state, the active bad status and barrier, debug
 * overrides, and counts of items waiting to drop. The constructor seeds only hp, skillCount,
 * ultraSkillPower and superArmorPoint from the initial parameter. resistances and penetrateRates
 * must be assigned before their lookups run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトル中に変化するユニットのパラメータ
/// </summary>
[Serializable]
public class BattleUnitRuntimeParameter
{
	/// <summary>
	/// 運営機能で付けられた状態(null でなければ有効)
	/// </summary>
	public class DebugStatusSet
	{
		public DebugStatusComponent Unrivaled;
		public DebugStatusComponent SkillGaugeMax;
		public DebugStatusComponent SpecialGaugeMax;
		public DebugStatusComponent GiveFixedDamage;
		public DebugStatusComponent ReceiveFixedDamage;
		public DebugStatusComponent GiveHitInvalid;
		public DebugStatusComponent ReceiveHitInvalid;
	}

	public UnitType type;
	public int hp;
	public int attack;
	public int defence;
	public float speed;
	public int attackPenetrate;
	public ResistanceLevel[] resistances;
	public Dictionary<JobType, float> penetrateRates;

	public int skillCount;
	public bool isInfinitySkillCount;
	public float ultraSkillPower;
	/// <summary>
	/// Both damage multipliers start at 1, so they are neutral until changed.
	/// </summary>
	public float skillDamageFactor = 1;
	public float ultraSkillDamageFactor = 1;
	public int superSkillCount;
	public int esotericSkillCount;

	public AttackType attackType;
	public BattleUnitBase attackTarget;
	public float criticalProbability;

	public int combo;
	public float ongoingComboStartTime;

	public int superArmorPoint;
	public float breakRemainTime;

	public bool isAir;
	public bool allowOverKill;
	public Vector2 knockBackInitialVelocity;
	public float damageMotionFinishTime;

	public BadStatusComponent badStatus;
	public BarrierRangeTrigger barrier;
	/// <summary>
	/// Created per instance, so each debug field can be checked without first testing the set for
	/// null.
	/// </summary>
	public DebugStatusSet DebugStatus = new DebugStatusSet();

	// ドロップ待ちのアイテム数
	public int powerRecoveryItemCount;
	public int allPowerRecoveryItemCount;
	public int hpRecoveryItemCount;
	public int feverTimeItemCount;
	public int killRewardItemCount;

	/// <summary>
	/// isDead and isBreak both count zero and below as reached, so overkill below zero is still
	/// dead.
	/// </summary>
	public bool isDead { get { return hp <= 0; } }

	public bool isBreak { get { return superArmorPoint <= 0; } }

	public BattleUnitRuntimeParameter(UnitType type, BattleUnitParameter initialParameter)
	{
		this.type = type;
		hp = initialParameter.hp;
		skillCount = initialParameter.skillCount;
		ultraSkillPower = initialParameter.ultraSkillPower;
		superArmorPoint = initialParameter.superArmorPoint;
	}

	/// <summary>
	/// Resistances are indexed by the BadStatus value itself.
	/// </summary>
	public ResistanceLevel GetResistance(BadStatus status)
	{
		// 表にない状態異常には耐性なし
		return (int)status < resistances.Length ? resistances[(int)status] : ResistanceLevel.None;
	}

	public float GetPenetrateRate(JobType jobType)
	{
		float rate;
		// Jobs missing from the map default to 1.
		return penetrateRates.TryGetValue(jobType, out rate) ? rate : 1f;
	}

	public void ResetDropItemCount()
	{
		powerRecoveryItemCount = 0;
		allPowerRecoveryItemCount = 0;
		hpRecoveryItemCount = 0;
		feverTimeItemCount = 0;
		killRewardItemCount = 0;
	}
}
