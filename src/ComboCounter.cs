/*
 * Tracks a unit's combo window. IncrementCombo starts or extends the combo and stamps the time,
 * and Update resets the count once the ground or air limit from the runtime setting has run out.
 * Forced idle pauses the check, and destruction resets the count.
 */
using UnityEngine;

public class ComboCounter : UnitBaseBehaviour
{
    private float _comboStartTime;

    protected override void OnInit()
    {
        unitContext.OnDestroy += OnJustDestroy;
        unitContext.OnEnableForceIdle += Stop;
        unitContext.OnDisableForceIdle += Resume;
    }

    void Update()
    {
        BattleUnitRuntimeParameter parameter = unitContext.parameter;

        if (parameter.combo == 0)
        {
            return ;
        }

        BattlePageRuntimeSetting setting = context.runtimeSetting;
        float limitTime = parameter.isAir ? setting.comboLimitTimeInAir : setting.comboLimitTimeOnGround;

        // The combo resets once start plus limit is no longer in the future: started at 10 with a
        // 2 second limit, it ends at 12.
        if (_comboStartTime + limitTime > Time.time)
        {
            return ;
        }

        unitContext.ResetComboCount();
    }

    public void IncrementCombo(AttackRangeTrigger trigger)
    {
        if (unitContext.parameter.combo > 0)
        {
            IncrementComboCount();
            return ;
        }
        // A new combo starts only when the trigger's unit is using a BasicA or BasicB attack.
        BattleUnitRuntimeParameter condition = trigger.unit.unitContext.parameter;

        if (condition.attackType == AttackType.BasicA){
            StartComboCount();
            return ;
        }
        if (condition.attackType == AttackType.BasicB)
        {
            StartComboCount();
        }
    }

    private void StartComboCount()
    {
        _comboStartTime = Time.time;
        unitContext.StartComboCount(1);
    }

    private void IncrementComboCount()
    {
        _comboStartTime = Time.time;
        unitContext.IncrementComboCount(1);
    }

    private void Stop()
    {
        this.enabled = false;
    }

    private void Resume()
    {
        this.enabled = true;
        // This back-dates the start so the ground window closes comboLimitAfterUltraSkill seconds
        // after resuming. With a ground limit of 3 and an after-skill value of 1, resuming at 20
        // gives a start of 18, so the combo ends at 21.
        _comboStartTime = Time.time - this.context.runtimeSetting.comboLimitTimeOnGround + this.context.setting.combo.comboLimitAfterUltraSkill;
    }

    private void OnJustDestroy()
    {
        unitContext.ResetComboCount();
    }
}
