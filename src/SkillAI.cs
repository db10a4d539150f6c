/*
 * Base for skill AIs. It holds the target and an Init, Moving, Started, Invoked state that
 * subclasses advance. StartSkill turns the unit, announces the skill and frames the camera on both
 * units. FinishSkill undoes this, clears the target and marks the state Invoked.
 */
using System;
using UnityEngine;

public class SkillAI : UnitAI {
	[Range(0f, 1f)]
	public float playerSuperArmorRate;
	[Range(0f, 1f)]
	public float enemySuperArmorRate;
	protected BattleUnitBase targetUnit;
	protected SkillAI.State state;
	[Range(0f, 1f)]
	public float criticalProbability = 0.05f;

	protected enum State {
		Init,
		Moving,
		Started,
		Invoked
	}

	protected override void OnEnableMode()
	{
		base.OnEnableMode();
		this.state = SkillAI.State.Init;
	}

	protected virtual void StartSkill()
	{
		this.unit.helper.LookAtRegular();
		this.unitContext.NoticeStartSkill(this.targetUnit, this.criticalProbability);
		this.battleContext.mainCamera.SetTargetUnit(this.unit, new BattleUnitBase[] {
			this.targetUnit
		});
		this.state = SkillAI.State.Started;
	}

	protected void StartSkillMotion()
	{
		this.unit.component.StartSelfEffect();
	}

	protected virtual void FinishSkill()
	{
		this.unit.component.StopSelfEffect();
		this.unitContext.NoticeFinishAttack();
		this.battleContext.mainCamera.UnsetTargetUnit(this.unit);
		// Clearing the target makes the next attempt search again.
		this.targetUnit = null;
		this.state = SkillAI.State.Invoked;
	}

	protected override void OnRecivedFinishModeRequest(BattleUnitMode mode)
	{
		// The call is virtual, so a subclass override such as the gravity reset also runs here.
		this.FinishSkill();
		this.unit.helper.SetAnimatorState(UnitAnimatorState.Wait);
	}

	/// <summary>
	/// Damage during a started skill closes it before the mode ends; in any other state only the
	/// mode ends.
	/// </summary>
	protected void OnStartDamage()
	{
		if (this.state == SkillAI.State.Started) {
			this.FinishSkill();
		}
		base.FinishMode();
	}
}
