/*
 * Melee normal-mode AI built on NormalAI's phase machine. OnStart wires attack, move, back and
 * damage action components, and their start callbacks set the shared phase. Each idle frame checks
 * for death and lets IsInterval consume the frame. Otherwise it tries a mode switch, an attack on
 * a target in range or a forward move in Neutral, and starts a back step in BackStep. Outside boss
 * battles it only targets grounded units.
 */
using UnityEngine;

public class ShortPhysicNormalAI : NormalAI {
    public TargetRangeTrigger attackTargetRange;

    private AttackActions _attackActions;
    private MoveActions _moveActions;
    private BackActions _backActions;
    private DamageActions _damageActions;

    public ShortPhysicNormalAI() {
    }

    protected override void OnStart() {
        base.OnStart();
        AddAction("idle", new UnitActionHandler(OnFrameIdle));

        _attackActions = AddActionsComponent<AttackActions>(false);
        _attackActions.SetAttackRange(attackTargetRange);
        _attackActions.OnStart += OnStartAttack;
        // attackMotionWeight from the base class is given to the attack actions.
        _attackActions.motionWeight = attackMotionWeight;

        _moveActions = AddActionsComponent<MoveActions>(false);
        _moveActions.maxDistance = forwardStepMaxDistance;
        _moveActions.speed = unitContext.parameter.speed;
        _moveActions.isStopMove = IsStopMove;
        _moveActions.OnStart += OnStartMove;

        _backActions = AddActionsComponent<BackActions>(false);
        _backActions.distance = backStepDistance;
        _backActions.OnStart += OnStartBack;

        _damageActions = AddDamageActionsComponent();
        _damageActions.OnStart += OnStartDamage;

        if (unitContext.parameter.type == UnitType.Player) {
            _damageActions.InitNormalSuperArmor(
                playerNormalSuperArmorRate,
                playerAttacksSuperArmorRate
            );
        }

        // The die handler is attached after any player super armor setup.
        _damageActions.OnDie += StartDieAction;
    }

    private void OnFrameIdle() {
        if (unitContext.parameter.hp == 0) {
            StartDieAction();
            return;
        }

        if (IsInterval()) {
            return;
        }

        switch (phase) {
            case Phase.Neutral:
                OnNeutralPhase();
                break;
            case Phase.BackStep:
                OnBackStepPhase();
                break;
        }
    }

    /// <summary>
    /// Has no escape step, so a mode switch comes first, then an attack, then a move.
    /// </summary>
    private void OnNeutralPhase() {
        if (unitContext.IsSwitchModeOnNeutral()) {
            return;
        }

        var target = SearchCanAttackTarget();
        if (target != null) {
            _attackActions.StartAction(target);
            return;
        }

        _moveActions.StartActionIfPossible();
    }

    private BattleUnitBase SearchCanAttackTarget() {
        var target = SearchAttackTarget();
        if (target == null) {
            return null;
        }

        if (!_attackActions.IsInAttackRange(target)) {
            return null;
        }

        return target;
    }

    private BattleUnitBase SearchAttackTarget() {
        if (unitContext.shouldUseTargetUnit) {
            var target = unit.helper.GetCurrentTargetUnitAtRegular();
            if (target == null) {
                return null;
            }

            // In boss battles the current target is used whether it is in the air or not.
            if (battleContext.isBossBattle) {
                return target;
            }
            // Outside boss battles an airborne target counts as no target.
            return target.unitContext.parameter.isAir ? null : target;
        }

        // Without a fixed target, boss battles take the nearest unit and other battles search only
        // on the ground.
        if (battleContext.isBossBattle) {
            return unit.helper.SearchTargetNearest();
        }

        return unit.helper.SearchTargetUnitOnlyOnGround();
    }

    private void OnBackStepPhase() {
        _backActions.StartAction();
    }

    /// <summary>
    /// With no target the move is not stopped, so the move actions decide when it ends.
    /// </summary>
    private bool IsStopMove() {
        var target = SearchAttackTarget();
        if (target == null) {
            return false;
        }

        return _attackActions.IsInAttackMoveStopRange(target);
    }

    public override void OnDamage(AttackRangeTrigger trigger) {
        _damageActions.StartAction(trigger);
    }

    private void SetMoveTestTarget(BattleUnitBase target) {
        _moveActions.StartAction(target);
    }
}
