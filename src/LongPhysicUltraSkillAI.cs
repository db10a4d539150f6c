/*
 * Drives a ranged unit's ultra skill as a per-frame state machine. It goes from Init to Cutin to
 * Started to Invoked. In Init it looks for a target and either starts the ultra skill or skips
 * straight to Invoked. Two auto-disable actions report the end of the start animation and of the
 * ultra skill itself. CalcInitialDistance sizes the opening distance from this unit's attack
 * collider.
 */
using UnityEngine;

public class LongPhysicUltraSkillAI : UltraSkillAI {
    public TargetRangeTrigger attackTargetRange;

    public LongPhysicUltraSkillAI() {
    }

    protected override void OnStart() {
        base.OnStart();
        AddAction("idle", new UnitActionHandler(OnFrameIdle));

        AddAutoDisableFlagAction("ultraskill_start", 
            UnitActionHandler.DoNothing, 
            UnitActionHandler.DoNothing, 
            OnFinishUltraSkillStart);

        AddAutoDisableFlagAction("ultraskill", 
            UnitActionHandler.DoNothing, 
            UnitActionHandler.DoNothing, 
            OnFinishUltraSkill);
    }

    private void OnFrameIdle() {
        switch (state) {
            case State.Init:
                SearchOthersTarget();
                if (targetUnit == null) {
                    // ターゲットがいなくなった、もしくは最初からいない
                    state = State.Invoked;
                    return;
                }
                StartUltraSkill();
                break;
            case State.Cutin:
                CheckCutinFinish();
                break;
            case State.Started:
                UltraSkill();
                break;
            case State.Invoked:
                FinishMode();
                break;
        }
    }

    protected override float CalcInitialDistance() {
        var attackRange = attackTargetRange.boxCollider2D;
        var targetCollider = targetUnit.boxCollider2D;
        // Right edge of the attack collider minus the target collider's center, plus half its
        // width, minus 0.1. With center 1 and size 2 against center 0.5 and size 1, this gives 2 −
        // 0.5 + 0.5 − 0.1 = 1.9.
        var initialDistance = attackRange.center.x + attackRange.size.x / 2 -
            targetCollider.center.x + targetCollider.size.x / 2 -
            0.1f;

        return initialDistance;
    }
}
