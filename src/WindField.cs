/*
 * Field that hooks a velocity modifier into each target unit at init and unhooks it from the
 * current targets when it finishes.
 */
using UnityEngine;

public class WindField : BattleFieldComponent
{
    private float _speedFactor;

    public override FieldType fieldType
    {
        get { return FieldType.Wind; }
    }

    protected override GameObject effect
    {
        get { return setting.windEffect; }
    }

    public void Init(BattleContext context, float effectiveTime, FieldTargetType targetType, float speedFactor)
    {
        this._speedFactor = speedFactor;
        Init(context, effectiveTime, targetType);
    }

    protected override void OnInit()
    {
        // Units that join the target set later get no hook.
        foreach(var each in GetTargetUnits())
        {
            each.unitContext.CalculateMoveVelocityEffect += CalculateMoveVelocityEffect;
        }
    }

    protected override void OnFinish()
    {
        foreach (var each in GetTargetUnits())
        {
            each.unitContext.CalculateMoveVelocityEffect -= CalculateMoveVelocityEffect;
        }
    }

    private float CalculateMoveVelocityEffect(BattleUnitBase unit, float velocity)
    {
        // Only negative velocities are scaled, so -4 with a factor of 0.5 becomes -2; zero and
        // positive velocities pass through unchanged.
        if (velocity >= 0)
        {
            return velocity;
        }

        return velocity * _speedFactor;
    }
}
