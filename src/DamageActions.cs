/*
 * Processes an incoming hit: damage, bad status, enemy drop, hit effects, and then either the
 * damage motion with voice and knockback or nothing when super armor absorbs the hit. Super armor
 * uses a rate per animator state, keyed by hash, which can rise during a combo. The damage states
 * wait until the motion time has passed, the unit is nearly still and it is on the ground. Then
 * the unit is restored to ground material and either OnDie fires or the unit returns to Idle.
 * Subclasses change the outcome by overriding the protected virtual hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 被ダメージの行動の様々な種別を取り扱うクラス。
/// </summary>
public class DamageActions : UnitActionsComponent {
	 public event Action OnStart;
	 public event Action OnDie;

	 protected BattleUnitRuntimeParameter parameter;
	 protected BattleUnitRuntimeParameter attackerParameter;
	 float _groundHeight;
	 AISetting _setting;

	 /// <summary>
	 /// Keys are hashes of "Base Layer." plus the state name. A state with no entry reads as rate 0
	 /// in IsSuperArmor.
	 /// </summary>
	 Dictionary<int, float> _superArmorRate = new Dictionary<int, float>();

	 /// <summary>
	 /// attacksRate[0] maps to "attack" and attacksRate[i] to "attack" followed by i+1. Example:
	 /// {0.1, 0.2, 0.3} sets attack 0.1, attack2 0.2 and attack3 0.3. With a null or empty array,
	 /// only the normal states get a rate.
	 /// </summary>
	 public void InitNormalSuperArmor(float normalRate, float[] attacksRate) {
		  foreach (var animeName in UnitAI.normalAnimeNames) {
				AddSuperArmorRate(animeName, normalRate);
		  }

		  if (attacksRate == null || attacksRate.Length == 0) {
				return;
		  }

		  AddSuperArmorRate("attack", attacksRate[0]);
		  for (int i = 1; i < attacksRate.Length; i++) {
				AddSuperArmorRate("attack" + (i + 1), attacksRate[i]);
		  }
	 }

	 /// <summary>
	 /// The normal states are written too, so calling this after InitNormalSuperArmor replaces
	 /// their normal rate with the skill rate.
	 /// </summary>
	 public void InitSkillSuperArmor(float rate) {
		  foreach (var animeName in UnitAI.skillAnimeNames) {
				AddSuperArmorRate(animeName, rate);
		  }
		  foreach (var animeName in UnitAI.normalAnimeNames) {
				AddSuperArmorRate(animeName, rate);
		  }
	 }

	 private void AddSuperArmorRate(string animeName, float rate) {
		  _superArmorRate[UnityEngine.Animator.StringToHash("Base Layer." + animeName)] = rate;
	 }

	 protected override void OnInit() {
		  AddAction("damage", new UnitActionHandler (OnStartDamage, OnFrameDamage, UnitActionHandler.DoNothing));
		  AddAction("damage_end", new UnitActionHandler (OnFrameDamageEnd));
		  this.parameter = unitContext.parameter;
		  this._groundHeight = battleContext.stage.groundLineHeight;
		  _setting = battleContext.setting.AI;
	 }

	 //ダメージアクション
	 public void StartAction(AttackRangeTrigger trigger) {
		  // Dead units ignore further hits entirely.
		  if (unitContext.parameter.isDead) {
				return;
		  }
		  
		  // The attacker's parameter is stored before any dealing, because overrides such as the
		  // penetration calculation read it.
		  attackerParameter = trigger.unit.unitContext.parameter;
		  unit.IncrementCombo(trigger);
		  int damage = DealDamage(trigger);
		  DealBadStatus(trigger);
		  
		  // MultiHit attacks skip the per-hit drop roll.
		  if (unitContext.parameter.type == UnitType.Enemy && attackerParameter.attackType != AttackType.MultiHit) {
				unit.helper.DrawDamageDropItem();
		  }

		  ShowDamageEffect(trigger);
		  trigger.OnHitEffect();

		  // The stored knockback is cleared on every hit, so only a knockback dealt by this hit
		  // remains for BackActions to see.
		  unitContext.parameter.knockBackInitialVelocity = Vector2.zero;
		  // A killing hit always plays the damage motion and skips super armor, voice and
		  // knockback.
		  if (unitContext.parameter.isDead) {
				StartDamageMotion(trigger);
				return;
		  }
		  // Armor damage is dealt before the check, so a hit that causes a break in a subclass
		  // already counts as unarmored.
		  DealSuperArmorDamage(trigger);
		  // allowOverKill makes every hit play the motion, whatever the armor.
		  if (!unitContext.parameter.allowOverKill && IsSuperArmor(damage)) {
				return;
		  }

		  StartDamageMotion(trigger);
		  unit.voice.PlayDamageVoice();
		  DealKnockBack(trigger);
	 }

	 void StartDamageMotion(AttackRangeTrigger trigger) {
		  unit.helper.SetAnimatorState(UnitAnimatorState.DamageStart);
		  // The finish time is at least one maximum frame delta ahead. A motionTime of 0 therefore
		  // still keeps the motion for Time.maximumDeltaTime.
		  parameter.damageMotionFinishTime = Time.time + Mathf.Max(trigger.motionTime, Time.maximumDeltaTime);
	 }

	 /// <returns>与えたダメージ数。</returns>
	 protected virtual int DealDamage(AttackRangeTrigger trigger) {
		  return unit.helper.DealDamage(trigger);
	 }

	 /// <returns>与えたダメージ数。</returns>
	 protected virtual int DealSuperArmorDamage(AttackRangeTrigger trigger) {
		  return 0;
	 }

	 protected virtual void DealBadStatus(AttackRangeTrigger trigger) {
		  unit.helper.DealBadStatus(trigger);
	 }

	 /// <summary>
	 /// Velocity is force divided by mass, along the angle in degrees. x follows the attacker's
	 /// facing sign, and y is divided by 1.2 per unit of height. Example: force 10, mass 2 and
	 /// angle 90 give (0, 5), and at a height of 1 the y becomes about 4.17.
	 /// </summary>
	 protected virtual void DealKnockBack(AttackRangeTrigger trigger) {
		  if (trigger.knockBackForce == 0f) {
				return;
		  }
		  float knockAngle = trigger.knockBackAngle * Mathf.Deg2Rad;
		  float knockVelocity = trigger.knockBackForce / rigidbody2D.mass;
		  var velocity = new Vector2(knockVelocity * Mathf.Cos(knockAngle), knockVelocity * Mathf.Sin(knockAngle));
		  velocity.x *= Mathf.Sign(trigger.unit.transform.lossyScale.x);
		  velocity.y *= Mathf.Pow(1.2f, -transform.localPosition.y);
		  rigidbody2D.velocity = velocity;
		  unitContext.parameter.knockBackInitialVelocity = velocity;

		  // A grounded unit pushed purely sideways keeps its normal material and stays out of the
		  // air.
		  if (!unitContext.parameter.isAir && Mathf.Abs(velocity.y) < Single.Epsilon) {
				return;
		  }

		  collider2D.sharedMaterial = battleContext.setting.AI.damageUnitMaterial;
		  collider2D.enabled = false;
		  collider2D.enabled = true;
		  unitContext.parameter.isAir = true;
		  return;
	 }

	 /// <summary>
	 /// Forced armor wins first. Otherwise a hit is absorbed when damage is below max hp times the
	 /// state's rate, plus a per-second increase once a combo has run past the start time. Example:
	 /// hp 1000 and rate 0.1 absorb hits below 100. In a combo 3 s old, with a start time of 1 and
	 /// 0.05 per second, the rate becomes 0.2, so hits below 200 are absorbed.
	 /// </summary>
	 protected virtual bool IsSuperArmor(int damage) {
		  if (unitContext.IsForceSuperArmor()) {
				return true;
		  }
		  var info = animator.GetCurrentAnimatorStateInfo(0);
		  float rate;
		  _superArmorRate.TryGetValue(info.nameHash, out rate);

		  var param = unitContext.parameter;
		  var setting = unit.aiSetting;
		  if (param.combo > 0) {
				float waitTime = Time.time - param.ongoingComboStartTime;
				float accessionValue = Mathf.Max(0, waitTime - setting.enemySuperArmorAccessionStartTime) * setting.enemySuperArmorAccessionValuePerSecond;
				rate += accessionValue;
		  }
		  return damage < unitContext.initialParameter.hp * rate;
	 }

	 private void OnStartDamage(AnimatorStateInfo info) {
		  unit.helper.SetAnimatorState(UnitAnimatorState.DamageEnd);
		  if (OnStart != null) {
				OnStart();
		  }
	 }

	 private void OnFrameDamage() {
		  unit.helper.SetAnimatorState(UnitAnimatorState.DamageEnd);
		  OnFrameDamageEnd();
	 }

	 /// <summary>
	 /// All three waits must pass in the same frame before the unit is treated as grounded: the
	 /// motion time, a squared velocity within velocityEpsilon, and a height within
	 /// groundColisionEpsilon of the ground line.
	 /// </summary>
	 private void OnFrameDamageEnd() {
		  if (unitContext.parameter.damageMotionFinishTime > Time.time) {
				return;
		  }

		  if (rigidbody2D.velocity.sqrMagnitude > _setting.velocityEpsilon) {
				return;
		  }

		  if (unit.height - _groundHeight > _setting.groundColisionEpsilon) {
				return;
		  }
		  unitContext.parameter.isAir = false;
		  collider2D.sharedMaterial = battleContext.setting.AI.normalUnitMaterial;
		  collider2D.enabled = false;
		  collider2D.enabled = true;

		  // A dead unit with no OnDie subscriber goes through the else branch instead.
		  if (parameter.isDead && OnDie != null) {
				OnDie();
		  } else {
				// Both the subclass hook and the context must allow finishing. Otherwise the unit
				// stays in the damage state and the check runs again next frame.
				if (!ShouldFinishDamageMotion()) {
					 return;
				}
				if (!unitContext.IsFinishDamageMotion()) {
					 return;
				}
				unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
		  }
	 }

	 /// <summary>
	 /// 終了していいときにtrue
	 /// </summary>
	 protected virtual bool ShouldFinishDamageMotion() {
		  return true;
	 }

	 /// <summary>
	 /// The effect object needs an EffectLoader component when it is set.
	 /// </summary>
	 private void ShowDamageEffect(AttackRangeTrigger trigger) {
		  if (trigger.effect == null) {
				return;
		  }
		  var effectLoader = trigger.effect.GetComponent<EffectLoader>();
		  effectLoader.Load(unit);
	 }

	 static void EmptyAction() {

	 }
}
