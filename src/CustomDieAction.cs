/*
 * A die variant that plays the Die animation with the die voice instead of the base damage-state
 * fade. Any frame spent in the "destory" state destroys the unit.
 */
using UnityEngine;

// 死ぬ直前の行動の様々な種別を取り扱う
public class CustomDieAction : DieActions {
	 bool _useDieAnimation;

	 /// <summary>
	 /// Registered as "destory", matching the spelling that animeNames lists.
	 /// </summary>
	 protected override void OnInit() {
		  // OnInit is replaced without calling the base, so the base "damage" and "damage_end"
		  // handlers are not registered by this class.
		  AddAction("die", new UnitActionHandler(OnStartDie, UnitActionHandler.DoNothing, UnitActionHandler.DoNothing));
		  AddAction("destory", new UnitActionHandler(OnFrameDestory));
		  _useDieAnimation = unit.animationSetting.useDieAnimation;
	 }

	 protected override void StartAnimation() {
		  unit.helper.SetAnimatorState(UnitAnimatorState.Die);
		  unit.voice.PlayDieVoice();
	 }

	 private void OnStartDie(AnimatorStateInfo info) {
		  unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
	 }

	 private void OnFrameDestory() {
		  DestoryUnit();
	 }
}
