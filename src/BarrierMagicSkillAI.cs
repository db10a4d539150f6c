/*
 * Runs a barrier-casting support unit's skill mode, which casts once per mode activation. While
 * the mode is enabled, an attack-range trigger records which allies are inside it. The idle
 * handler then picks an ally head, or falls back to itself, walks toward an ally that is out of
 * range, and casts. The skill moves through the base states: Started while the motion plays, then
 * Invoked, which ends the mode. A finish request that hands over to barrier mode during the skill
 * animation keeps the barrier running instead of clearing it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BarrierMagicSkillAI : SkillAI
{
    public TargetRangeTrigger attackTargetRange;

    private MoveActions _moveActions;
    private DamageActions _damageActions;

    /// <summary>
    /// Allies currently inside attackTargetRange. It is filled by the enter and exit callbacks and
    /// emptied each time the mode is enabled.
    /// </summary>
    private HashSet<BattleUnitBase> _attackTargets = new HashSet<BattleUnitBase>();

    /// <summary>
    /// Hash of the skill state on the base layer, computed once in OnStart and compared against
    /// layer 0's current state when a finish request arrives.
    /// </summary>
    private int _skillAnimeHash;

    protected override void OnStart()
    {
        base.OnStart();

        AddAction("idle", new UnitActionHandler(OnFrameIdle));

        _moveActions = AddActionsComponent<MoveActions>(false);
        _moveActions.speed = battleContext.setting.AI.forwardVelocityWhenSkill;
        _moveActions.isStopMove = IsStopMove;

        AddAutoDisableFlagAction("skill", UnitActionHandler.DoNothing, UnitActionHandler.DoNothing, OnFinishSkill);

        _damageActions = AddDamageActionsComponent();
        _damageActions.OnStart += OnStartDamage;

        if (unitContext.parameter.type == UnitType.Player) {
            _damageActions.InitSkillSuperArmor(playerSuperArmorRate);
        }

        _skillAnimeHash = Animator.StringToHash("Base Layer.skill");
    }

    protected override void OnEnableMode()
    {
        base.OnEnableMode();

        // Clearing before Ready drops entries left over from an earlier activation.
        _attackTargets.Clear();

        attackTargetRange.Ready(OnTargetEnter, OnTargetExit);
    }
    
    protected override void OnDisableMode()
    {
        // The barrier is cleared only when the next mode is not barrier mode, so a skill that
        // hands over to barrier mode keeps its barrier active.
        if (brain.nextMode != BattleUnitMode.BARRIER)
        {
            unitContext.parameter.barrier = null;
            unit.helper.StopInBarrierComponent();
        }

        // Suspend receives the same callbacks that Ready registered.
        attackTargetRange.Suspend(OnTargetEnter, OnTargetExit);
    }

    private void OnFrameIdle()
    {
        if (existsFinishModeRequest)
        {
            AllowFinishMode();
            return;
        }
        
        // Invoked ends the mode. Started waits for the skill to finish, so a cast runs only once
        // per activation.
        if (state == State.Invoked) {
            FinishMode();
            return;
        }
        else if (state == State.Started)
        {
            return;
        }

        // A target chosen on an earlier pass is cast on at once. The range set is consulted only
        // when deciding whether to start moving.
        if (targetUnit != null)
        {
            Skill();
            return;
        }

        targetUnit = unit.helper.SearchHeadInOurs(true);
        
        // With no ally head found, the unit targets itself and casts on the next pass without
        // moving.
        if (targetUnit == null)
        {
            targetUnit = unit;
        }
            
        if (targetUnit != unit && !_attackTargets.Contains(targetUnit))
        {
            _moveActions.StartAction(targetUnit);
        }
    }

    private void Skill()
    {
        // The SKILL animator state is set before StartSkill and StartSkillMotion run.
        unit.helper.SetAnimatorState(UnitAnimatorState.SKILL);

        StartSkill();
        StartSkillMotion();
    }

    protected override void StartSkill()
    {
        unit.helper.LookAtRegular();
        unitContext.NoticeStartSkill(targetUnit, criticalProbability);
        // Setting Started makes later idle passes wait instead of choosing a new target.
        state = State.Started;
    }

    private void OnFinishSkill(AnimatorStateInfo next)
    {
        FinishSkill();
    }

    private bool IsStopMove()
    {
        // Movement stops once the target ally is inside the attack-range trigger.
        return _attackTargets.Contains(targetUnit);
    }

    public override void OnDamage(AttackRangeTrigger trigger)
    {
        _damageActions.StartAction(trigger);
    }

    public override void OnRemoveUnit(BattleUnitBase removedUnit)
    {
        // Treating a removed unit as leaving the range keeps stale units out of _attackTargets.
        OnTargetExit(removedUnit);
    }

    private void OnTargetEnter(BattleUnitBase targetUnit)
    {
        // Only allies are recorded, so enemies entering the range never stop movement.
        if (unitContext.IsOurs(targetUnit))
        {
            _attackTargets.Add(targetUnit);
        }
    }

    private void OnTargetExit(BattleUnitBase targetUnit)
    {
        _attackTargets.Remove(targetUnit);
    }

    protected override void OnRecivedFinishModeRequest(BattleUnitMode mode)
    {
        AnimatorStateInfo nextAnimatorState = animator.GetCurrentAnimatorStateInfo(0);
        // A barrier handover that arrives while the skill animation is playing starts the
        // in-barrier component and returns without calling the base handler.
        if (mode == BattleUnitMode.BARRIER && nextAnimatorState.nameHash == _skillAnimeHash)
        {
            unit.helper.StartInBarrierComponent();
            return;
        }

        base.OnRecivedFinishModeRequest(mode);
     }
}
