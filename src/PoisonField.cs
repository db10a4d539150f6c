/*
 * Field that drains its targets every poisonDamageGap seconds by a share of their initial hp,
 * scaled by their poison resistance and always leaving at least 1 hp.
 */
using UnityEngine;

public class PoisonField : BattleFieldComponent
{
    private float _damageFactor;
    private int _damageCount;

    /// <summary>
    /// This array is shared by all poison fields and filled from the first initialized field's
    /// setting; later fields reuse it.
    /// </summary>
    private static float[] resistanceFactors;
    public override FieldType fieldType
    {
        get { return FieldType.Poison; }
    }

    protected override GameObject effect
    {
        get { return setting.poisonEffect; }
    }

    public void Init(BattleContext context, float effectiveTime, FieldTargetType targetType, float damageFactor)
    {
        this._damageFactor = damageFactor;
        Init(context, effectiveTime, targetType);
    }

    protected override void OnInit()
    {
        _damageCount = 1;
        if (resistanceFactors != null)
        {
            return;
        }

        // The array is indexed by the unit's poison resistance value. Slots 0, 2, 4 and 6 leave
        // damage unchanged, slots 1, 3 and 5 apply the weak, middle and strong factors, and slot 7
        // gives zero.
        resistanceFactors = new float[]
        {
            1.0f,
            setting.poisonWeakResistanceFactor,
            1.0f,
            setting.poisonMiddleResistanceFactor,
            1.0f,
            setting.poisonStrongResistanceFactor,
            1.0f,
            0.0f,
        };
    }

    protected override void OnUpdate()
    {
        if (this.elapsedTime > _damageCount * setting.poisonDamageGap)
        {
            _damageCount++;
            foreach(var each in GetTargetUnits())
            {
                if (each.unitContext.parameter.hp <= 1)
                {
                    continue;
                }
                // For example, 1000 initial hp, a factor of 0.02 and a resistance factor of 0.5
                // give 10 damage, which is then capped at hp minus 1.
                int damage = (int)(each.unitContext.initialParameter.hp * _damageFactor * resistanceFactors[(int)each.unitContext.parameter.GetResistance(BadStatus.Poison)]);
                damage = Mathf.Min(damage, each.unitContext.parameter.hp - 1);
                each.unitContext.UpdateHp(-damage);
                each.helper.ShowDamageText(damage, DamageTextType.Poison);
            }
        }
    }
}
