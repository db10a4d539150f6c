/*
 * Runs a unit's appear mode. Entering the mode stops the unit, allows overkill and plays the
 * Appear animation. The animation's start shows the unit, turns it to its regular facing and flags
 * the boss appearance as playing. Its finish clears that flag and notifies the battle context.
 * Leaving the mode turns overkill off, and a request to finish the mode is always granted at once.
 */
using UnityEngine;

/// <summary>
/// 登場演出(ボス登場)のAI。appear モーションの終了でボス登場完了を通知する
/// </summary>
public class AppearAI : UnitAI
{
	protected override void OnStart()
	{
		base.OnStart();
		AddAction("appear", new UnitActionHandler(OnStartAppear, UnitActionHandler.DoNothing, OnFinishAppear));
	}

	protected override void OnEnableMode()
	{
		base.OnEnableMode();
		rigidbody2D.velocity = Vector2.zero;
		unitContext.parameter.allowOverKill = true;
		unit.helper.SetAnimatorState(UnitAnimatorState.Appear);
	}

	protected override void OnDisableMode()
	{
		unitContext.parameter.allowOverKill = false;
	}

	private void OnStartAppear(AnimatorStateInfo info)
	{
		battleContext.isBossAppearAnimationPlaying = true;
		unit.Show();
		unit.helper.LookAtRegular();
	}

	private void OnFinishAppear(AnimatorStateInfo info)
	{
		battleContext.isBossAppearAnimationPlaying = false;
		battleContext.NoticeFinishBossAppear();
	}

	protected override void OnRecivedFinishModeRequest(BattleUnitMode mode)
	{
		AllowFinishMode();
	}
}
