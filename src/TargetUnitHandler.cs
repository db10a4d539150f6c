/*
 * Tracks living non-player units in the order they were added and moves the context's current
 * target among them. When the current target dies or escapes, the target passes to the next enemy,
 * wrapping around at the end. ChangeNext and ChangePrevicus step through the list and fall back to
 * no target past either end. Every change unsets the old unit, sets the new one and notifies the
 * context. Manual changes are accepted only between a wave's start and its finish.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetUnitHandler : BattleBehaviour {

	private bool enableChange;
	private List<BattleUnitBase> enemies = new List<BattleUnitBase>();

	protected override void OnInit() {
		context.OnAddUnit += OnAddUnit;
		context.OnDieUnit += OnDieUnit;
		context.OnEscapeUnit += OnDieUnit;
		context.OnStartWave += OnStartWave;
		context.OnFinishWave += OnFinishWave;
	}
	
	private void OnAddUnit(BattleUnitBase unit) {
		if (unit.unitContext.parameter.type == UnitType.Player) return;
		enemies.Add(unit);
	}
	
	private void OnDieUnit(BattleUnitBase unit) {
		if (unit.unitContext.parameter.type == UnitType.Player) return;

		if (unit == context.currentTargetUnit) {
			context.currentTargetUnit.unitContext.NoticeUnsetTarget();
			//倒されもっと倒すやつがいる場合は次ターゲットにスルー、最後のはnull
			if (enemies.Count > 1) {
				// The index is taken before the unit is removed, and it wraps. With enemies A, B,
				// C and C dying, (2 + 1) % 3 picks A.
				var next = (enemies.IndexOf(context.currentTargetUnit) + 1) % enemies.Count;
				context.currentTargetUnit = enemies[next];
				context.currentTargetUnit.unitContext.NoticeSetTarget();
			} else {
				context.currentTargetUnit = null;
			}
			context.NoticeChangeTargetUnit();
		}
		enemies.Remove(unit);
	}
	
	private void OnStartWave() {
		enableChange = true;
		//ウェーブ毎にターゲットがなしから始まる
		if (context.currentTargetUnit == null) return;
		context.currentTargetUnit.unitContext.NoticeUnsetTarget();
		context.currentTargetUnit = null;
		context.NoticeChangeTargetUnit();
	}
	
	private void OnFinishWave(bool isWin) {
		enableChange = false;
	}
	
	public void ChangeNext() {
		if (!enableChange) return;
		if (enemies.Count == 0) return;
		
		//ターゲットがない場合は固定で
		if (context.currentTargetUnit == null) {
			context.currentTargetUnit = enemies[0];
			context.currentTargetUnit.unitContext.NoticeSetTarget();
			context.NoticeChangeTargetUnit();
			return;
		}
		
		context.currentTargetUnit.unitContext.NoticeUnsetTarget();
		
		//次のターゲット
		var next = enemies.IndexOf(context.currentTargetUnit) + 1;
		
		//もういないならターゲットなしに
		if (next >= enemies.Count) {
			context.currentTargetUnit = null;
			context.NoticeChangeTargetUnit();
			return;
		}
		context.currentTargetUnit = enemies[next];
		context.currentTargetUnit.unitContext.NoticeSetTarget();		
		context.NoticeChangeTargetUnit();
	}
	
	public void ChangePrevicus() {
		if (!enableChange) return;
		if (enemies.Count == 0) return;
		
		if (context.currentTargetUnit == null) {
			context.currentTargetUnit = enemies[enemies.Count - 1];
			context.currentTargetUnit.unitContext.NoticeSetTarget();
			context.NoticeChangeTargetUnit();
			return;
		}
		
		context.currentTargetUnit.unitContext.NoticeUnsetTarget();
		
		var prev = enemies.IndexOf(context.currentTargetUnit) - 1;
		//いない場合はターゲットなしに
		if (prev < 0) {
			context.currentTargetUnit = null;
			context.NoticeChangeTargetUnit();
			return;
		}
		context.currentTargetUnit = enemies[prev];
		context.currentTargetUnit.unitContext.NoticeSetTarget();
		context.NoticeChangeTargetUnit();
	}
	
}
