/*
 * Gives option enemy units a timed chance to switch to RunAway mode whenever the neutral phase
 * asks for a mode switch. OnStart removes the component from player units and from units whose
 * initial parameter is not an option. Otherwise it records the battle start time and adds
 * DrawSwitchModeOnNeutral to ShouldSwitchModeOnNeutral.
 */
using UnityEngine;

public class EnemyRunAwayModeSwitcher : UnitModeSwitcher {
    [Range(0, 1)]
    public float probability = 0.1f;
    public float startTime = 30;
    public float intervalTime = 5;

    private float _battleStartTime;
    private int _drawCount;
    private BattleUnit _unit;

    protected override void OnStart() {
        _unit = GetComponent<BattleUnit>();
        if (_unit.unitContext.parameter.type == UnitType.Player) {
            Destroy(this);
            return;
        }

        if (!_unit.unitContext.initialParameter.isOption) {
            Destroy(this);
            return;
        }

        _battleStartTime = Time.time;
        _drawCount = 0;
        _unit.unitContext.ShouldSwitchModeOnNeutral += DrawSwitchModeOnNeutral;
    }

    /// <summary>
    /// Returns true only after asking the brain for RunAway. A draw is allowed once startTime plus
    /// intervalTime times the failed-draw count has passed since battle start.
    /// </summary>
    private bool DrawSwitchModeOnNeutral() {
        // 指定時間が経過しているか
        if (_battleStartTime + startTime + intervalTime * _drawCount > Time.time) {
            return false;
        }

        // 確率で発動するか
        if (!RandomUtility.IsHitPercent(probability)) {
            // Each failed draw pushes the next allowed draw back by intervalTime, so with 30 and 5
            // the draws fall at 30, 35, 40 seconds and so on.
            _drawCount++;
            return false;
        }

        brain.SwitchMode(BattleUnitMode.RunAway);

        return true;
    }
}
