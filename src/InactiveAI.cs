/*
 * Holds the unit still and passive during Inactive mode. While the mode is enabled, velocity is
 * zeroed, overkill is allowed and the start and finish of inactivity are announced. Damage is
 * still handled through DamageActions.
 */
using UnityEngine;

public class InactiveAI : UnitAI {
    private DamageActions _damageActions;

    public InactiveAI() {
    }

    protected override void OnStart() {
        base.OnStart();
        AddAction("idle", new UnitActionHandler(OnStartIdle, OnFrameIdle, UnitActionHandler.DoNothing));
        _damageActions = AddDamageActionsComponent();
    }

    protected override void OnEnableMode() {
        base.OnEnableMode();
        rigidbody2D.velocity = Vector2.zero;

        // allowOverKill stays true only while this mode is enabled, because OnDisableMode resets
        // it.
        unitContext.parameter.allowOverKill = true;
        unitContext.NoticeStartInactive();
    }

    protected override void OnDisableMode() {
        unitContext.parameter.allowOverKill = false;
        unitContext.NoticeFinishInactive();
    }

    /// <summary>
    /// Only Neutral, Repop and Regular requests end this mode. Other requests get no answer.
    /// </summary>
    protected override void OnRecivedFinishModeRequest(BattleUnitMode mode) {
        if (mode == BattleUnitMode.Neutral ||
            mode == BattleUnitMode.Repop ||
            mode == BattleUnitMode.Regular) {
            AllowFinishMode();
            return;
        }
    }

    private void OnStartIdle(AnimatorStateInfo info) {
        unitContext.NoticeStartIdle();
    }

    private void OnFrameIdle() {
        unit.helper.LookAtRegular();
    }

    public override void OnDamage(AttackRangeTrigger trigger) {
        _damageActions.StartAction(trigger);
    }
}
