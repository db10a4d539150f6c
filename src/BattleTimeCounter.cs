/*
 * Accumulates battle time only while a wave runs. It is disabled at init, turned on at wave start
 * and on return from the other world, and turned off at wave end and on moving there; BattleTime
 * is never reset here.
 */
using UnityEngine;

public class BattleTimeCounter : BattleBehaviour
{
    public float BattleTime = 0;

    protected override void OnInit()
    {
        this.enabled = false;

        context.timeCounter = this;
        context.OnStartWave += TurnOn;
        context.OnFinishWave += onFinishWave;
        this.context.OnMoveAnotherWorld += TurnOff;
        this.context.OnComeBackAnoterWorld += TurnOn;
    }

    void Update()
    {
        BattleTime += Time.deltaTime;
    }

    public void TurnOn()
    {
        this.enabled = true;
    }

    public void TurnOff()
    {
        this.enabled = false;
    }

    void onFinishWave(bool a)
    {
        TurnOff();
    }
}
