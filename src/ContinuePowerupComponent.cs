/*
 * Timed power-up that stays dormant until a wave starts. Every wave start before it finishes
 * restarts the timer from continuePowerupDuration and grants an infinite skill count. While
 * hooked, it zeroes damage in data passed through the dealt-damage hook and marks it Buff,
 * multiplies attack and protects from bad status. Timeout and death both unhook everything and
 * unset the infinite count, but only the timeout destroys the component.
 */
using UnityEngine;

public class ContinuePowerupComponent : UnitBehaviour
{
    private float finishTime;
    private AISetting setting;

    protected override void OnInit()
    {
        this.context.OnStartWave += OnStartWave;
        unitContext.CalculateDealedDamageEffect += CalculateDealedDamageEffect;
        unitContext.CalculateAttackEffect += CalculateAttackEffect;
        unitContext.ShouldProtectBadStatus += ShouldProtectBadStatus;
        unitContext.OnDie += OnFinish;
        this.enabled = false;
    }

    private void Finish()
    {
        OnFinish();
        Destroy(this);
    }

    void Update()
    {
        if (Time.time < finishTime)
        {
            return ;
        }

        Finish();
    }

    private void OnStartWave()
    {
        this.setting = context.setting.AI;
        finishTime = Time.time + setting.continuePowerupDuration;
        this.enabled = true;
        unitContext.SetInfinitySkillCount();
    }

    private DamageData CalculateDealedDamageEffect(DamageData damageData, AttackRangeTrigger trigger)
    {
        damageData.damage = 0;
        damageData.textType = DamageTextType.Buff;
        return damageData;
    }

    private bool ShouldProtectBadStatus()
    {
        return true;
    }

    private int CalculateAttackEffect(int attack, UnitBattleAttribute attribute)
    {
        // Before the first wave start no setting is loaded, so attack passes through unchanged.
        if (setting == null) return attack;
        return (int)(attack * setting.continuePowerupAttackMultiple);
    }

    private void OnFinish()
    {
        context.OnStartWave -= OnStartWave;
        unitContext.CalculateDealedDamageEffect -= CalculateDealedDamageEffect;
        unitContext.CalculateAttackEffect -= CalculateAttackEffect;
        unitContext.ShouldProtectBadStatus -= ShouldProtectBadStatus;
        unitContext.OnDie -= OnFinish;

        this.enabled = false;
        unitContext.UnsetInfinitySkillCount();
    }
}
