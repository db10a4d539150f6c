/*
 * Debug status with no start work; when it finishes it clears the unit's ReceiveHitInvalid debug
 * slot.
 */
using UnityEngine;

public class ReceiveHitInvalidStatus : DebugStatusComponent
{
    public override DebugStatus status
    {
        get { return DebugStatus.ReceiveHitInvalid; }
    }

    protected override void OnStart()
    {}

    protected override void OnFinish()
    {
        unit.unitContext.parameter.DebugStatus.ReceiveHitInvalid = null;
    }
}
