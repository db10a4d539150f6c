/*
 * Keeps a boss idle in its inactive mode. While the mode is enabled, every part allows overkill,
 * and disabling the mode turns it off again. A pending finish request is allowed on each update,
 * and a request for normal mode is allowed as soon as it is received.
 */
using UnityEngine;

public class BossInactiveAI : BossAI
{
    protected override void OnRecivedFinishModeRequest(BattleUnitMode mode)
   {
        // Only a request for normal mode is allowed here. Other modes are left for the
        // pending-request check in OnUpdate.
        if (mode == BattleUnitMode.NORMAL)
        {
            AllowFinishMode();
            return;
        }
    }

    protected override void OnEnableMode()
    {
        base.OnEnableMode();

        // Every part gets the flag, not only the body, and OnDisableMode resets all of them.
        foreach (BattleBossPart part in boss.parts)
        {
            part.unitContext.parameter.allowOverKill = true;
        }
    }

    protected override void OnDisableMode()
    {
        base.OnDisableMode();

        foreach (BattleBossPart part in boss.parts)
        {
            part.unitContext.parameter.allowOverKill = false;
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (existsFinishModeRequest) {
            AllowFinishMode();
            return;
        }
    }
}
