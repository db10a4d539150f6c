/*
 * Adds an air attack to the inherited attack actions. A target below the configured angle gets the
 * base attack, while a higher target gets the air attack state and the unit's self effect.
 */
using UnityEngine;

public class AirAttackActions : AttackActions
{
	private AISetting _setting;

	protected override void OnInit()
	{
		base.OnInit();
		AddAction("attack_air", new UnitActionHandler(OnStartAttackAir, UnitActionHandler.DoNothing, OnFinishAttack));
		_setting = battleContext.setting.AI;
	}
	
	protected override void StartAnimation()
	{
		float angle = unit.helper.CalculateAngleOfXAxis(unit.center, targetUnit.center);
		if (angle < _setting.longPhysicAirAngle)
		{
			base.StartAnimation();
			return;
		}
		
		unit.helper.LookAtRegular();
		unit.helper.SetAnimatorState(UnitAnimatorState.AttackAir);
		unit.component.StartSelfEffect();
		unitContext.NoticeStartAttack(targetUnit);
	}
	
	void OnStartAttackAir(AnimatorStateInfo info)
	{
		// When the air attack state starts, the animator is set back to idle before the start
		// notice goes out.
		unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
		NoticeOnStart();
	}
}
