/*
 * Adds a BattleContext to activation strategies; SkillActiveComponent assigns it when it adds one.
 */
using UnityEngine;

public class BattleSkillActiveStrategy
	: SkillActiveStrategyComponent
{
	public BattleContext battleContext;
}
