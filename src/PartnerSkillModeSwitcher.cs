/*
 * Lets partner units of friend type Active or Skill switch into Skill mode from the neutral phase.
 * It does this by a random draw, or by a forced skill after a long combo ends. Any other friend
 * type removes the component in OnStart. The draw and SwitchSkill share a cooldown end time, and
 * OnChangeComboCount raises the force flag that the next draw after the cooldown consumes.
 */
using UnityEngine;

public class PartnerSkillModeSwitcher : UnitModeSwitcher {
    [Range(0, 1)]
    public float invokeSkillProbability = 0.3f;
    public float skillIntervalTime = 10;
    public float counterThresholdComboOngoingTime = 10;

    private float _skillIntervalFinishTime;
    private bool _forceSkill;
    private BattleUnit _unit;

    protected override void OnStart() {
        _unit = GetComponent<BattleUnit>();
        if (_unit.unitContext.initialParameter.friendType != FriendType.Active &&
            _unit.unitContext.initialParameter.friendType != FriendType.Skill) {
            Destroy(this);
            return;
        }

        _unit.unitContext.ShouldSwitchModeOnNeutral += DrawSwitchModeOnNeutral;
        _unit.unitContext.OnChangeComboCount += OnChangeComboCount;
    }

    private bool DrawSwitchModeOnNeutral() {
        // Pushes the cooldown forward on every call while the skill is unavailable, so the skill
        // waits skillIntervalTime after it becomes available.
        if (!unit.unitContext.IsAvailableSkill()) {
            _forceSkill = false;
            _skillIntervalFinishTime = Time.time + skillIntervalTime;
            return false;
        }

        // A force flag set during the cooldown is cleared here, so it does not carry over.
        if (_skillIntervalFinishTime > Time.time) {
            _forceSkill = false;
            return false;
        }

        // A pending force skips the probability draw.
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
    /// Runs on combo changes, but only acts when the combo is back at zero after lasting at least
    /// counterThresholdComboOngoingTime seconds. A start at 20 and a reset at 35 with threshold 10
    /// forces a skill.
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
