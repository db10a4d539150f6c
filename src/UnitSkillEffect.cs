/*
 * Serializable description of one skill effect: its target, the sets that limit which units it can
 * affect, the property it changes, and the value and mode of that change.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class UnitSkillEffect
{
    public UnitSkillTargetType targetType;

    // 作用可能範囲
    public HashSet<UnitBattleAttribute> attributeLimits;
    public HashSet<UnitBattleType> battleTypeLimits;
    public HashSet<MoveType> moveTypeLimits;
    public HashSet<JobType> jobLimits;

    public HashSet<int> fieldLimits;
    public HashSet<int> rarityLimits;

    public UnitSkillEffectProperty property;

    public string reflectValue;

    public UnitSkillReflectHow reflectHow;

    public UnitSkillType type;
}
