/*
 * Dispatches animator states to UnitAction handlers looked up by state hash. Each Update outside a
 * transition compares the state with the previous frame's. On a change, the old state's OnFinish
 * runs, then the new state's OnStart; otherwise OnFrame runs. FixedUpdate first pushes the unit
 * back inside the walls and above the ground, then runs OnPhysicsFrame. Heal and recovery item
 * effects are also handled here, and the damage handler type is chosen per unit.
 */
using UnityEngine;

public abstract class UnitAI : UnitAIBase {
	 protected BattleUnit unit;
	 protected BattleUnitContext unitContext;
	 protected AnimatorStateInfo preFrameAnimatorState;

	 /// <summary>
	 /// Every state the unit can enter needs a handler, because OnUpdate reads actions with the
	 /// indexer. InitActions fills any name here that is still unregistered with
	 /// EmptyUnitAction.instance.
	 /// </summary>
	 public static string[] animeNames = new string[] {
		  "idle",
		  "attack",
		  "attack2",
		  "attack3",
		  "attack_air",
		  "forward_start",
		  "forward",
		  "forward_end",
		  "back_start",
		  "back",
		  "back_end",
		  "skill",
		  "jump_start",
		  "jump",
		  "skill_air",
		  "fall",
		  "fall_end",
		  "ultraskill_start",
		  "ultraskill",
		  "damage",
		  "damage_end",
		  "die",
		  "destory",
		  "appear",
	 };

	 /// <summary>
	 /// DamageActions gives these states the normal super armor rate.
	 /// </summary>
	 public static string[] normalAnimeNames = new string[] {
		  "idle",
		  "forward_start",
		  "forward",
		  "forward_end",
		  "back_start",
		  "back",
		  "back_end",
	 };

	 public static string[] skillAnimeNames = new string[] {
		  "skill",
		  "jump_start",
		  "jump",
		  "skill_air",
		  "fall",
		  "fall_end",
	 };

	 public static string[] ignoreSwitchModeAnimeNames = new string[] {
		  "damage",
		  "damage_end",
		  "die",
		  "destory",
	 };

	 /// <summary>
	 /// BackActions uses these to keep knockback velocity when leaving the back state.
	 /// </summary>
	 public static string[] damageAnimeNames = new string[] {
		  "damage",
		  "damage_end",
	 };

	 protected override void OnStart() {
		  unit = GetComponent<BattleUnit>();
		  this.battleContext = unit.battleContext;
		  this.unitContext = unit.unitContext;
		  this.brain = unit.brain;
	 }

	 /// <summary>
	 /// The state at enabling time becomes the baseline, so a state that is already running only
	 /// gets OnFrame and no fresh OnStart.
	 /// </summary>
	 protected override void OnEnableMode() {
		  preFrameAnimatorState = animator.GetCurrentAnimatorStateInfo(0);
	 }

	 protected override void InitActions() {
		  foreach (string animeName in animeNames) {
				UnitAction action;
				actions.TryGetValue(GetAnimatorHash(animeName), out action);
				if (action != null) {
					 continue;
				}
				AddAction(animeName, EmptyUnitAction.instance);
		  }
	 }

	 protected override void OnUpdate() {
		  // During a transition no handler runs and the baseline is kept, so a change is reported
		  // once the transition has finished.
		  if (animator.IsInTransition(0)) {
				return;
		  }

		  AnimatorStateInfo currentAnimatorState = animator.GetCurrentAnimatorStateInfo(0);
		  UnitAction currentAction = this.actions[currentAnimatorState.nameHash];
		  if (preFrameAnimatorState.nameHash != currentAnimatorState.nameHash) {
				// The previous state's handler finishes before the new one starts, and each
				// receives the other state's info.
				UnitAction prevAction = this.actions[preFrameAnimatorState.nameHash];
				prevAction.OnFinish(currentAnimatorState);
				currentAction.OnStart(preFrameAnimatorState);
		  } else {
				currentAction.OnFrame();
		  }

		  preFrameAnimatorState = currentAnimatorState;
	 }

	 protected override void OnFixedUpdate() {
		  ForceRemoveWallInside();

		  if (animator.IsInTransition(0)) {
				return;
		  }

		  AnimatorStateInfo currentAnimatorState = animator.GetCurrentAnimatorStateInfo(0);
		  UnitAction currentAction = this.actions[currentAnimatorState.nameHash];
		  currentAction.OnPhysicsFrame();
	 }

	 /// <summary>
	 /// The heal amount is 50 plus 0.4 times the attacker's attack times attackFactor, truncated.
	 /// Example: attack 100 and factor 1.5 heal 110. hp is only raised below the maximum, but the
	 /// text and effect show either way, and a unit at 0 hp gets nothing.
	 /// </summary>
	 public override void OnHeal(AttackRangeTrigger trigger) {
		  var parameter = unitContext.parameter;
		  if (parameter.hp == 0) {
				return;
		  }

		  var attackerParameter = trigger.unit.unitContext.parameter;
		  float attack = attackerParameter.attack * 0.4f * trigger.attackFactor;
		  float defence = parameter.defence * 0.4f;
		  int damage = (int)(50f + attack);
		  if (parameter.hp < unitContext.initialParameter.hp) {
				unitContext.UpdateHp(damage);
		  }
		  this.HeadBadStatus(trigger);
		  unit.helper.ShowDamageText(damage, DamageTextType.Heal);
		  this.ShowHealEffect(trigger);
	 }

	 /// <summary>
	 /// The current bad status ends only when the trigger lists a cure for that status and its
	 /// probability roll hits.
	 /// </summary>
	 private void HeadBadStatus(AttackRangeTrigger trigger) {
		  if (trigger.healBadStatus.Length == 0) {
				return;
		  }
		  if (unitContext.parameter.badStatus == null) {
				return;
		  }
		  var healBadStatus = trigger.GetHealBadStatus(unitContext.parameter.badStatus.status);
		  if (healBadStatus == null) {
				return;
		  }
		  if (!RandomUtility.IsHitPercent(healBadStatus.probability)) {
				return;
		  }
		  unitContext.parameter.badStatus.ForceFinish();
	 }

	 /// <summary>
	 /// Amounts below 1 shrink by the decrease factor raised to esotericSkillCount. Example: 0.5
	 /// with factor 0.8 and a count of 2 gives 0.32. Amounts of 1 or more apply unchanged.
	 /// </summary>
	 public override void OnRecoverPower(RecoveryItemRangeTrigger trigger) {
		  float point;
		  if (trigger.point < 1f) {
				float factor = Mathf.Pow(battleContext.setting.dropItem.powerItemRecoveryDecreaseFactor, unitContext.parameter.esotericSkillCount);
				point = trigger.point * factor;
		  } else {
				point = trigger.point;
		  }
		  unitContext.UpdateUltraSkillPower(point);
		  unit.effect.itemRecoveryEffect.Load();
	 }

	 public override void OnRecoverHp(RecoveryItemRangeTrigger trigger) {
		  var parameter = unitContext.parameter;
		  if (parameter.hp == 0) {
				return;
		  }
		  // point is a fraction of max hp. Example: 0.25 of 1000 requests 250, and the amount
		  // UpdateHp returns decides whether the text and effect appear.
		  int healHp = unitContext.UpdateHp((int)(trigger.point * unitContext.initialParameter.hp));
		  if (healHp <= 0) {
				return;
		  }
		  unit.helper.ShowDamageText(healHp, DamageTextType.Heal);
		  unit.effect.itemRecoveryEffect.Load();
	 }

	 public override void OnFeverTime(RecoveryItemRangeTrigger trigger) {
		  Debug.Log("UnitAI OnFeverTime");
		  unit.effect.itemRecoveryEffect.Load();
		  battleContext.battleFeverComponent.NoticeFever(false);
	 }


	 private void ShowHealEffect(AttackRangeTrigger trigger) {
		  if (trigger.effect == null) {
				return;
		  }
		  var effectLoader = trigger.effect.GetComponent<EffectLoader>();
		  effectLoader.Load(unit);
	 }

	 /// <summary>
	 /// Players use the base handler. Other unit types use ArmorBreakDamageActions when they start
	 /// with super armor points, and NoArmorDamageActions otherwise.
	 /// </summary>
	 public DamageActions AddDamageActionsComponent() {
		  if (unitContext.parameter.type == UnitType.Player) {
				return AddActionsComponent<DamageActions>();
		  } else if (unitContext.initialParameter.superArmorPoint > 0) {
				return AddActionsComponent<ArmorBreakDamageActions>();
		  } else {
				return AddActionsComponent<NoArmorDamageActions>();
		  }
	 }

	 /// <summary>
	 /// Each check uses the center read before any correction. When the box crosses the left wall,
	 /// the right wall, or sinks below the ground, the position is moved back and the velocity
	 /// along that axis is zeroed.
	 /// </summary>
	 public void ForceRemoveWallInside() {
		  BattleStage stage = battleContext.stage;
		  if (!stage.enabledWall) {
				return;
		  }
		  var boxCollider = unit.boxCollider2D;
		  var unitCenter = unit.center;
		  var unitPosition = transform.position;
		  var unitVelocity = transform.rigidbody2D.velocity;
		  if (unitCenter.x - boxCollider.size.x / 2f < stage.leftSidePosition.x) {
				unitPosition.x = stage.leftSidePosition.x - Mathf.Abs(boxCollider.center.x) + boxCollider.size.x / 2f + Mathf.Abs(boxCollider.center.x) * 2f;
				transform.position = unitPosition;
				unitVelocity.x = 0f;
				transform.rigidbody2D.velocity = unitVelocity;
		  }
		  if (stage.rightSidePosition.x < unitCenter.x + boxCollider.size.x / 2f) {
				unitPosition.x = stage.rightSidePosition.x - Mathf.Abs(boxCollider.center.x) - boxCollider.size.x / 2f - Mathf.Abs(boxCollider.center.x) * 2f;
				unitVelocity.x = 0f;
				transform.position = unitPosition;
				transform.rigidbody2D.velocity = unitVelocity;
		  }
		  if (unitCenter.y + boxCollider.size.y / 2f < stage.ground.transform.position.y) {
				unitPosition.y = stage.ground.transform.position.y + boxCollider.size.y / 2f;
				transform.position = unitPosition;
				unitVelocity.y = 0f;
				transform.rigidbody2D.velocity = unitVelocity;
		  }
	 }

	 /// <summary>
	 /// Disabling the component stops Update and FixedUpdate, so no state handlers run until it is
	 /// enabled again.
	 /// </summary>
	 public void PrepareApply() {
		  enabled = false;
	 }
}
