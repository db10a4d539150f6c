/*
 * Gives one battle unit its shared helpers: animator state, facing, target search, elemental and
 * combo damage math, hit resolution, bad-status rolls, damage text and drop rolls. Awake caches
 * the sibling BattleUnitBase and Animator. Every other member reads the battle and unit contexts
 * through that cached unit, so the helper must sit on the same GameObject and Awake must run
 * before any call. All searches go through SearchBest, which scans a unit set from the battle
 * context and keeps the lowest score. DealDamage chains CalculateDamage, forced-value overrides,
 * attacker and defender effects, the HP change, text display and end-of-battle records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニットの索敵・向き・ダメージ計算・ドロップ抽選などの共通処理
/// </summary>
public class BattleUnitHelper : MonoBehaviour
{
	/// <summary>
	/// Cached in Awake; the contexts and the collider are all reached through it.
	/// </summary>
	private BattleUnitBase _unit;
	private Animator _animator;
	/// <summary>
	/// Counts the power items this helper has granted; DrawDamageDropItem stops granting them at
	/// the configured maximum.
	/// </summary>
	private int _powerItemDropCount;

	/// <summary>
	/// These properties are re-read on every access, so they follow whatever context the unit holds
	/// at that moment.
	/// </summary>
	private BattleContext context { get { return _unit.battleContext; } }
	private BattleUnitContext unitContext { get { return _unit.unitContext; } }

	// 通常時の向き: プレイヤーは右(+x)、敵は左
	private float regularDirection { get { return unitContext.parameter.type == UnitType.Player ? 1f : -1f; } }

	void Awake()
	{
		_unit = GetComponent<BattleUnitBase>();
		_animator = GetComponent<Animator>();
	}

	// アニメーション

	public void SetAnimatorState(UnitAnimatorState state)
	{
		// Both overloads write the same "State" integer, so unit and boss enums drive one animator
		// parameter.
		_animator.SetInteger("State", (int)state);
	}

	public void SetAnimatorState(BossAnimatorState state)
	{
		_animator.SetInteger("State", (int)state);
	}

	public void PlayDieSpriteAnimation(BossDieAnimationType type, float eraseTime, float waitTime, SpriteRenderer[] sprites)
	{
		// Normal leaves the sprites untouched; Erase fades them to transparent white, and any
		// other type fades them to gray.
		if (type == BossDieAnimationType.Normal) return;
		StartCoroutine(DieSpriteAnimation(type == BossDieAnimationType.Erase ? new Color(1f, 1f, 1f, 0f) : Color.gray, eraseTime, waitTime, sprites));
	}

	private IEnumerator DieSpriteAnimation(Color to, float eraseTime, float waitTime, SpriteRenderer[] sprites)
	{
		yield return new WaitForSeconds(waitTime);
		// Lerps from white by the elapsed fraction, so with eraseTime 0.5 and t 0.25 the sprites
		// are halfway there. If eraseTime is zero or less, the loop is skipped.
		for (float t = 0; t < eraseTime; t += Time.deltaTime)
		{
			foreach (var sprite in sprites) sprite.color = Color.Lerp(Color.white, to, t / eraseTime);
			yield return null;
		}
		// The loop usually ends before t reaches eraseTime, so the exact target color is set last.
		foreach (var sprite in sprites) sprite.color = to;
	}

	public void DestroyUnit()
	{
		// Deactivating the GameObject also stops coroutines started by this helper, such as a
		// running die fade.
		unitContext.NoticeDestroy();
		gameObject.SetActive(false);
	}

	// 向き

	private void LookAt(float direction)
	{
		var scale = transform.localScale;
		// Keeps the scale's magnitude and sets only its sign, so direction must be +1 or -1. For
		// example, scale.x -2 with direction 1 becomes 2.
		scale.x = Mathf.Abs(scale.x) * direction;
		transform.localScale = scale;
	}

	public void LookAtRegular()
	{
		LookAt(regularDirection);
	}

	public void LookAtNearestOther()
	{
		var nearest = SearchNearestInOthers();
		if (nearest == null) return;
		// Mathf.Sign returns 1 for zero, so a target at the same x makes the unit face right.
		LookAt(Mathf.Sign(nearest.center.x - _unit.center.x));
	}

	public bool IsRegularDirectionForward(BattleUnitBase target)
	{
		// True when the target is ahead along the regular direction or at the same x. For an enemy
		// (direction -1), a target at a smaller x counts as ahead.
		return (target.center.x - _unit.center.x) * regularDirection >= 0;
	}

	public float CalculateAngleOfXAxis(Vector3 from, Vector3 to)
	{
		// The x difference is made positive, so the angle is measured as if facing the target and
		// stays within -90 to 90 degrees. From (0,0) to (-1,1) it gives 45.
		return Mathf.Atan2(to.y - from.y, Mathf.Abs(to.x - from.x)) * Mathf.Rad2Deg;
	}

	public bool CanBack()
	{
		var stage = context.stage;
		// With walls disabled, backing up is always allowed.
		if (!stage.enabledWall) return true;
		float halfWidth = _unit.boxCollider2D.size.x / 2;
		float epsilon = context.setting.AI.wallColisionEpsilon;
		// Positive scale.x means facing right, so backing moves left and the collider's left edge
		// must stay more than epsilon inside the left wall. Otherwise the right edge is checked
		// against the right wall.
		if (transform.localScale.x > 0) return _unit.center.x - halfWidth > stage.leftSidePosition.x + epsilon;
		return _unit.center.x + halfWidth < stage.rightSidePosition.x - epsilon;
	}

	public bool IsPreserveDamageMotion()
	{
		// True until Time.time reaches the finish time stored on the runtime parameter.
		return Time.time < unitContext.parameter.damageMotionFinishTime;
	}

	// 索敵

	public HashSet<BattleUnitBase> GetOhters()
	{
		return context.GetOthersUnits(unitContext.parameter.type);
	}

	public HashSet<BattleUnitBase> GetOurs()
	{
		return context.GetOursUnits(unitContext.parameter.type);
	}

	private BattleUnitBase SearchBest(IEnumerable<BattleUnitBase> units, Func<BattleUnitBase, bool> filter, Func<BattleUnitBase, float> score)
	{
		// Returns the unit with the lowest score that passes filter, or null when the set is empty
		// or nothing passes. On a tie the first unit in iteration order is kept, because equal
		// scores are skipped.
		BattleUnitBase best = null;
		float bestScore = float.MaxValue;
		foreach (var u in units)
		{
			if (!filter(u)) continue;
			float s = score(u);
			if (s >= bestScore) continue;
			best = u;
			bestScore = s;
		}
		return best;
	}

	private BattleUnitBase SearchNearestInOthers(Func<BattleUnitBase, bool> filter)
	{
		// Scores by horizontal distance only; height is ignored.
		return SearchBest(GetOhters(), filter, u => Mathf.Abs(u.center.x - _unit.center.x));
	}

	public BattleUnitBase SearchNearestInOthers()
	{
		return SearchNearestInOthers(u => true);
	}

	public BattleUnitBase SearchTargetNearest()
	{
		return SearchNearestInOthers();
	}

	public BattleUnitBase SearchTargetUnitPreferInAir()
	{
		// Falls back to the nearest opponent of any kind when none is airborne; the
		// ground-preferring search below does the same.
		return SearchNearestInOthers(u => u.unitContext.parameter.isAir) ?? SearchNearestInOthers();
	}

	public BattleUnitBase SearchTargetUnitPreferOnGround()
	{
		return SearchTargetUnitOnlyOnGround() ?? SearchNearestInOthers();
	}

	public BattleUnitBase SearchTargetUnitOnlyOnGround()
	{
		return SearchNearestInOthers(u => !u.unitContext.parameter.isAir);
	}

	// 先頭: そのグループの進行方向に一番進んでいるユニット
	public BattleUnitBase SearchHeadInOthers()
	{
		// Opponents travel opposite to this unit's regular direction, so the lowest x times
		// direction is the one furthest along their way. For a player, that is the enemy with the
		// smallest x.
		return SearchBest(GetOhters(), u => true, u => u.center.x * regularDirection);
	}

	public BattleUnitBase SearchTailInOthers()
	{
		// Mirror of SearchHeadInOthers: picks the opponent furthest back along its own travel
		// direction.
		return SearchBest(GetOhters(), u => true, u => -u.center.x * regularDirection);
	}

	public BattleUnitBase SearchHeadInOurs(bool includeSelf)
	{
		// Scored by negative x times direction, so for a player the ally with the largest x wins.
		// With includeSelf false, this unit is dropped from the candidates.
		return SearchBest(GetOurs(), u => includeSelf || u != _unit, u => -u.center.x * regularDirection);
	}

	public BattleUnitBase SearchLowestHpInOurs()
	{
		// Compares current HP as a fraction of initial HP, so an ally at 50/200 (0.25) is picked
		// over one at 30/100 (0.3).
		return SearchBest(GetOurs(), u => true, u => u.unitContext.parameter.hp / (float)u.unitContext.initialParameter.hp);
	}

	public BattleUnitBase GetCurrentTargetUnitAtRegular()
	{
		var target = context.currentTargetUnit;
		// The battle's current target is returned only when it lies ahead in this unit's regular
		// direction; otherwise the result is null.
		return (target != null && IsRegularDirectionForward(target)) ? target : null;
	}

	// バリア

	public void StartInBarrierComponent()
	{
		// Reuses an existing component so repeated starts never stack copies; stopping only
		// disables it.
		var component = GetComponent<InBarrierComponent>();
		if (component == null)
		{
			component = gameObject.AddComponent<InBarrierComponent>();
		}
		component.enabled = true;
	}

	public void StopInBarrierComponent()
	{
		var component = GetComponent<InBarrierComponent>();
		if (component != null) component.enabled = false;
	}

	// ダメージ計算

	public bool IsUpperAttribute(UnitBattleAttribute attribute)
	{
		// Relies on the upper attributes forming one contiguous run in the enum, from UpperFire to
		// UpperDark.
		return attribute >= UnitBattleAttribute.UpperFire && attribute <= UnitBattleAttribute.UpperDark;
	}

	private UnitBattleAttribute BaseAttribute(UnitBattleAttribute attribute)
	{
		// Shifts an upper attribute back by the gap between UpperFire and Fire, which requires the
		// upper run to list elements in the same order as the base run. Base attributes pass
		// through unchanged.
		return IsUpperAttribute(attribute) ? attribute - (UnitBattleAttribute.UpperFire - UnitBattleAttribute.Fire) : attribute;
	}

	// 火→風→水→火、光⇔闇
	private static bool IsStrongAgainst(UnitBattleAttribute attack, UnitBattleAttribute defence)
	{
		switch (attack)
		{
		case UnitBattleAttribute.Fire: return defence == UnitBattleAttribute.Wind;
		case UnitBattleAttribute.Wind: return defence == UnitBattleAttribute.Water;
		case UnitBattleAttribute.Water: return defence == UnitBattleAttribute.Fire;
		case UnitBattleAttribute.Light: return defence == UnitBattleAttribute.Dark;
		case UnitBattleAttribute.Dark: return defence == UnitBattleAttribute.Light;
		default: return false;
		}
	}

	/// <summary>
	/// 攻撃属性(無ければ攻撃側ユニットの属性)と自分の属性の相性によるダメージ倍率
	/// </summary>
	public float CalculateAttributeFactor(BattleUnitBase attacker, UnitBattleAttribute attribute)
	{
		// An attack with no attribute of its own takes the attacker's initial attribute. If either
		// side still has none, the factor is neutral.
		if (attribute == UnitBattleAttribute.None) attribute = attacker.unitContext.initialParameter.attribute;
		var mine = unitContext.initialParameter.attribute;
		if (attribute == UnitBattleAttribute.None || mine == UnitBattleAttribute.None) return 1f;

		var ai = context.setting.AI;
		// Only the attack's upper flag chooses between the normal and the upper strong or weak
		// factors.
		bool upper = IsUpperAttribute(attribute);
		var attack = BaseAttribute(attribute);
		var defence = BaseAttribute(mine);
		if (IsStrongAgainst(attack, defence)) return upper ? ai.attributeUpperUpFactor : ai.attributeUpFactor;
		if (IsStrongAgainst(defence, attack)) return upper ? ai.attributeUpperDownFactor : ai.attributeDownFactor;
		// Same base element with different upper flags: an upper attack on a base defender uses
		// the same-type up factor, and a base attack on an upper defender uses the down factor.
		// Two uppers or two bases of one element stay at 1.
		if (attack == defence && upper != IsUpperAttribute(mine)) return upper ? ai.attributeSameTypeUpFactor : ai.attributeSameTypeDownFactor;
		return 1f;
	}

	/// <summary>
	/// 閾値を超えたコンボ数に応じたダメージ倍率
	/// </summary>
	public float CalculateComboFactor(int combo)
	{
		var ai = context.setting.AI;
		// Below the threshold the factor is 1, and with a positive exponent it is also 1 at the
		// threshold. Example: threshold 10, combo 15, beta 0.1, exponent 2 and alpha 0.5 give 1 +
		// 0.5 * 0.5^2 = 1.125.
		if (combo < ai.comboFactorThreshold) return 1f;
		return 1f + ai.comboFactorCoefficientAlpha * Mathf.Pow((combo - ai.comboFactorThreshold) * ai.comboFactorCoefficientBeta, ai.comboFactorExponent);
	}

	/// <summary>
	/// attacker がこのユニットに与えるダメージ
	/// </summary>
	public DamageData CalculateDamage(BattleUnitBase attacker, float factor, UnitBattleAttribute attribute)
	{
		var ai = context.setting.AI;
		var attackerContext = attacker.unitContext;
		int attack = attackerContext.GetEffectiveAttack(attribute);
		int defence = unitContext.GetEffectiveDefence(attribute);
		var data = new DamageData();

		// 基礎点 + 攻撃値の影響 - 防御値の影響
		float value = (attack + defence) * ai.baseDamageFactor + attack * ai.attackDamageFactor - defence * ai.defendDamageFactor;
		// Example raw value: attack 100, defence 50 and factors 0.1, 1, 1 give 15 + 100 - 50 = 65.
		// A negative raw value skips every later factor and returns a random int between the min
		// and max settings, both included, since the int Range excludes its upper bound. The text
		// type then stays at its default.
		if (value < 0)
		{
			data.damage = UnityEngine.Random.Range(ai.damageMinWhenValueIsMinus, ai.damageMaxWhenValueIsMinus + 1);
			return data;
		}

		float attributeFactor = CalculateAttributeFactor(attacker, attribute);
		// Multiplies the raw value by a random spread, a defence decay of beta raised to defence
		// over alpha, the caller's factor, the attribute factor and this defending unit's own
		// combo factor.
		float damage = value * UnityEngine.Random.Range(ai.randomFactorFrom, ai.randomFactorTo)
			* Mathf.Pow(ai.damageCoefficientBeta, defence / ai.damageCoefficientAlpha)
			* factor * attributeFactor * CalculateComboFactor(unitContext.parameter.combo);
		// The text type reflects only the attribute factor; a critical hit below overrides it.
		data.textType = attributeFactor > 1f ? DamageTextType.UpDamage : attributeFactor < 1f ? DamageTextType.DownDamage : DamageTextType.Normal;

		// The critical chance is the attacker's and is rolled after the text type is chosen.
		if (RandomUtility.IsHitPercent(attackerContext.GetEffectiveCriticalProbability()))
		{
			damage *= ai.criticalDamageFactor;
			data.textType = DamageTextType.Critical;
		}
		// The cast truncates toward zero, so 12.9 becomes 12.
		data.damage = (int)damage;
		return data;
	}

	/// <summary>
	/// Marks the data as forced. DealDamage may call this several times, so the last value set
	/// wins.
	/// </summary>
	private static void SetForceDamage(DamageData data, int damage)
	{
		data.damage = damage;
		data.isForce = true;
	}

	/// <summary>
	/// 攻撃を受けてHPを減らす。戻り値は与えたダメージ量
	/// </summary>
	public int DealDamage(AttackRangeTrigger trigger)
	{
		var attacker = trigger.unit;
		var attackerContext = attacker.unitContext;
		// The trigger's factor is scaled by the attacker's skill damage factor before the
		// calculation.
		var data = CalculateDamage(attacker, trigger.attackFactor * attacker.skillDamageFactor, trigger.attackAttribute);

		// Override order is the trigger's fixed damage, then the attacker's give debug value, then
		// this unit's receive debug value; the last one present wins.
		if (trigger.isUsingFixedDamage) SetForceDamage(data, trigger.fixedDamageValue);
		var give = attackerContext.parameter.DebugStatus.GiveFixedDamage;
		if (give != null) SetForceDamage(data, give.GetValue());
		var receive = unitContext.parameter.DebugStatus.ReceiveFixedDamage;
		if (receive != null) SetForceDamage(data, receive.GetValue());

		// Attacker effects run before defender effects. The damage after both is what HP loses,
		// what is shown and what is returned.
		data = attackerContext.ApplyDealDamageEffect(data, trigger, _unit);
		data = unitContext.ApplyDealedDamageEffect(data, trigger);

		unitContext.UpdateHp(-data.damage);
		ShowDamageText(data);
		attackerContext.NoticeDealDamage();
		unitContext.NoticeDealedDamage();

		// Records are kept only for hits by the player side: the largest single hit, a damage
		// capture coroutine, and on a kill the attack type and the enemy that fell.
		if (attackerContext.parameter.type == UnitType.Player)
		{
			var endData = context.endData;
			endData.maxDamage = Mathf.Max(endData.maxDamage, data.damage);
			StartCoroutine(context.captureDamage(data.damage));
			if (unitContext.parameter.isDead)
			{
				endData.lastAttackType = attackerContext.parameter.attackType;
				endData.lastAttackEnemyUnit = _unit;
			}
		}
		// 味方が倒れたときはとどめを刺した敵(負けたときのリザルトに出す)
		else if (unitContext.parameter.isDead && unitContext.parameter.type == UnitType.Player)
		{
			context.endData.lastAttackEnemyUnit = attacker;
		}
		if (context.logger != null)
		{
			// Logs the trigger's raw attack factor without the skill damage factor, and recomputes
			// the attribute factor for the log.
			context.logger.SaveDamageLog(attacker, _unit, trigger.attackFactor, CalculateAttributeFactor(attacker, trigger.attackAttribute), data);
		}
		return data.damage;
	}

	/// <summary>
	/// 状態異常の抽選: 攻撃側の確率効果、自分の耐性を反映する
	/// </summary>
	public void DealBadStatus(AttackRangeTrigger trigger)
	{
		var status = trigger.badStatus;
		var parameter = unitContext.parameter;
		// A unit holds one bad status at a time, so none is rolled while one is active. Dead or
		// protected units are skipped too.
		if (status == BadStatus.None || parameter.badStatus != null || parameter.isDead) return;
		if (unitContext.IsProtectBadStatus()) return;

		var attacker = trigger.unit;
		float probability = attacker.unitContext.ApplyBadStatusProbabilityEffect(trigger.badStatusProbability, status);
		// The resistance factor is looked up by the unit's resistance level for this status, then
		// adjusted by the unit's own effects.
		float resistance = BattlePageSetting.BadStatusSetting.resistanceFactors[(int)parameter.GetResistance(status)];
		resistance = unitContext.ApplyBadStatusResistanceFactorEffect(resistance, status);
		// The hit chance in percent is probability times one minus resistance; 40 with resistance
		// 0.25 gives 30.
		if (!RandomUtility.IsHitPercent(probability * (1f - resistance))) return;

		BadStatusComponent component;
		switch (status)
		{
		case BadStatus.Poison:       component = gameObject.AddComponent<PoisonStatus>(); break;
		case BadStatus.Paralysis:    component = gameObject.AddComponent<ParalysisStatus>(); break;
		case BadStatus.Curse:        component = gameObject.AddComponent<CurseStatus>(); break;
		case BadStatus.Petrifaction: component = gameObject.AddComponent<PetrifactionStatus>(); break;
		case BadStatus.Blindness:    component = gameObject.AddComponent<BlindnessStatus>(); break;
		case BadStatus.Silence:      component = gameObject.AddComponent<SilenceStatus>(); break;
		// Statuses without a component case here return without setting badStatus.
		default: return;
		}
		// Storing the component makes the guard above block further statuses while it is set.
		parameter.badStatus = component;
		StartCoroutine(ApplyAttackerEffect(component, attacker));
	}

	// 状態異常の Start で効果時間が決まってから攻撃側の効果を掛ける
	private IEnumerator ApplyAttackerEffect(BadStatusComponent component, BattleUnitBase attacker)
	{
		yield return null;
		// The component may already be destroyed a frame later, and Unity's null check covers
		// that.
		if (component != null) component.ApplyAttackerEffect(attacker);
	}

	// ダメージ表示

	public void ShowDamageText(DamageData data)
	{
		ShowDamageText(data.damage, data.textType);
	}

	public void ShowDamageText(int damage, DamageTextType type)
	{
		if (!CanShowDamageText()) return;
		_unit.effect.ShowDamageText(damage, GetTypeSetting(type));
	}

	public void ShowDamageText(DamageTextType type)
	{
		if (!CanShowDamageText()) return;
		_unit.effect.ShowDamageText(GetTypeSetting(type));
	}

	// 表示物はダメージテキストのプレハブがある場合のみ作られる
	private bool CanShowDamageText()
	{
		return _unit.effect != null && context.setting.damageText.damageTextPrefab != null;
	}

	private static DamageTypeSetting GetTypeSetting(DamageTextType type)
	{
		var settings = DamageTextSetting.damageTypeSettings;
		// Types beyond the settings table fall back to the first entry.
		return (int)type < settings.Length ? settings[(int)type] : settings[0];
	}

	// ドロップ抽選 (実際の生成は DropItemLoader)

	public void DrawDamageDropItem()
	{
		// Power items are capped per helper by _powerItemDropCount, and their chance grows
		// linearly with this unit's combo. For example, base 5 percent, combo 10 and factor 0.1
		// give 5 * 2 = 10 percent.
		var setting = context.setting.dropItem;
		var runtime = context.runtimeSetting;
		var parameter = unitContext.parameter;
		// コンボが続くほどパワーアイテムが出やすい
		if (_powerItemDropCount < setting.powerItemDropMax
			&& RandomUtility.IsHitPercent(runtime.powerItemDropProbability * (1f + parameter.combo * setting.powerItemDropComboFactor)))
		{
			parameter.powerRecoveryItemCount++;
			_powerItemDropCount++;
		}
		// No fever item drops during fever time, and after one drops no other can until
		// canDropFeverItem is set true again.
		if (context.canDropFeverItem && !context.isFeverTime && RandomUtility.IsHitPercent(runtime.feverTimeProbability))
		{
			parameter.feverTimeItemCount++;
			context.canDropFeverItem = false;
		}
	}

	public void DrawEnemyDeadDropItem()
	{
		var runtime = context.runtimeSetting;
		var parameter = unitContext.parameter;
		var dropItems = unitContext.initialParameter.dropItems;
		if (dropItems != null)
		{
			foreach (var item in dropItems)
			{
				// Each entry rolls on its own. Hits are keyed by master id in the end data, so a
				// repeated id overwrites the stored entry while the kill reward count still rises.
				if (!RandomUtility.IsHitPercent(item.dropRate)) continue;
				context.endData.getDropItems[item.dropItemMstId] = item;
				parameter.killRewardItemCount++;
			}
		}
		// All-power and HP items roll independently of the drop table and of each other.
		if (RandomUtility.IsHitPercent(runtime.allPowerItemDropProbability)) parameter.allPowerRecoveryItemCount++;
		if (RandomUtility.IsHitPercent(runtime.hpItemDropProbability)) parameter.hpRecoveryItemCount++;
	}

	public void PlayerDeadDropItem()
	{
		// A fallen player can drop only an HP item.
		if (RandomUtility.IsHitPercent(context.runtimeSetting.hpItemDropProbability)) unitContext.parameter.hpRecoveryItemCount++;
	}
}
