/*
 * Gives each battle unit a numbered display name when it is added, and returns that name for log
 * entries until the unit is removed.
 */
using System.Collections.Generic;

public class BattleLogContext
{
    /// <summary>
    /// The counter only grows, so numbers are not reused after RemoveUnit.
    /// </summary>
    public int UnitIndex = 0;
    public Dictionary<BattleUnitBase, string> UnitNameMap = new Dictionary<BattleUnitBase, string>();

    public string GetUnitName(BattleUnitBase unit)
    {
        return UnitNameMap[unit];
    }

    public void AddUnit(BattleUnitBase unit)
    {
        // Example: "Enemy_Slime(Clone)" keeps the text after the first underscore, drops "(Clone)"
        // and becomes "(1)Slime". With no underscore, IndexOf gives -1, so the whole name is kept.
        string name = unit.name;
        name = name.Substring(name.IndexOf('_') + 1).Replace("(Clone)", string.Empty);
        name = string.Format("({0}){1}", ++UnitIndex, name);
        UnitNameMap.Add(unit, name);
    }

    public void RemoveUnit(BattleUnitBase unit)
    {
        UnitNameMap.Remove(unit);
    }
}
