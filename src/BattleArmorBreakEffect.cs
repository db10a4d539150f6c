/*
 * Drives the battle-wide part of a break for non-player units that start with super armor points:
 * on such a unit's break it lowers the global time scale through TimeManager for the unit's break
 * motion duration and shows the break cut-in for the configured display time. Update puts the time
 * scale back to 1 and hides the cut-in once their end times have passed. Entering the other world
 * ends both at once. A break during the other world only reserves the cut-in, which is shown on
 * return without slow motion.
 */
using UnityEngine;

public class BattleArmorBreakEffect : BattleBehaviour {
	
	private float finishSlowMotionTime;
	private bool isSlowMotion;
	private float finishDisplayCutinTime;
	private bool isDisplayCutin;
	
	private ArmorBreakSetting setting;
	
	protected override void OnInit ()
	{
		this.context.OnAddUnit += OnAddUnit;
		context.OnMoveAnotherWorld += OnMoveAnotherWorld;
		context.OnComeBackAnoterWorld += OnComeBackAnoterWorld;
		this.setting = context.setting.armorBreak;
	}	
	
	void Update ()
	{
		// スローモーション中であれば計測して、時間になったら戻す
		if (isSlowMotion)
		{
			if (Time.time > this.finishSlowMotionTime)
			{
				FinishSlowMotion ();
			}
		}
		// カットイン表示中であれば計測して、時間になったら消す
		if (isDisplayCutin)
		{
			if (Time.time > this.finishDisplayCutinTime)
			{
				HideCutin ();
			}
		}
	}
	
	// ユニット追加
	private void OnAddUnit (BattleUnitBase unit)
	{
		// Player units and units with zero initial super armor are never subscribed, so only the
		// others can start slow motion or the cut-in.
		if (unit.unitContext.parameter.type == UnitType.Player)
		{
			return;
		}
		if (unit.unitContext.initialParameter.superArmorPoint == 0)
		{
			return;
		}
		unit.unitContext.OnStartBreak += OnStartBreak;
		unit.unitContext.OnFinishBreak += OnFinishBreak;
	}
	
	// 怒り状態になった時
	private bool isReservedCutin;
	
	private void OnStartBreak (BattleUnitBase unit)
	{
		if (context.inAnotherWorld)
		{
			isReservedCutin = true;
			return;
		}
		StartSlowMotionIfNeed(unit);
		ShowCutin ();
	}
	
	// 怒り状態から戻った時
	private void OnFinishBreak (BattleUnitBase unit)
	{
	}
	
	// スローモーション開始
	private void StartSlowMotionIfNeed (BattleUnitBase unit)
	{
		// Only a BattleUnit has animationSetting; other BattleUnitBase kinds skip slow motion but
		// still show the cut-in.
		BattleUnit battleUnit = unit as BattleUnit;
		if (battleUnit == null)
		{
			return;
		}
		float duration = battleUnit.animationSetting.breakMotionDuration;
		if (duration == 0f)
		{
			return;
		}
		// Overlapping breaks extend the slow motion but never shorten it: with an end at t=10, a
		// break at t=8 with duration 1 leaves it at 10, and duration 5 moves it to 13. The time
		// scale is only set on the first break.
		if (isSlowMotion)
		{
			finishSlowMotionTime = Mathf.Max (finishSlowMotionTime, Time.time + duration);
		}
		else
		{
			finishSlowMotionTime = Time.time + duration;
			TimeManager.Instance.SetTimeScale (setting.breakMotionTimeScale);
			isSlowMotion = true;
		}
	}
	
	public void FinishSlowMotion ()
	{
		// Always resets to 1, not to whatever scale was set before the slow motion.
		TimeManager.Instance.SetTimeScale (1f);
		isSlowMotion = false;
	}
	
	private void ShowCutin ()
	{
		context.ui.ShowBreakCutin ();
		// A new break while the cut-in is showing restarts its display timer.
		finishDisplayCutinTime = setting.cutinDisplayTime + Time.time;
		isDisplayCutin = true;
	}
	
	private void HideCutin ()
	{
		context.ui.HideBreakCutin ();
		isDisplayCutin = false;
	}

	private void OnMoveAnotherWorld ()
	{
		if (isSlowMotion)
		{
			FinishSlowMotion ();
		}
		if (isDisplayCutin)
		{
			HideCutin ();
		}
	}

	private void OnComeBackAnoterWorld ()
	{
		if (!isReservedCutin)
		{
			return;
		}
		// Only the reserved cut-in is shown on return; the slow motion is not replayed.
		ShowCutin ();
		
		isReservedCutin = false;
	}
}
