/*
 * A single animator state's action that sets the animator state back to Idle on entry and on every
 * frame. It then forwards to replaceable handlers, which do nothing unless assigned.
 */
using System;
using UnityEngine;

public class AutoDisableFlagUnitAction : UnitActionComponent {
	 public Animator animator;
	 protected BattleUnitBase unit;

	 public Action<AnimatorStateInfo> OnStartHandler = UnitActionHandler.DoNothing;
	 public Action OnFrameHander = UnitActionHandler.DoNothing;
	 public Action<AnimatorStateInfo> OnFinishHandler = UnitActionHandler.DoNothing;

	 /// <summary>
	 /// unit and animator are only fetched in Unity's Start, so the handlers need that to have run
	 /// first.
	 /// </summary>
	 void Start() {
		  unit = GetComponent<BattleUnitBase>();
		  this.animator = GetComponent<Animator>();
	 }

	 public override void OnFrame() {
		  unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
		  OnFrameHander();
	 }

	 public override void OnStart(AnimatorStateInfo prev) {
		  unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
		  OnStartHandler(prev);
	 }

	 public override void OnFinish(AnimatorStateInfo next) {
		  OnFinishHandler(next);
	 }
}
