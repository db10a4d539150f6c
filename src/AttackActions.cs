/*
 * Handles the three attack animation states with shared start and finish handlers. StartAction
 * stores the target, faces the regular direction, picks one of three attack motions by weight and
 * notifies the unit context. When the attack state is left, the self effect stops, the context is
 * told, the target is cleared and OnFinish fires. The range checks compare horizontal distance
 * only.
 */
using System;
using UnityEngine;

public class AttackActions : UnitActionsComponent {
	 /// <summary>
	 /// Weights line up with attackMotions by index. When the array is null or empty, Attack1 is
	 /// always chosen.
	 /// </summary>
	 public int[] motionWeight;
	 public event Action OnStart;
	 public event Action OnFinish;

	 private static UnitAnimatorState[] attackMotions = new UnitAnimatorState[] {
		  UnitAnimatorState.Attack1,
		  UnitAnimatorState.Attack2,
		  UnitAnimatorState.Attack3,
	 };

	 protected BattleUnitBase targetUnit;
	 AISetting _setting;
	 float _rangeDistance;
	 
	 protected override void OnInit () {
		  AddAction("attack", new UnitActionHandler(OnStartAttack, UnitActionHandler.DoNothing, OnFinishAttack));
		  AddAction("attack2", new UnitActionHandler(OnStartAttack, UnitActionHandler.DoNothing, OnFinishAttack));
		  AddAction("attack3", new UnitActionHandler(OnStartAttack, UnitActionHandler.DoNothing, OnFinishAttack));
		  this._setting = battleContext.setting.AI;
	 }

	 public void SetAttackRange(TargetRangeTrigger range) {
		  this._rangeDistance = range.distance;
	 }

	 /// <summary>
	 /// Half the target's box width is added, so the range reaches the target's edge rather than
	 /// its center. Example: range 2 and a target width of 1 mean a hit counts when the distance is
	 /// below 2.5.
	 /// </summary>
	 public bool IsInAttackRange(BattleUnitBase target) {
		  float distance = Mathf.Abs(transform.position.x - target.center.x);
		  return distance < _rangeDistance + target.boxCollider2D.size.x / 2f;
	 }

	 /// <summary>
	 /// Works like IsInAttackRange, but the range is scaled by attackRangeStopMoveFactor from the
	 /// AI setting before the half width is added.
	 /// </summary>
	 public bool IsInAttackMoveStopRange(BattleUnitBase target) {
		  float distance = Mathf.Abs(transform.position.x - target.center.x);
		  return distance < _rangeDistance * _setting.attackRangeStopMoveFactor + target.boxCollider2D.size.x / 2f;
	 }

	 public void StartAction(BattleUnitBase target) {
		  targetUnit = target;
		  this.StartAnimation();
	 }

	 protected virtual void StartAnimation() {
		  unit.helper.LookAtRegular();
		  int motionIndex = 0;
		  if (motionWeight != null && motionWeight.Length > 0) {
				motionIndex = RandomUtility.RandomIndexUsingWeight(motionWeight);
		  }
		  unit.helper.SetAnimatorState(attackMotions[motionIndex]);
		  unit.component.StartSelfEffect();
		  unitContext.NoticeStartAttack(targetUnit);
	 }

	 /// <summary>
	 /// Once the attack state has been entered, the animator state is set back to Idle before
	 /// OnStart is raised.
	 /// </summary>
	 private void OnStartAttack(AnimatorStateInfo info) {
		  unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
		  NoticeOnStart();
		  return;
	 }

	 protected void NoticeOnStart() {
		  if (OnStart != null) {
				OnStart();
		  }
	 }

	 /// <summary>
	 /// The target is cleared after NoticeFinishAttack, so the context is notified while targetUnit
	 /// still holds the attacked unit.
	 /// </summary>
	 protected void OnFinishAttack(AnimatorStateInfo next) {
		  unit.component.StopSelfEffect();
		  unitContext.NoticeFinishAttack();
		  targetUnit = null;
		  if (OnFinish != null) {
				OnFinish();
		  }
	 }
}
