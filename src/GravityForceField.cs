using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Multiplies each target's rigidbody mass by the force factor and puts the saved mass back when
/// the field finishes.
/// </summary>
public class GravityForceField : BattleFieldComponent
{
    private float _forceFactor;
    private Dictionary<BattleUnitBase, float> _originalMass = new Dictionary<BattleUnitBase, float>();

    public override FieldType fieldType
    {
        get { return FieldType.GravityForce; }
    }

    protected override GameObject effect
    {
        get { return setting.gravityForceEffect; }
    }

    public void Init(BattleContext context, float effectiveTime, FieldTargetType targetType, float forceFactor)
    {
        this._forceFactor = forceFactor;
        Init(context, effectiveTime, targetType);
    }

    protected override void OnInit()
    {
        foreach(var each in GetTargetUnits())
        {
            // Saved per unit so the exact value is restored; a unit that joins the target set
            // after init has no entry and keeps its own mass.
            _originalMass[each] = each.rigidbody2D.mass;
            // Example: mass 2 with factor 1.5 becomes 3.
            each.rigidbody2D.mass *= _forceFactor;
        }
    }

    protected override void OnFinish()
    {
        foreach (var each in GetTargetUnits())
        {
            float mass;
            if (_originalMass.TryGetValue(each, out mass))
            {
                each.rigidbody2D.mass = mass;
            }
        }
    }
}
