/*
 * Runs fever mode. NoticeFever starts a fever, counts a new one in the end data and switches the
 * stage. FixedUpdate advances the fever timer until the configured duration passes, then ends the
 * fever and switches the stage back. Outside fever, it also times the interval after which fever
 * items may drop again.
 */
using System;
using UnityEngine;

public class BattleFeverComponent : BattleBehaviour
{
    public event Action OnStartFever;
    public event Action OnFinishFever;
    public event Action OnFeverEffectStart;
    public event Action OnFeverEffectFinish;

    private bool _isFever;
    private float time;
    private float timeUntilNextOrb;
    public bool timeCountStart = false;
    private int feverDurationTime;
    private int feverDropInterval;

    protected override void OnInit()
    {
        context.battleFeverComponent = this;
        feverDurationTime = context.startData.setting.ftModeDuration;
        feverDropInterval = context.startData.setting.ftModeDropItemTimeInterval;
    }

    private void Update()
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        if (_isFever == true)
        {
            // Shows the remaining whole seconds; e.g. duration 30 and time 12.7 show 18.
            context.ui.SetFeverModeCount(feverDurationTime - (int) time);
        }
    }

    private void FixedUpdate()
    {
        // Runs only while items are not droppable and no fever is active; once the interval
        // passes, drops are allowed and the timer restarts.
        if (context.canDropFeverItem == false && _isFever == false)
        {
            timeUntilNextOrb += Time.fixedDeltaTime;
            if (timeUntilNextOrb > feverDropInterval)
            {
                context.canDropFeverItem = true;
                timeUntilNextOrb = 0;
            }
        }
        // The fever timer waits for timeCountStart, pauses during the boss appearance animation,
        // and does not count time spent in the other world.
        if (_isFever == false || timeCountStart == false || context.isBossAppearAnimationPlaying == true)
        {
            return;

        }
        if (context.inAnotherWorld == false)
        {
            time += Time.fixedDeltaTime;
        }
        if (time > feverDurationTime)
        {
            Finish();
        }
    }

    private void OnStart(bool isContinue)
    {
        time = 0.0f;
        // A continued fever, or a restart during fever, resets the timer without adding to the
        // fever count.
        if (_isFever == false && isContinue == false)
        {
            ++context.endData.totalFeverCnt;
        }
        _isFever = context.isFeverTime = true;
        if (OnStartFever != null)
        {
            OnStartFever();
        }
    }

    private void Finish()
    {
        _isFever = context.isFeverTime = false;
        if (OnFinishFever != null)
        {
            OnFinishFever();
        }
        NoticeFinishFever();
    }

    public void NoticeFever(bool isContinue = false)
    {
        OnStart(isContinue);
        OnFeverEffectStart();
        context.stage.SwitchNormalFeverStage(true);
    }

    public void NoticeFinishFever()
    {
        OnFeverEffectFinish();
        // Cleared so the next fever's timer waits until timeCountStart is set again.
        timeCountStart = false;
        context.stage.SwitchNormalFeverStage(false);
    }
}
