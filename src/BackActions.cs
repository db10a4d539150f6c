/*
 * Steps the unit backward along x. StartAction chooses a step length and speed, then enters
 * BackStart. Each frame of the back state sets velocity away from the facing direction until the
 * step is covered or backing is no longer allowed. When the state is left, velocity is cleared
 * unless the next state is a damage state carrying a knockback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BackActions : UnitActionsComponent {
	 AISetting _setting;
	 float _startPosition;
	 float _stepDistance;
	 float _stepVelocity;
	 /// <summary>
	 /// With the default of infinity, a normal step never ends by distance. Also, the fast-back
	 /// check in DecideStepDistance always falls back to the normal step.
	 /// </summary>
	 public float distance = float.PositiveInfinity;

	 /// <summary>
	 /// Holds hashes of "Base Layer." plus each damage state name, so OnFinishBack can tell whether
	 /// the back state was left for a damage state.
	 /// </summary>
	 HashSet<int> _damageAnimeHash = new HashSet<int>();

	 public event Action OnStart;

	 protected override void OnInit() {
		  AddAction("back", new UnitActionHandler(OnStartBack, OnFrameBack, OnFinishBack));
		  foreach (string damageAnimeName in UnitAI.damageAnimeNames) {
				_damageAnimeHash.Add(UnityEngine.Animator.StringToHash("Base Layer." + damageAnimeName));
		  }
		  _setting = battleContext.setting.AI;
	 }

	 public bool StartAction() {
		  if (!unit.helper.CanBack()) {
				return false;
		  }

		  DecideStepDistance();

		  _startPosition = transform.position.x;
		  unit.helper.LookAtRegular();
		  unit.helper.SetAnimatorState(UnitAnimatorState.BackStart);

		  return true;
	 }
	 
	 /// <summary>
	 /// Fast back is only used when the chosen target lies at least distance behind the unit,
	 /// measured on the side opposite the unit's type direction. The step then covers the gap,
	 /// capped at distance times fastBackMaxMultiple, and speed scales with the step. Example: a
	 /// player with distance 2, multiple 2 and a target 5 behind gets a step of min(5, 4) = 4 at
	 /// twice the unit speed.
	 /// </summary>
	 void DecideStepDistance() {
		  if (!_setting.enableFastBack) {
				SetNormalDistaince();
				return;
		  }

		 BattleUnitBase target;
		 if (unitContext.shouldUseTargetUnit) {
			  target = battleContext.currentTargetUnit;
		 } else if (battleContext.isBossBattle) {
			  target = unit.helper.SearchTailInOthers();
		 } else {
			  target = unit.helper.SearchHeadInOthers();
		 }
		 if (target == null || unit.helper.IsRegularDirectionForward(target)) {
				SetNormalDistaince();
				return;
		  }

		 float factor = (unitContext.parameter.type == UnitType.Player) ? 1 : -1;
		  float backRangeOutDistance = factor * (target.center.x - unit.center.x);
		  if (backRangeOutDistance > -distance) {
				SetNormalDistaince();
				return;
		  }
		  _stepDistance = Math.Min(-backRangeOutDistance, distance * _setting.fastBackMaxMultiple);
		  _stepVelocity = unitContext.parameter.speed * _stepDistance / distance;
	 }

	 void SetNormalDistaince() {
		  _stepDistance = distance;
		  _stepVelocity = unitContext.parameter.speed;
	 }

	 protected virtual void OnStartBack(AnimatorStateInfo info) {
		  if (OnStart != null) {
				OnStart();
		  }
	 }

	 protected virtual void OnFrameBack() {
		  // While a damage motion is preserved, velocity is left alone, so knockback set elsewhere
		  // keeps moving the unit.
		  if (unit.helper.IsPreserveDamageMotion()) {
				return;
		  }

		  if (!unit.helper.CanBack()) {
				StopBack();
				return;
		  }

		  if (Mathf.Abs(transform.position.x - _startPosition) > _stepDistance) {
				StopBack();
				return;
		  }
		  // The sign of the negated localScale.x points away from where the unit faces.
		  float backFactor = Mathf.Sign(-transform.localScale.x);
		  rigidbody2D.velocity = new Vector2(backFactor * _stepVelocity, 0);
	 }

	 protected void StopBack() {
		  unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
		  rigidbody2D.velocity = Vector2.zero;
	 }

	 /// <summary>
	 /// Velocity survives only when the next state is a damage state and DamageActions stored a
	 /// nonzero knockback velocity for this hit. In every other case the unit stops.
	 /// </summary>
	 private void OnFinishBack(AnimatorStateInfo next) {
		  if (unitContext.parameter.isDead) {
				rigidbody2D.velocity = Vector2.zero;
				return;
		  }
		  if (!_damageAnimeHash.Contains(next.nameHash)) {
				rigidbody2D.velocity = Vector2.zero;
				return;
		  }
		  if (unitContext.parameter.knockBackInitialVelocity == Vector2.zero) {
				rigidbody2D.velocity = Vector2.zero;
		  }
		  return;
	 }
}
