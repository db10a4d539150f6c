/*
 * Drives a unit's super armor over time. While the unit is broken, it counts down the break time
 * and then ends the break. Otherwise it regains super armor points at a rate scaled by a factor.
 * Events from the unit and battle contexts set that factor and can pause the countdown: force idle
 * uses the ultra-skill factor and freezes the countdown, a finished wave sets the factor to zero,
 * and a new wave restores the factor and ends any break still running.
 */
using UnityEngine;

public class ArmorBreakHandler : UnitBehaviour
{
    private float recoveryFractionPart = 0;
    private BattleUnitParameter initialParameter;
    private BattleUnitRuntimeParameter parameter;
    private float recoveryPerSecond;
    /// <summary>
    /// Stays 0 until a wave starts or force idle ends, so no points are regained before then.
    /// </summary>
    private float superArmorPointRecoveryFactor;
    private bool isStopRecoverBreak;
    private ArmorBreakSetting setting;

    protected override void OnInit()
    {
        parameter = unitContext.parameter;
        initialParameter = unitContext.initialParameter;
        recoveryPerSecond = initialParameter.superArmorRecoveryPerSecond;
        setting = context.setting.armorBreak;
        unitContext.OnStartBreak += OnStartBreak;
        unitContext.OnEnableForceIdle += OnEnableForceIdle;
        unitContext.OnDisableForceIdle += OnDisableForceIdle;
        context.OnStartWave += OnStartWave;
        context.OnFinishWave += OnFinishWave;
    }

    private void Update()
    {
        if (parameter.isBreak == true)
        {
            RecoverBreak();
        }
        else
        {
            RecoverSuperArmorPoint();
        }
    }

    private void RecoverBreak()
    {
        if (isStopRecoverBreak == true)
        {
            return;
        }
        parameter.breakRemainTime -= Time.deltaTime;
        if (parameter.breakRemainTime > 0.0f)
        {
            return;
        }
        FinishBreak();
    }

    private void FinishBreak()
    {
        unitContext.UpdateSuperArmorPoint(initialParameter.superArmorPoint);
        parameter.breakRemainTime = 0.0f;
        unitContext.NoticeFinishBreak();
    }

    private void RecoverSuperArmorPoint()
    {
        // A zero factor, before the first wave or after a wave ends, skips accumulation entirely,
        // so no fraction builds up meanwhile.
        if (superArmorPointRecoveryFactor == 0.0f)
        {
            return;
        }

        // Only whole points are passed on and the remainder is kept. For example, 3 per second at
        // factor 1 with 0.1 s frames adds 0.3 each frame; the fourth frame reaches 1.2, sends 1
        // and keeps 0.2.
        recoveryFractionPart += recoveryPerSecond * superArmorPointRecoveryFactor * Time.deltaTime;
        if (recoveryFractionPart < 1.0f)
        {
            return;
        }
        int recoverPoint = (int)recoveryFractionPart;
        unitContext.UpdateSuperArmorPoint(recoverPoint);
        recoveryFractionPart -= recoverPoint;
    }

    private void OnStartBreak(BattleUnitBase mine)
    {
        parameter.breakRemainTime = initialParameter.breakRecoveryTime;
    }

    private void OnEnableForceIdle()
    {
        superArmorPointRecoveryFactor = setting.recoveryFactorInUltraSkill;
        isStopRecoverBreak = true;
    }

    private void OnDisableForceIdle()
    {
        superArmorPointRecoveryFactor = 1.0f;
        isStopRecoverBreak = false;
    }

    private void OnStartWave()
    {
        superArmorPointRecoveryFactor = 1.0f;
        // A break still running when a wave starts is ended at once rather than carried into the
        // wave.
        if (parameter.isBreak == true)
        {
            FinishBreak();
        }
    }

    private void OnFinishWave(bool isWin)
    {
        superArmorPointRecoveryFactor = 0.0f;
    }
}
