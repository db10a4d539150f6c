/*
 * Runs a healing unit's skill mode, which casts once per activation. While the mode is enabled, an
 * attack-range trigger records which allies are inside it. The idle handler picks the lowest-hp
 * ally, or falls back to itself, walks toward an ally that is out of range, and casts. The skill
 * moves through the base states: Started while it plays, then Invoked, which ends the mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class HealingMagicSkillAI : SkillAI
{
    public TargetRangeTrigger attackTargetRange;
    
    private MoveActions _moveActions;    
    private DamageActions _damageActions;

    /// <summary>
    /// Allies currently inside attackTargetRange. It is emptied each time the mode is enabled and
    /// kept up to date by the enter and exit callbacks.
    /// </summary>
    private HashSet<BattleUnitBase> _attackTargets = new HashSet<BattleUnitBase>();
    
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
    }

    protected override void OnEnableMode()
    {
        base.OnEnableMode();

        // Clearing before Ready drops entries from an earlier activation.
        _attackTargets.Clear();

        attackTargetRange.Ready(OnTargetEnter, OnTargetExit);
    }
    
    protected override void OnDisableMode()
    {
        attackTargetRange.Suspend(OnTargetEnter, OnTargetExit);
    }

    private void OnFrameIdle()
    {
        if (existsFinishModeRequest)
        {
            AllowFinishMode();
            return;
        }

        // Invoked ends the mode. Started waits for the skill to finish, so only one cast runs per
        // activation.
        if (state == State.Invoked) {
            FinishMode();
            return;
        }
        else if (state == State.Started) {
            return;
        }

        // A target chosen on an earlier pass is cast on immediately. The range set only decides
        // whether to start moving.
        if (targetUnit != null)
        {
            Skill();
            return;
        }

        targetUnit = unit.helper.SearchLowestHpInOurs();
        
        // With no ally found, the unit heals itself on the next pass without moving.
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

    private void OnFinishSkill(AnimatorStateInfo next)
    {
        FinishSkill();
    }

    private bool IsStopMove()
    {
        // Movement stops as soon as the chosen ally enters the attack-range trigger.
        return _attackTargets.Contains(targetUnit);
    }

    public override void OnDamage(AttackRangeTrigger trigger)
    {
        _damageActions.StartAction(trigger);
    }

    public override void OnRemoveUnit(BattleUnitBase removedUnit)
    {
        // A removed unit is treated as leaving the range, so it no longer stops movement.
        OnTargetExit(removedUnit);
    }

    private void OnTargetEnter(BattleUnitBase targetUnit)
    {
        // Only allies are recorded. Enemies in range never count.
        if (unitContext.IsOurs(targetUnit))
        {
            _attackTargets.Add(targetUnit);
        }
    }

    private void OnTargetExit(BattleUnitBase targetUnit)
    {
        _attackTargets.Remove(targetUnit);
    }
}
