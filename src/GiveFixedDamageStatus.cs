/*
 * Debug status that stores a fixed value set through SetValue and read by GetValue. When it
 * finishes it clears the GiveFixedDamage slot in the unit's debug parameters.
 */
using UnityEngine;

public class GiveFixedDamageStatus : DebugStatusComponent
{
    public override DebugStatus status
    {
        get { return DebugStatus.GiveFixedDamage; }
    }

    public int fixedValue
    {
        get;
        set;
    }

    public override void SetValue(int value)
    {
        this.fixedValue = value;
    }

    public override int GetValue()
    {
        return fixedValue;
    }

    protected override void OnStart()
    {
    }

    protected override void OnFinish()
    {
        unit.unitContext.parameter.DebugStatus.GiveFixedDamage = null;
    }
}
