/*
 * Records one damage event as a battle log entry. The constructor copies both units' display names
 * from the log context and stores the damage and the two factors; LogText turns them into one line
 * of text.
 */
using System.Text;
using UnityEngine;

public class BattleDamageLog : BattleLogItem
{
    public string DealUnitName;
    public string DealedUnitName;
    public int Damage;
    public float AttackFactor;
    public float AttributeFactor;

    /// <summary>テキストログ</summary>
    private string logText;

    public BattleDamageLog(BattleLogContext logContext, BattleUnitBase dealUnit, BattleUnitBase dealedUnit, float attackFactor, float attributeFactor, DamageData damageData)
    {
        // Names are looked up at creation, so the entry keeps them after the units leave the
        // context's map.
        DealUnitName = logContext.GetUnitName(dealUnit);
        DealedUnitName = logContext.GetUnitName(dealedUnit);
        Damage = damageData.damage;
        AttackFactor = attackFactor;
        AttributeFactor = attributeFactor;
    }

    public string LogText
    {
        get
        {
            // The text is built on first read and then cached, so later changes to the public
            // fields do not show up. Example: names (1)Slime and (2)Goblin, damage 120 and factors
            // 1.24 and 2.0 give "(1)Slimeが(2)Goblinに120のダメージ。(F:1.2 A:2.0)".
            if (logText == null)
            {
                var builder = new StringBuilder();
                builder.Append(DealUnitName).Append("が");
                builder.Append(DealedUnitName).Append("に");
                builder.Append(Damage).Append("のダメージ。");
                builder.AppendFormat("(F:{0:F1} A:{1:F1})", AttackFactor, AttributeFactor);

                logText = builder.ToString();
            }
            return logText;
        }
    }
}
