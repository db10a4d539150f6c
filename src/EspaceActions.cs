/*
 * Extends the back step actions with an escape mode. An escape starts when another unit is within
 * the escape range plus half its collider width, and it ends once no other unit is within the
 * range times the AI stop factor plus that half width. A plain back step keeps the base start
 * handler and per-frame behavior, while escape mode skips the base start handler and adds the stop
 * check.
 */
using UnityEngine;

public class EspaceActions : BackActions
{
	public float probability = 1.0f;
	
	enum Mode
	{
		BackStep,
		Espace,
	}
	
	private Mode           _mode;
	private float          _rangeDistance;
	
	private AISetting _setting;
	
	protected override void OnInit()
	{
		base.OnInit();
		_setting = battleContext.setting.AI;
	}
	
	public void SetEscapeRange(TargetRangeTrigger range)
	{
		// Until this is called the range is 0, so an escape starts only when another unit's center
		// is within half its collider width.
		_rangeDistance = range.distance;
	}
	
	public void StartBackStep()
	{
		if (!StartAction()) { return; }
		
		_mode = Mode.BackStep;
	}
	
	public bool StartActionIfPossible()
	{
		if (!RandomUtility.IsHitPercent(probability)) { return false; }
		if (!ShouldStartEscape()) { return false; }
		if (!StartAction()) { return false; }
		_mode = Mode.Espace;
		return true;
	}
	
	bool ShouldStartEscape()
	{
		float x = unit.center.x;
		foreach (BattleUnitBase battleUnit in unit.helper.GetOhters())
		{
			float distance = Mathf.Abs(x - battleUnit.center.x);
			// Example: with a range of 2 and a collider 1 wide, the escape starts when the centers
			// are less than 2.5 apart on x.
			if (distance < _rangeDistance + battleUnit.boxCollider2D.size.x / 2)
			{
				return true;
			}
		}
		return false;
	}
	
	bool ShouldStopEscape()
	{
		float x = unit.center.x;
		foreach (BattleUnitBase battleUnit in unit.helper.GetOhters())
		{
			float distance = Mathf.Abs(x - battleUnit.center.x);
			// With a stop factor f and the same numbers, the escape goes on while any other unit
			// is closer than 2f + 0.5 on x.
			if (distance < _rangeDistance * _setting.escapeRangeStopMoveFactor + battleUnit.boxCollider2D.size.x / 2)
			{
				return false;
			}
		}
		return true;
	}
	
	bool IsInEscapeRange(BattleUnitBase target)
	{
		float distance = Mathf.Abs(unit.center.x - target.center.x);
		return distance < _rangeDistance * _setting.escapeRangeStopMoveFactor + target.boxCollider2D.size.x / 2;
	}
	
	protected override void OnStartBack(AnimatorStateInfo info)
	{
		if (_mode != Mode.BackStep)
		{
			return;
		}
		
		base.OnStartBack(info);
	}
	
	protected override void OnFrameBack()
	{
		if (_mode != Mode.BackStep)
		{
			if (ShouldStopEscape())
			{
				StopBack();
				return;
			}
			base.OnFrameBack();
		}
		else
		{
			base.OnFrameBack();
		}
	}
}
