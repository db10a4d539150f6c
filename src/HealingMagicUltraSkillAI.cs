/*
 * Runs a healing unit's ultra skill as a state machine driven by the idle handler. Init starts the
 * skill, Cutin waits for the cut-in to end, Started runs the skill and Invoked finishes the mode.
 * The finish handlers of the two flagged animations call the base methods that move the skill
 * forward.
 */
using UnityEngine;

public class HealingMagicUltraSkillAI : UltraSkillAI
{
    protected override void OnStart()
    {
        base.OnStart();

        AddAction("idle", new UnitActionHandler(OnFrameIdle));
        
        // The start animation and the main animation each get a finish handler. Both start and
        // per-frame handlers do nothing.
        AddAutoDisableFlagAction("ultraskill_start", UnitActionHandler.DoNothing, UnitActionHandler.DoNothing, OnFinishUltraSkillStart);
        AddAutoDisableFlagAction("ultraskill", UnitActionHandler.DoNothing, UnitActionHandler.DoNothing, OnFinishUltraSkill);
    }

    private void OnFrameIdle()
    {
        // Any state not listed here leaves the idle pass doing nothing.
        switch (state)
        {
            case State.Init:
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
}
