/*
 * Field that heals its targets at fixed intervals by a fraction of their initial hp; 1000 hp with
 * a factor of 0.05 heals 50 per tick.
 */
using UnityEngine;

public class HolyLightField : BattleFieldComponent
{
    private int _recoveryCount;
    private float _recoveryGap;
    private float _recoveryFactor;

    public override FieldType fieldType
    {
        get { return FieldType.HolyLight; }
    }

    protected override GameObject effect
    {
        get { return setting.holyLightEffect; }
    }

    public void Init(BattleContext context, float effectiveTime, FieldTargetType targetType, float recoveryGap, float recoveryFactor)
    {
        this._recoveryGap = recoveryGap;
        this._recoveryFactor = recoveryFactor;
        Init(context, effectiveTime, targetType);
    }

    protected override void OnInit()
    {
        _recoveryCount = 1;
    }

    protected override void OnUpdate()
    {
        // Because the count starts at 1, the first heal comes after one full gap. At most one tick
        // runs per frame, so if a frame spans several gaps the remaining ticks run on later
        // frames.
        if (this.elapsedTime > _recoveryCount * _recoveryGap)
        {
            _recoveryCount++;
            foreach(var each in GetTargetUnits())
            {
                int recoverdHp = (int)(each.unitContext.initialParameter.hp * _recoveryFactor);
                each.unitContext.UpdateHp(recoverdHp);;
                each.helper.ShowDamageText(recoverdHp, DamageTextType.Heal);
            }
        }
    }
}
