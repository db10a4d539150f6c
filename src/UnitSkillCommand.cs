/*
 * Serializable pairing of a skill's conditions with the effects it applies.
 */
using UnityEngine;

[System.Serializable]
public class UnitSkillCommand
{
    public UnitSkillCondition[] conditionList;

    public UnitSkillEffect[] effectList;
}
