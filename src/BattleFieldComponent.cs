/*
 * Base for timed battle field effects. Init stores the context, shows the field panel when a
 * subclass supplies an effect, subscribes to wave end and then calls the OnInit hook. Update adds
 * frame time and runs OnUpdate until elapsedTime passes effectiveTime, then calls Finish, unless
 * isInfinity is set. Finish clears the panel, unsubscribes, runs OnFinish and destroys only this
 * component. A wave end just disables the component, which freezes its timer without running
 * OnFinish.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleFieldComponent : MonoBehaviour
{
    public bool isInfinity;
    protected BattleContext battleContext;
    protected BattlePageSetting.FieldSetting setting;
    protected float elapsedTime;
    protected float effectiveTime;
    protected FieldTargetType targetType;

    public virtual FieldType fieldType
    {
        get { return global::FieldType.None; }
    }

    protected virtual GameObject effect
    {
        get { return null; }
    }

    /// <summary>
    /// Subclass Init overloads store their own fields before calling this, because OnInit runs last
    /// and reads them.
    /// </summary>
    public void Init(BattleContext context, float effectiveTime, FieldTargetType targetType)
    {
        this.battleContext = context;
        this.effectiveTime = effectiveTime;
        this.targetType = targetType;
        this.setting = battleContext.setting.field;

        if (effect != null)
        {
            battleContext.stage.SetFieldPanel(effect);
        }

        battleContext.OnFinishWave += OnFinishWave;

        OnInit();
    }

    protected virtual void OnInit()
    {
    }

    private void Update()
    {
        this.elapsedTime += Time.deltaTime;

        // The test is strictly greater, so with effectiveTime 5 the field still ticks at exactly 5
        // seconds and ends on the first frame after that.
        if (!isInfinity && elapsedTime > effectiveTime)
        {
            Finish();
            return;
        }

        OnUpdate();
    }

    protected virtual void OnUpdate()
    {
    }

    public void Finish()
    {
        if (effect != null)
        {
            this.battleContext.stage.ClearFieldPanal();
        }

        this.battleContext.OnFinishWave -= OnFinishWave;
        this.OnFinish();
        Destroy(this);
    }

    protected virtual void OnFinish()
    {
    }

    private void OnFinishWave(bool isWin)
    {
        Stop();
    }

    private void Stop()
    {
        this.enabled = false;
    }

    protected HashSet<BattleUnitBase> GetTargetUnits()
    {
        switch (targetType)
        {
            case FieldTargetType.Enemy:
                return battleContext.players;
            case FieldTargetType.Player:
                return battleContext.enemies;
            default:
                return battleContext.all;
        }
    }
}
