/*
 * Runs a ranged unit's skill mode through the SkillAI state. The idle action picks a target once
 * and fires the skill when the target is within horizontal range. Otherwise it moves toward the
 * target, and with no target it marks the skill invoked so the next frame ends the mode. Both the
 * ground and air skill animations call FinishSkill when they end. Damage goes through
 * DamageActions, with skill super armor set up for player units only.
 */
using UnityEngine;

public class LongPhysicSkillAI : SkillAI {
    public TargetRangeTrigger attackTargetRange;

    private MoveActions _moveActions;
    private DamageActions _damageActions;
    private float _attackRangeDistance;
    private AISetting _setting;

    public LongPhysicSkillAI() {
    }

    protected override void OnStart() {
        base.OnStart();
        AddAction("idle", new UnitActionHandler(OnFrameIdle));
        _moveActions = AddActionsComponent<MoveActions>(false);
        // The approach speed comes from the shared AI setting, not from the unit's own speed.
        _moveActions.speed = battleContext.setting.AI.forwardVelocityWhenSkill;
        _moveActions.isStopMove = IsStopMove;

        AddAutoDisableFlagAction("skill",
            UnitActionHandler.DoNothing,
            UnitActionHandler.DoNothing,
            OnFinishSkill);

        AddAutoDisableFlagAction("skill_air",
            UnitActionHandler.DoNothing,
            UnitActionHandler.DoNothing,
            OnFinishSkill);

        _damageActions = AddDamageActionsComponent();
        _damageActions.OnStart += OnStartDamage;

        if (unitContext.parameter.type == UnitType.Player) {
            _damageActions.InitSkillSuperArmor(playerSuperArmorRate);
        }

        _setting = battleContext.setting.AI;
        _attackRangeDistance = attackTargetRange.distance;
    }

    private void OnFrameIdle() {
        // Checked first, so a pending finish request is granted before any state handling.
        if (existsFinishModeRequest) {
            AllowFinishMode();
            return;
        }

        // Invoked means the skill is done or was given up, so the mode ends.
        if (state == SkillAI.State.Invoked) {
            FinishMode();
            return;
        }

        if (state == SkillAI.State.Started) {
            return;
        }

        // A target is searched only while none is held. This uses the same rule as the normal
        // ranged AI.
        if (targetUnit == null) {
            if (unitContext.shouldUseTargetUnit) {
                targetUnit = unit.helper.GetCurrentTargetUnitAtRegular();
            }
            else {
                targetUnit = unit.helper.SearchTargetUnitPreferInAir();
            }
        }

        if (StartSkillIfPossible()) {
            return;
        }

        // With no target the skill is abandoned through Invoked.
        if (targetUnit != null) {
            _moveActions.StartAction(targetUnit);
            state = SkillAI.State.Moving;
        }
        else {
            state = SkillAI.State.Invoked;
        }
    }

    private bool StartSkillIfPossible() {
        if (targetUnit == null) {
            return false;
        }

        var targetPoint = targetUnit.center;
        var distance = Mathf.Abs(unit.center.x - targetPoint.x);
        // The range is measured on x only and widened by half the target's collider width: a range
        // of 3 and a width of 1 fire below 3.5.
        if (distance < _attackRangeDistance + targetUnit.boxCollider2D.size.x / 2) {
            var angle = unit.helper.CalculateAngleOfXAxis(unit.center, targetPoint);
            // At or above longPhysicAirAngle, the air variant of the skill animation is chosen.
            var isAir = angle >= _setting.longPhysicAirAngle;
            Skill(isAir);
            return true;
        }

        return false;
    }

    private void Skill(bool isAir) {
        unit.helper.SetAnimatorState(isAir ? UnitAnimatorState.SkillAir : UnitAnimatorState.Skill);
        StartSkill();
        StartSkillMotion();
    }

    private void OnFinishSkill(AnimatorStateInfo next) {
        FinishSkill();
    }

    private bool IsStopMove() {
        if (targetUnit == null) {
            return true;
        }

        var distance = Mathf.Abs(unit.center.x - targetUnit.center.x);

        // The move stops at the attack range scaled by wideSkillRangeStopMoveFactor plus half the
        // target width. A range of 3, a factor of 0.8 and a width of 1 stop below 2.9.
        return distance < _attackRangeDistance * _setting.wideSkillRangeStopMoveFactor + targetUnit.boxCollider2D.size.x / 2;
    }

    public override void OnDamage(AttackRangeTrigger trigger) {
        _damageActions.StartAction(trigger);
    }
}
