/*
 * Debug status with no start work; when it finishes it clears the unit's SkillGaugeMax debug slot.
 */
using UnityEngine;

public class SkillGaugeMaxStatus : DebugStatusComponent
{
    public override DebugStatus status
    {
        get { return DebugStatus.SkillGaugeMax; }
    }

    protected override void OnStart()
    {
    }

    protected override void OnFinish()
    {
        unit.unitContext.parameter.DebugStatus.SkillGaugeMax = null;
    }
}
