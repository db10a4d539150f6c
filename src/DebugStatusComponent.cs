/*
 * Base for debug statuses attached to a unit's object. Start binds the unit and both contexts from
 * the same object, pauses on wave end, resumes on wave start, then calls OnStart. Finish or
 * ForcingFinish unsubscribes, runs the subclass OnFinish and destroys the component. SetValue and
 * GetValue do nothing by default.
 */
using UnityEngine;

public class DebugStatusComponent : MonoBehaviour
{
    protected BattleUnitBase unit;
    protected BattleContext battleContext;
    protected BattleUnitContext unitContext;

    public virtual DebugStatus status
    {
        get { return global::DebugStatus.None; }
    }

    void Start()
    {
        unit = GetComponent<BattleUnitBase>();
        unitContext = unit.unitContext;
        battleContext = unit.battleContext;

        battleContext.OnFinishWave += OnFinishWave;
        battleContext.OnStartWave += Resume;

        OnStart();
    }

    protected virtual void OnStart()
    {
    }

    void Update()
    {
        OnUpdate();
    }

    protected virtual void OnUpdate()
    {
    }

    protected void Finish()
    {
        battleContext.OnFinishWave -= OnFinishWave;
        battleContext.OnStartWave -= Resume;

        OnFinish();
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

    private void Resume()
    {
        this.enabled = true;
    }

    public void ForcingFinish()
    {
        Finish();
    }

    public virtual void SetValue(int value)
    {
    }

    public virtual int GetValue()
    {
        return 0;
    }

    void OnDestroy()
    {
        // The context is null when the component is destroyed before Start ran, so there is
        // nothing to unsubscribe; after Finish, removing the handlers again has no effect.
        if (battleContext == null){
            return;
        }

        battleContext.OnFinishWave -= OnFinishWave;
        battleContext.OnStartWave -= Resume;
    }
}
