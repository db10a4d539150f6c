/*
 * An enemy unit that forms one part of a giant boss. Init records the owning boss, runs the base
 * enemy init and finds or adds a BossPartAI. Damage and dead checks are passed to that AI, and the
 * part's brain is the boss's shared brain. When disabled, the part removes itself from the battle
 * context, unless no context was ever set.
 */
using UnityEngine;

/// <summary>
/// 巨大ボスの部位(部位ごとにHPを持つ敵ユニット)
/// </summary>
public class BattleBossPart : BattleUnitBase
{
	public enum PartType
	{
		Body,
		LeftPart,
		RightPart
	}

	public PartType partType;
	public BossDieAnimationType dieAnimationType;
	public float dieAnimationEraseTime = 1f;
	public float dieAnimationWaitTime;
	public float dieAnimationCameraFixWaitTime;
	public SpriteRenderer[] spriteList;

	private BattleBoss _boss;
	private BossPartAI _ai;

	public BattleBoss boss { get { return _boss; } }

	public override BattleUnitBrainBase brain { get { return _boss.brain; } }

	public override bool IsBossPart { get { return true; } }

	public void Init(BattleBoss boss, BattleUnitParameter parameter, BattleContext context)
	{
		_boss = boss;
		Init(UnitType.Enemy, parameter, context);
		_ai = GetComponent<BossPartAI>();
		if (_ai == null)
		{
			_ai = gameObject.AddComponent<BossPartAI>();
		}
	}

	public void CheckDead()
	{
		_ai.CheckDead();
	}

	protected override void OnDamage(AttackRangeTrigger trigger)
	{
		_ai.OnDamage(trigger);
	}

	private void OnDisable()
	{
		if (battleContext == null) return;
		battleContext.RemoveUnit(this);
	}
}
