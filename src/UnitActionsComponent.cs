/*
 * Base for components that map animation state names to UnitAction handlers. On each enable it
 * fetches the unit, its contexts and the animator, then runs OnInit so subclasses can register
 * their actions.
 */
using UnityEngine;

using System.Collections.Generic;

public class UnitActionsComponent : MonoBehaviour
{
	protected BattleUnit						    unit;
	protected BattleContext						battleContext;
	protected BattleUnitContext				unitContext;
	protected Animator								animator;

	protected Dictionary<string, UnitAction>	actions = new Dictionary<string, UnitAction>();
	
	private void OnEnable()
	{
		unit = GetComponent<BattleUnit>();
		battleContext = unit.battleContext;
		unitContext = unit.unitContext;
		animator = GetComponent<Animator>();
		OnInit();
	}
	
	protected virtual void OnInit() {}
	
	public Dictionary<string, UnitAction> GetHandlingActions()
	{
		return actions;
	}

	/// <summary>
	/// A later registration under the same name replaces the earlier one, so running OnInit again
	/// on re-enable leaves no duplicates.
	/// </summary>
	protected void AddAction(string animeName, UnitAction action)
	{
		actions[animeName] = action;
	}
}
