/*
 * Debug status with no start work; when it finishes it clears the unit's Unrivaled debug slot.
 */
using UnityEngine;

public class UnrivaledStatus : DebugStatusComponent
{
    public override DebugStatus status
    {
        get { return DebugStatus.Unrivaled; }
    }

    protected override void OnStart(){}

    protected override void OnFinish()
    {
        unit.unitContext.parameter.DebugStatus.Unrivaled = null;

    }
}
