/*
 * Runs a barrier-casting support unit's normal mode as an idle-action handler. Each pass may die,
 * wait out an interval, escape or back-step, or pick a target. In the neutral phase the unit finds
 * an ally "head", walks toward it, and once in range casts on the most-hurt ally in range.
 * _targetUnit is the state shared between the idle pass and the move and attack callbacks. OnStart
 * must run first, because it creates every action component the other methods use.
 */
using UnityEngine;

public class BarrierMagicNormalAI : NormalAI
{
    /// <summary>
    /// Trigger volumes given to the attack and escape components in OnStart. The attack one also
    /// decides whether an ally is close enough to cast on.
    /// </summary>
    public TargetRangeTrigger attackTargetRange;
    public TargetRangeTrigger escapeTargetRange;

    /// <summary>
    /// Copied once into the escape component in OnStart, so changing it afterwards has no effect on
    /// that component.
    /// </summary>
    public float escapeProbability = 0.5f;

    private AttackActions _attackActions;
    private MoveActions _moveActions;
    private EspaceActions _escapeActions;
    private DamageActions _damageActions;
    /// <summary>
    /// Ally being approached or cast on. It is cleared after a cast and when a move finishes, so
    /// the next neutral pass searches again.
    /// </summary>
    private BattleUnitBase _targetUnit;
    
    protected override void OnStart()
    {
        base.OnStart();

        AddAction("idle", new UnitActionHandler(OnFrameIdle));

        _attackActions = AddActionsComponent<AttackActions>(false);
        _attackActions.SetAttackRange(attackTargetRange);
        _attackActions.OnStart += OnStartAttack;

        _moveActions = AddActionsComponent<MoveActions>(false);
        _moveActions.maxDistance = forwardStepMaxDistance;
        _moveActions.speed = unitContext.parameter.speed;
        _moveActions.isStopMove = IsStopMove;
        _moveActions.OnStart += OnStartMove;
        _moveActions.OnFinish += OnFinishMove;

        _escapeActions = AddActionsComponent<EspaceActions>(false);
        _escapeActions.distance = backStepDistance;
        _escapeActions.OnStart += OnStartBack;
        _escapeActions.SetEscapeRange(escapeTargetRange);
        _escapeActions.probability = escapeProbability;

        _damageActions = AddDamageActionsComponent();
        _damageActions.OnStart += OnStartDamage;
        _damageActions.OnDie += StartDieAction;

        // Only player units get the normal super-armor rates. Other unit types keep the damage
        // component's defaults.
        if (unitContext.parameter.type == UnitType.Player) {
            _damageActions.InitNormalSuperArmor(playerNormalSuperArmorRate, playerAttacksSuperArmorRate);
        }
    }

    
    private void OnFrameIdle()
    {
        // Zero hp starts the die action before any other logic, so a dead unit never escapes,
        // moves or casts.
        if (unitContext.parameter.hp == 0)
        {
            StartDieAction();
            return;
        }

        // During an interval the whole pass is skipped, including the phase switch below.
        if (IsInterval())
        {
            return;
        }
        
        switch (phase)
        {
            case Phase.Neutral:
                OnNeutralPhase();
                break;
            case Phase.BackStep:
                OnBackStepPhase();
                break;
        }
    }

    private void OnNeutralPhase()
    {
        // Escaping takes priority. When the escape component starts an action, nothing else is
        // tried this pass.
        if (_escapeActions.StartActionIfPossible())
        {
            return;
        }

        if (_targetUnit == null)
        {
            _targetUnit = unit.helper.SearchHeadInOurs(true);
            
            if (_targetUnit == null)
            {
                return;
            }
        }

        // Having the head in range only shows the unit is close enough. The cast target is then
        // reselected as the most-hurt ally in range, which may be a different unit.
        if (_attackActions.IsInAttackRange(_targetUnit))
        {
            _targetUnit = SearchAttackTarget();

            if (_targetUnit == null)
            {
                // With every ally in range at full health there is nothing to cast on, and
                // _targetUnit stays null so the next pass searches afresh.
                return;
            }

            _attackActions.StartAction(_targetUnit);
            _targetUnit = null;
        }
        else if (_targetUnit != unit)
        {
            _moveActions.StartAction(_targetUnit);
        }
    }

    /// <summary>
    /// Picks the ally in attack range with the lowest hp ratio. For ratios 0.8 and 0.5 both in
    /// range, 0.5 wins. It returns null when no ally qualifies.
    /// </summary>
    private BattleUnitBase SearchAttackTarget()
    {
        BattleUnitBase target = null;
        float hpRate = 1F;

        foreach (BattleUnitBase ours in unit.helper.GetOurs())
        {
            float rate = ours.unitContext.parameter.hp / (float)ours.unitContext.initialParameter.hp;

            // Starting hpRate at 1 means a unit at full health is never chosen, and equal ratios
            // keep the first unit found.
            if (rate >= hpRate)
            {
                continue;
            }

            if (!_attackActions.IsInAttackRange(ours))
            {
                continue;
            }

            target = ours;
            hpRate = rate;
        }
        
        return target;
    }

    private void OnBackStepPhase()
    {
        _escapeActions.StartBackStep();
    }

    private bool IsStopMove()
    {
        // Stopping does not use _targetUnit. It uses the helper's air-preferring target search:
        // with no such target the move stops at once, otherwise it stops on reaching move-stop
        // range.
        BattleUnitBase target = unit.helper.SearchTargetUnitPreferInAir();
        
        if (target == null)
        {
            return true;
        }

        return _attackActions.IsInAttackMoveStopRange(target);
    }

    private void OnFinishMove()
    {   
        // Clearing the target here makes the next neutral pass search again from the unit's new
        // position.
        _targetUnit = null;    
    }

    public override void OnDamage(AttackRangeTrigger trigger)
    {
        _damageActions.StartAction(trigger);
    }

    private void SetMoveTestTarget(BattleUnitBase target)
    {
        _moveActions.StartAction(target);
    }
}
