/*
 * Ranged normal-mode AI built on NormalAI's phase machine. OnStart wires attack, move, escape and
 * damage action components, and their start callbacks set the shared phase. Each idle frame checks
 * for death, then lets IsInterval consume the frame. Otherwise it acts by phase: in Neutral it
 * tries a mode switch, an escape, an attack on a target in range, then a forward move. In BackStep
 * it starts the escape's back step.
 */
using UnityEngine;

public class LongPhysicNormalAI : NormalAI {
    /// <summary>
    /// Passed to the escape actions as their probability.
    /// </summary>
    public float escapeProbability = 0.5f;
    public TargetRangeTrigger attackTargetRange;
    public TargetRangeTrigger escapeTargetRange;

    private BattleUnitBase _targetUnit;
    private AirAttackActions _attackActions;
    private MoveActions _moveActions;
    private EspaceActions _escapeActions;
    private DamageActions _damageActions;

    public LongPhysicNormalAI() {
    }

    protected override void OnStart() {
        base.OnStart();
        AddAction("idle", new UnitActionHandler(OnFrameIdle));

        _attackActions = AddActionsComponent<AirAttackActions>(false);
        _attackActions.SetAttackRange(attackTargetRange);
        _attackActions.OnStart += OnStartAttack;

        _moveActions = AddActionsComponent<MoveActions>(false);
        _moveActions.maxDistance = forwardStepMaxDistance;
        _moveActions.speed = unitContext.parameter.speed;
        _moveActions.isStopMove = IsStopMove;
        _moveActions.OnStart += OnStartMove;

        // The escape component serves two roles: a chance-based escape in the neutral phase, and
        // the back step for the BackStep phase.
        _escapeActions = AddActionsComponent<EspaceActions>(false);
        _escapeActions.distance = backStepDistance;
        _escapeActions.OnStart += OnStartBack;
        _escapeActions.SetEscapeRange(escapeTargetRange);
        _escapeActions.probability = escapeProbability;

        _damageActions = AddDamageActionsComponent();
        _damageActions.OnStart += OnStartDamage;
        _damageActions.OnDie += StartDieAction;

        // Super armor rates are set up only for player units.
        if (unitContext.parameter.type == UnitType.Player) {
            _damageActions.InitNormalSuperArmor(
                playerNormalSuperArmorRate, 
                playerAttacksSuperArmorRate
            );
        }
    }

    private void OnFrameIdle() {
        if (unitContext.parameter.hp == 0) {
            StartDieAction();
            return;
        }

        // A true result means the phase machine used this frame for waiting, a finish request or a
        // phase change.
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
    /// The order sets priority. A mode switch comes first, then an escape, then an attack, and
    /// moving forward is the fallback.
    /// </summary>
    private void OnNeutralPhase() {
        if (unitContext.IsSwitchModeOnNeutral()) {
            return;
        }

        if (_escapeActions.StartActionIfPossible()) {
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

    /// <summary>
    /// Uses the context's current target when shouldUseTargetUnit is set, and otherwise searches
    /// while preferring airborne units.
    /// </summary>
    private BattleUnitBase SearchAttackTarget() {
        if (unitContext.shouldUseTargetUnit) {
            return unit.helper.GetCurrentTargetUnitAtRegular();
        }
        return unit.helper.SearchTargetUnitPreferInAir();
    }

    private void OnBackStepPhase() {
        _escapeActions.StartBackStep();
    }

    /// <summary>
    /// Passed to the move actions as their stop test. Having no target stops the move.
    /// </summary>
    private bool IsStopMove() {
        var target = SearchAttackTarget();
        if (target == null) {
            return true;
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
