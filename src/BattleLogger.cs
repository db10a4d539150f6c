/*
 * Keeps a bounded, oldest-first list of battle log entries and registers itself as the battle
 * context's logger. It calls OnChangeLog after each new entry; unit names for entries come from
 * its own BattleLogContext.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BattleLogger : BattleBehaviour
{
    public Action OnChangeLog;
    public int MaxCount = 200;

    public LinkedList<BattleLogItem> Logs = new LinkedList<BattleLogItem>();

    private BattleLogContext logContext = new BattleLogContext();

    protected override void OnInit()
    {
        context.logger = this;
    }

    /// <summary>
    /// Returns the live list, not a snapshot.
    /// </summary>
    public IEnumerable<BattleLogItem> GetLog()
    {
        return Logs;
    }

    /// <summary>
    /// Because of the Conditional attribute, calls to this method are removed at compile time
    /// unless BATTLE_LOG_ON is defined.
    /// </summary>
    [System.Diagnostics.Conditional("BATTLE_LOG_ON")]
    public void SaveDamageLog(BattleUnitBase dealUnit, BattleUnitBase dealedUnit,float attackFactor,float attributeFactor, DamageData damageData)
    {
        SaveLog(new BattleDamageLog(logContext, dealUnit, dealedUnit, attackFactor,attributeFactor,damageData));
    }
 
    private void SaveLog(BattleLogItem log)
    {
        Logs.AddLast(log);

        // Trims from the front after appending: with MaxCount 200, adding the 201st entry drops
        // the oldest. A MaxCount of 0 or less empties the list, including the new entry.
        while (Logs.Count > MaxCount)
        {
            Logs.RemoveFirst();
        }

        if (OnChangeLog != null)
        {
            OnChangeLog();
        }
    }

    private void OnAddUnit(BattleUnitBase unit)
    {
        logContext.AddUnit(unit);
    }

    private void OnRemoveUnit(BattleUnitBase unit)
    {
        logContext.RemoveUnit(unit);
    }
}
