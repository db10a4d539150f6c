/*
 * Properties that can be evaluated, numbered 1 to 4, with Combo aliasing ComboCount.
 */
using System;

public enum UnitSkillEvaluateProperty
{
	ComboCount = 1,
	JobCount,
	Attribute,
	Hp,
	Combo = ComboCount
}
