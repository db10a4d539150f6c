/*
 * Base for components that watch skill conditions and report their state through callbacks.
 * EnableSkillCondition stores a condition with its callback and an inactive state, and
 * DisableSkillCondition removes it. Subclasses react via OnEnable/OnDisableSkillCondition and
 * OnInit, which Start calls once. They use IsSatisfyCompareValue to test a value against the
 * condition.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillActiveStrategyComponent
	: MonoBehaviour
{
	/// <summary>
	/// Keyed by condition. isActive starts false and is updated by subclasses before they invoke
	/// onChangeState.
	/// </summary>
	protected Dictionary<UnitSkillCondition, ConditionData> effectiveConditions = new Dictionary<UnitSkillCondition, ConditionData>();
	
	protected class ConditionData
	{
		public bool isActive;
		public System.Action<UnitSkillCondition, bool> onChangeState;
	}
	
	protected virtual void Start()
	{
		OnInit();
	}
	
	/// <summary>
	/// 初期化時に一度だけ呼ばれます
	/// </summary>
	protected virtual void OnInit()
	{
	}
	
	public void EnableSkillCondition(UnitSkillCondition condition, System.Action<UnitSkillCondition, bool> onChangeStateCallback)
	{
		// A repeated registration is ignored, so the first callback is kept.
		if( effectiveConditions.ContainsKey(condition) ) {
			return;
		}
		
		var data = new ConditionData();
		
		data.onChangeState = onChangeStateCallback;
		
		effectiveConditions.Add( condition, data );
		OnEnableSkillCondition(condition);
	}
	
	protected virtual void OnEnableSkillCondition( UnitSkillCondition condition )
	{
	}
	
	public void DisableSkillCondition(UnitSkillCondition condition)
	{
		// Remove returns false for an unknown condition, so the hook runs only for registered
		// ones.
		if( ! effectiveConditions.Remove(condition) ) {
			return;
		}
		OnDisableSkillCondition(condition);
	}
	
	protected virtual void OnDisableSkillCondition( UnitSkillCondition condition )
	{
	}
	
	protected bool IsSatisfyCompareValue( float value, UnitSkillCondition condition )
	{
		// float.Parse throws on non-numeric text and uses the current culture. For example,
		// compareValue "10" with Equal_Higher and value 12 gives true. An unknown compareHow
		// always returns false.
		float compareValue = float.Parse(condition.compareValue);
		switch( condition.compareHow ) {
		case UnitSkillCompareHow.Equal_Higher:
			return ( value >= compareValue );
		case UnitSkillCompareHow.Equal_Lower:
			return ( value <= compareValue );
		case UnitSkillCompareHow.Equal:
			return ( value == compareValue );
		case UnitSkillCompareHow.NotEqual:
			return ( value != compareValue );
		default:
			return false;
		}
	}
	
	protected bool IsSatisfyCompareValue( int value, UnitSkillCondition condition )
	{
		// int.Parse rejects fractional text such as "1.5" with a FormatException.
		int compareValue = int.Parse(condition.compareValue);
		switch( condition.compareHow ) {
		case UnitSkillCompareHow.Equal_Higher:
			return ( value >= compareValue );
		case UnitSkillCompareHow.Equal_Lower:
			return ( value <= compareValue );
		case UnitSkillCompareHow.Equal:
			return ( value == compareValue );
		case UnitSkillCompareHow.NotEqual:
			return ( value != compareValue );
		default:
			return false;
		}
	}
}
