/*
 * Keeps the set of active skill effects, calling hooks only when an effect is actually added or
 * removed. Helpers apply an effect's reflectValue to a number, with optional lower bounds, for
 * subclasses recalculating stats.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillEffectComponent
	: MonoBehaviour
{
	protected HashSet<UnitSkillEffect> effectiveEffects = new HashSet<UnitSkillEffect>();
	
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
	
	public void EnableSkillEffect(UnitSkillEffect effect)
	{
		// HashSet.Add returns false for a duplicate, so the hook does not run twice.
		if( ! effectiveEffects.Add(effect) ) {
			return;
		}
		OnEnableSkillEffect(effect);
	}
	
	protected virtual void OnEnableSkillEffect( UnitSkillEffect effect )
	{
	}
	
	public void DisableSkillEffect(UnitSkillEffect effect)
	{
		if( ! effectiveEffects.Remove(effect) ) {
			return;
		}
		OnDisableSkillEffect(effect);
	}
	
	protected virtual void OnDisableSkillEffect( UnitSkillEffect effect )
	{
	}
	
	protected float ApplyReflectValue( float origin, UnitSkillEffect effect )
	{
		// For example, origin 10 with Multiply "0.5" gives 5. Override ignores origin, an unknown
		// reflectHow returns origin unchanged, and float Divide by "0" yields infinity.
		float value = float.Parse(effect.reflectValue);
		switch( effect.reflectHow ) {
		case UnitSkillReflectHow.Add:
			return origin + value;
		case UnitSkillReflectHow.Subtract:
			return origin - value;
		case UnitSkillReflectHow.Multiply:
			return origin * value;
		case UnitSkillReflectHow.Divide:
			return origin / value;
		case UnitSkillReflectHow.Override:
			return value;
		default:
			return origin;
		}
	}
	
	protected float ApplyReflectValue( float origin, float minValue, UnitSkillEffect effect )
	{
		// Clamps from below; for example, 2 Subtract "3" with minValue 0 gives 0.
		return Mathf.Max( minValue, ApplyReflectValue( origin, effect ) );
	}

	protected int ApplyReflectValue( int origin, UnitSkillEffect effect )
	{
		// Add, Subtract and Override parse reflectValue as int. Multiply and Divide parse it as
		// float and truncate toward zero: 7 Multiply "1.5" gives 10.
		switch( effect.reflectHow ) {
		case UnitSkillReflectHow.Add:
			return origin + int.Parse(effect.reflectValue);
		case UnitSkillReflectHow.Subtract:
			return origin - int.Parse(effect.reflectValue);
		case UnitSkillReflectHow.Multiply:
			return (int)(origin * float.Parse(effect.reflectValue));
		case UnitSkillReflectHow.Divide:
			return (int)(origin / float.Parse(effect.reflectValue));
		case UnitSkillReflectHow.Override:
			return int.Parse(effect.reflectValue);
		default:
			return origin;
		}
	}
	
	protected int ApplyReflectValue( int origin, int minValue, UnitSkillEffect effect )
	{
		return Mathf.Max( minValue, ApplyReflectValue( origin, effect ) );
	}
}
