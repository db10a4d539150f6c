/*
 * Lets non-player units switch into Skill mode from the neutral phase, either by a random draw or
 * by a forced skill. DrawSwitchModeOnNeutral is hooked into ShouldSwitchModeOnNeutral and returns
 * true when it has switched the brain. A cooldown end time, _skillIntervalFinishTime, is shared
 * between the draw and SwitchSkill. OnChangeComboCount raises _forceSkill, and the next draw after
 * the cooldown uses it.
 */
using UnityEngine;

public class EnemySkillModeSwitcher : UnitModeSwitcher {
    [Range(0, 1)]
    public float invokeSkillProbability = 0.3f;
    public float skillIntervalTime = 10;
    public float counterThresholdComboOngoingTime = 10;

    private float _skillIntervalFinishTime;
    private bool _forceSkill;
    private BattleUnit _unit;

    protected override void OnStart() {
        _unit = GetComponent<BattleUnit>();
        if (_unit.unitContext.parameter.type == UnitType.Player) {
            Destroy(this);
            return;
        }

        _unit.unitContext.ShouldSwitchModeOnNeutral += DrawSwitchModeOnNeutral;
        _unit.unitContext.OnChangeComboCount += OnChangeComboCount;
    }

    private bool DrawSwitchModeOnNeutral() {
        // While the skill is unavailable the cooldown keeps moving forward, so a full
        // skillIntervalTime must pass after the skill becomes available.
        if (!unit.unitContext.IsAvailableSkill()) {
            _forceSkill = false;
            _skillIntervalFinishTime = Time.time + skillIntervalTime;
            return false;
        }

        // A force raised during the cooldown is dropped here rather than kept for later.
        if (_skillIntervalFinishTime > Time.time) {
            _forceSkill = false;
            return false;
        }

        if (_forceSkill) {
            SwitchSkill();
            return true;
        }

        if (!RandomUtility.IsHitPercent(invokeSkillProbability)) {
            return false;
        }

        SwitchSkill();
        return true;
    }

    private void SwitchSkill() {
        _forceSkill = false;
        brain.SwitchMode(BattleUnitMode.Skill);
        _skillIntervalFinishTime = Time.time + skillIntervalTime;
    }

    /// <summary>
    /// Forces a skill only when the combo has dropped to zero and at least
    /// counterThresholdComboOngoingTime seconds have passed since ongoingComboStartTime, for
    /// example a start at 100 and a reset at 112 with threshold 10.
    /// </summary>
    private void OnChangeComboCount(BattleUnitBase unit) {
        if (_unit.unitContext.parameter.combo > 0) {
            return;
        }

        if (Time.time - _unit.unitContext.parameter.ongoingComboStartTime < counterThresholdComboOngoingTime) {
            return;
        }

        _forceSkill = true;
    }
}
