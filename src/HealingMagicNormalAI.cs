/*
 * Runs a healing support unit's normal mode as an idle-action handler. It may die, wait out an
 * interval, escape or back-step, or heal. In the neutral phase it targets the ally with the lowest
 * hp, walks toward it until it is in move-stop range, and casts on it once it is inside the attack
 * range. _targetUnit carries the chosen ally between passes and is cleared after each cast.
 */
using UnityEngine;

public class HealingMagicNormalAI : NormalAI
{
    public TargetRangeTrigger attackTargetRange;
    public TargetRangeTrigger escapeTargetRange;

    /// <summary>
    /// Copied once into the escape component in OnStart, so later changes do not reach it.
    /// </summary>
    public float escapeProbability = 0.5f;

    private AttackActions _attackActions;
    private MoveActions _moveActions;
    private EspaceActions _escapeActions;
    private DamageActions _damageActions;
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
        // Zero hp starts the die action before any other logic runs.
        if (unitContext.parameter.hp == 0)
        {
            StartDieAction();
            return;
        }

        // An interval skips the whole pass, including the phase switch.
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
        // Escaping takes priority, and nothing else runs when it starts.
        if (_escapeActions.StartActionIfPossible())
        {
            return;
        }

        // A target kept from an earlier pass is reused, so the unit keeps walking toward the same
        // ally until it casts.
        if (_targetUnit == null)
        {
            _targetUnit =  unit.helper.SearchLowestHpInOurs();
            
            if (_targetUnit == null)
            {
                return;
            }
        }

        // The heal goes straight to the chosen ally, with no reselection among allies in range.
        if (_attackActions.IsInAttackRange(_targetUnit))
        {
            _attackActions.StartAction(_targetUnit);
            _targetUnit = null;
        }
        else if (_targetUnit != unit)
        {
            _moveActions.StartAction(_targetUnit);
        }
    }

    private void OnBackStepPhase()
    {
        _escapeActions.StartBackStep();
    }

    private bool IsStopMove()
    {
        // Movement stops once the chosen ally is within the attack component's move-stop range.
        return _attackActions.IsInAttackMoveStopRange(_targetUnit);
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
