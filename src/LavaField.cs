/*
 * Field that deals fixed damage to its targets every lavaDamageGap seconds. Ticks are counted from
 * 1, so the first hit comes after one gap.
 */
using UnityEngine;

public class LavaField : BattleFieldComponent
{
    private int _damageCount;
    private int _damagePerOnce;

    public override FieldType fieldType
    {
        get { return FieldType.Lava; }
    }

    protected override GameObject effect
    {
        get { return setting.lavaEffect; }
    }

    public void Init(BattleContext context, float effectiveTime, FieldTargetType targetType, int damage)
    {
        this._damagePerOnce = damage;
        Init(context, effectiveTime, targetType);
    }

    protected override void OnInit()
    {
        _damageCount = 1;
    }

    protected override void OnUpdate()
    {
        if (this.elapsedTime > _damageCount * setting.lavaDamageGap)
        {
            _damageCount++;
            foreach(var each in GetTargetUnits())
            {
                // Lava never kills. Units at 1 hp are skipped and damage is capped at hp minus 1,
                // so a unit with 30 hp hit for 50 takes 29.
                if (each.unitContext.parameter.hp <= 1)
                {
                    continue;
                }
                int damage = Mathf.Min(_damagePerOnce, each.unitContext.parameter.hp - 1);
                each.unitContext.UpdateHp(-damage);
                each.helper.ShowDamageText(damage, DamageTextType.Attack);
            }
        }
    }
}
