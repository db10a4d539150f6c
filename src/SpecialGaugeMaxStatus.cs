/*
 * Debug status with no start work; when it finishes it clears the unit's SpecialGaugeMax debug
 * slot.
 */
using UnityEngine;

public class SpecialGaugeMaxStatus : DebugStatusComponent
{
    public override DebugStatus status
    {
        get { return DebugStatus.SpecialGaugeMax; }
    }

    protected override void OnStart()
    {
    }

    protected override void OnFinish()
    {
        unit.unitContext.parameter.DebugStatus.SpecialGaugeMax = null;
    }
}
