/*
 * Serializable skill condition: what is evaluated on which target, compared how against a value
 * kept as a string.
 */
using UnityEngine;
using System;

[System.Serializable]
public class UnitSkillCondition
{
    public UnitSkillEvaluateTerm evaluateTerm;

    public UnitSkillTargetType targetType;

    public UnitSkillEvaluateProperty property;

    public string compareValue; //int or UnitBattleStyle の enum名

    public UnitSkillCompareHow compareHow;

    public UnitSkillType type;
}
