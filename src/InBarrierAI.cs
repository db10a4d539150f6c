/*
 * Runs the unit's barrier mode. Enabling and disabling the mode start and stop the barrier
 * component. The idle action ends the mode once hp reaches zero or the barrier is cleared, and the
 * unit keeps facing its regular direction. Damage goes to DamageActions, and dying also finishes
 * the mode.
 */
using UnityEngine;

public class InBarrierAI : UnitAI {
    private DamageActions _damageActions;
    private DieActions _dieActions;
    private InBarrierComponent barrierComponent;

    public InBarrierAI() {
    }

    protected override void OnStart() {
        base.OnStart();
        AddAction("idle", new UnitActionHandler(OnFrameIdle));

        _damageActions = AddActionsComponent<DamageActions>(false);
        _damageActions.OnDie += OnDie;
    }

    protected override void OnEnableMode() {
        base.OnEnableMode();

        unit.helper.StartInBarrierComponent();
    }

    protected override void OnDisableMode() {
        unit.helper.StopInBarrierComponent();
    }

    /// <summary>
    /// Only Neutral and Damaged requests are granted, and they clear the barrier first. Other
    /// requests get no answer here.
    /// </summary>
    protected override void OnRecivedFinishModeRequest(BattleUnitMode mode) {
        if (mode == BattleUnitMode.Neutral ||
            mode == BattleUnitMode.Damaged) {
            unitContext.parameter.barrier = null;
            AllowFinishMode();
            return;
        }
    }

    private void OnFrameIdle() {
        if (unitContext.parameter.hp == 0) {
            FinishMode();
            return;
        }

        if (unitContext.parameter.barrier == null) {
            FinishMode();
        }

        unit.helper.LookAtRegular();
    }

    private void OnDie() {
        FinishMode();
    }

    public override void OnDamage(AttackRangeTrigger trigger) {
        _damageActions.StartAction(trigger);
    }
}
