/*
 * Shared phase machine for normal-mode AIs. Subclasses call IsInterval each idle frame, and when
 * it returns false they act on the current phase, Neutral or BackStep. The callbacks
 * OnStartAttack, OnStartMove, OnStartBack and OnStartDamage move the phase forward when the
 * subclass's action components begin. The machine then adds random waits after attacks, moves and
 * back steps, and chooses how many back steps to take. It also decides whether a finish-mode
 * request is granted now, or left until IsInterval sees it.
 */
using System.Collections.Generic;
using UnityEngine;

public class NormalAI : UnitAI {
    /// <summary>
    /// Bounds in seconds of the random wait after an attack starts. The default picks between 1 and
    /// 3.
    /// </summary>
    public float attackIntervalTimeFrom = 1.0f;
    public float attackIntervalTimeTo = 3.0f;
    public float forwardStepMaxDistance = 2.0f;
    public float moveIntervalTimeFrom = 0.0f;
    public float moveIntervalTimeTo = 1.0f;
    public float backStepDistance = 1.0f;
    [Range(0, 1)]
    public float backStepProbability = 0.2f;
    /// <summary>
    /// Weights for RandomIndexUsingWeight. The chosen index is used as the number of back steps, so
    /// index 0 means none.
    /// </summary>
    public int[] backStepCountWeight;
    public int[] attackMotionWeight;

    [Range(0,1)]
    public float playerNormalSuperArmorRate;
    [Range(0, 1)]
    public float[] playerAttacksSuperArmorRate;

    [Range(0, 1)]
    public float enemyNormalSuperArmorRate = 0;
    [Range(0, 1)]
    public float[] enemyAttacksSuperArmorRate;

    /// <summary>
    /// Shared with subclasses, which read it after IsInterval and change it through the OnStart
    /// callbacks.
    /// </summary>
    protected Phase phase;
    protected int remainBackStepCount;

    private float _intervalFinishTime;
    /// <summary>
    /// Holds full-path hashes of "Base Layer." plus each name, so they can be compared with
    /// AnimatorStateInfo.nameHash.
    /// </summary>
    private HashSet<int> _ignoreSwitchModeAnimeHash = new HashSet<int>();

    public NormalAI() {
    }

    protected override void OnStart() {
        base.OnStart();

        foreach (string name in ignoreSwitchModeAnimeNames) {
            _ignoreSwitchModeAnimeHash.Add(Animator.StringToHash("Base Layer." + name));
        }
    }

    protected override void OnEnableMode() {
        base.OnEnableMode();
        unit.component.EnableItemLoader();
    }

    protected override void OnDisableMode() {
        unit.component.DisableItemLoader();
    }

    /// <summary>
    /// Returns true when the subclass should do nothing else this frame. A held damage motion
    /// blocks everything. A pending finish request is granted before any phase logic.
    /// </summary>
    protected bool IsInterval() {
        if (unit.helper.IsPreserveDamageMotion()) {
            return true;
        }

        if (existsFinishModeRequest) {
            AllowFinishMode();
            return true;
        }

        switch (phase) {
            case Phase.Neutral:
                return OnNeutralPhase();
            case Phase.Attack:
                return OnAttackPhase();
            case Phase.AttackInterval:
                return OnAttackIntervalPhase();
            case Phase.Move:
                return OnMovePhase();
            case Phase.MoveInterval:
                return OnMoveIntervalPhase();
            case Phase.BackStep:
                return OnBackStepPhase();
            case Phase.BackStepInterval:
                return OnBackStepIntervalPhase();
            default:
                return false;
        }
    }

    /// <summary>
    /// A forced back step sends the unit into BackStep with exactly one step. The frame still
    /// counts as used.
    /// </summary>
    private bool OnNeutralPhase() {
        if (!IsForceBackStep()) {
            return false;
        }

        phase = Phase.BackStep;
        remainBackStepCount = 1;

        return true;
    }

    /// <summary>
    /// Runs on the first idle frame after an attack starts and schedules the post-attack wait.
    /// </summary>
    private bool OnAttackPhase() {
        _intervalFinishTime = Time.time + Random.Range(attackIntervalTimeFrom, attackIntervalTimeTo);
        phase = Phase.AttackInterval;

        return true;
    }

    /// <summary>
    /// A forced back step cuts the wait short, by moving the end time to now, and falls through to
    /// the back-step choice.
    /// </summary>
    private bool OnAttackIntervalPhase() {
        if (_intervalFinishTime > Time.time) {
            if (!IsForceBackStep()) {
                return true;
            }

            _intervalFinishTime = Time.time;
        }

        if (backStepCountWeight == null || backStepCountWeight.Length == 0) {
            remainBackStepCount = 0;
        }
        else {
            remainBackStepCount = RandomUtility.RandomIndexUsingWeight(backStepCountWeight);
        }

        // With no weights, or a draw of 0, the unit goes straight back to Neutral.
        phase = remainBackStepCount > 0 ? Phase.BackStep : Phase.Neutral;
                
        return true;
    }

    private bool OnMovePhase() {
        _intervalFinishTime = Time.time + Random.Range(moveIntervalTimeFrom, moveIntervalTimeTo);
        phase = Phase.MoveInterval; 

        return true;
    }

    /// <summary>
    /// After the move wait, a back step is added with backStepProbability. Otherwise the count is
    /// left as it is, and OnBackStepPhase returns to Neutral when it is not positive.
    /// </summary>
    private bool OnMoveIntervalPhase() {
        if (_intervalFinishTime > Time.time) {
            return true;
        }

        if (RandomUtility.IsHitPercent(backStepProbability)) {
            remainBackStepCount = 1;
        }

        phase = Phase.BackStep;
        return true;
    }

    /// <summary>
    /// Returns false only when a step is due and CanBack allows it, which lets the subclass start
    /// its back action. The wait set here is the one checked after OnStartBack moves the phase to
    /// BackStepInterval.
    /// </summary>
    private bool OnBackStepPhase() {
        if (remainBackStepCount <= 0) {
            phase = Phase.Neutral;
            return true;
        }

        if (!unit.helper.CanBack()) {
            remainBackStepCount = 0;
            phase = Phase.Neutral;
            return true;
        }

        _intervalFinishTime = Time.time + Random.Range(moveIntervalTimeFrom, moveIntervalTimeTo);

        return false;
    }


    /// <summary>
    /// Loops back to BackStep, so a count of 2 runs step, wait, step, wait, then Neutral.
    /// </summary>
    private bool OnBackStepIntervalPhase() {
        if (_intervalFinishTime > Time.time) {
            return true;
        }

        phase = Phase.BackStep;
        return true;
    }

    /// <summary>
    /// Has three cases. With a target unit, it steps back when that target is not ahead. In a boss
    /// battle, it steps back when no opponent is ahead. Otherwise it steps back when any opponent
    /// is behind.
    /// </summary>
    private bool IsForceBackStep() {
        if (unitContext.shouldUseTargetUnit) {
            var target = battleContext.currentTargetUnit;
            if (target == null) {
                return false;
            }

            return !unit.helper.IsRegularDirectionForward(target);
        }

        if (battleContext.isBossBattle) {
            return IsNoEnemyRegularDirection();
        }

        return IsAmongEnemy();
    }

    /// <summary>
    /// The regular direction is +x for players and −x otherwise. A player at x 0 with others at −2
    /// and −1 gets true, but any other at +1 gives false. An empty list gives false.
    /// </summary>
    private bool IsNoEnemyRegularDirection() {
        var selfType = unitContext.parameter.type;
        var regularSign = selfType == UnitType.Player ? 1 : -1;
        var selfX = unit.center.x;

        var others = battleContext.GetOthersUnits(selfType);
        if (others.Count == 0) {
            return false;
        }

        foreach (var other in others) {
            if (regularSign * (other.center.x - selfX) > 0) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// True as soon as one other unit is strictly behind in the regular direction. A player at x 0
    /// with another at −1 gets true.
    /// </summary>
    private bool IsAmongEnemy() {
        var selfType = unitContext.parameter.type;
        var regularSign = selfType == UnitType.Player ? 1 : -1;
        var selfX = unit.center.x;

        var others = battleContext.GetOthersUnits(selfType);
        foreach (var other in others) {
            if (regularSign * (other.center.x - selfX) < 0) {
                return true;
            }
        }

        return false;
    }

    protected void OnStartAttack() {
        phase = Phase.Attack;
    }

    protected void OnStartMove() {
        phase = Phase.Move;
    }

    protected void OnStartBack() {
        phase = Phase.BackStepInterval;
        // Each back step that starts uses up one of the remaining steps.
        remainBackStepCount--;
    }

    protected void OnStartDamage() {
        phase = Phase.Neutral;
    }

    protected override void OnRecivedFinishModeRequest(BattleUnitMode mode) {
        // 死んでいるならそのままモードを終わって死のアニメーション
        if (unitContext.parameter.hp == 0) {
            return;
        }

        // Layer 0's current state is compared against the ignore list below.
        var currentState = animator.GetCurrentAnimatorStateInfo(0);
        if (mode == BattleUnitMode.Skill || 
            mode == BattleUnitMode.UltraSkill
        ) {
            // 遠距離フェーズがスキルモード中に変わった可能性があるので、ノーマルのフェーズを
            // 初期化しておく。一応攻撃フェーズにしておく
            phase = Phase.Attack;

            // For Skill and UltraSkill, an ignored animation or a held damage motion leaves the
            // request unanswered for now.
            if (_ignoreSwitchModeAnimeHash.Contains(currentState.nameHash)) {
                return;
            }
            if (unit.helper.IsPreserveDamageMotion()) {
                return;
            }
        }
        // 上記だとモードを変更する際にスキルの予兆中だと中断してしまう。
        // 以下だとスキル終了時と回避直後・直後キャンセルが重なった場合にスキルが発動しなくなる。
        // どちらもするのは現状難しそうなので、一先ず、スキル終了時と回避直後・直後キャンセルが
        // 重なるだけなら回避、直後キャンセルがスキルにキャンセルされるだけなので止めておき、
        // 予兆ではなくスキルの発射中だった場合は再生しきってもらうようにしておく。
        // スキル発射中だと上記のみだと攻撃、回避、直後キャンセルが始まってしまう。
        // ダメージモーションの場合も同様で再生しきってもらうようにする。
        if (mode == BattleUnitMode.Inactive || 
            mode == BattleUnitMode.Damaged || 
            mode == BattleUnitMode.Regular
        ) {
            // For these modes, the request is granted at once while an ignored animation plays,
            // while a damage motion is held, or before the damage motion has finished.
            if (_ignoreSwitchModeAnimeHash.Contains(currentState.nameHash)) {
                AllowFinishMode();
                return;
            }

            if (unit.helper.IsPreserveDamageMotion()) {
                AllowFinishMode();
                return;
            }

            if (!unitContext.IsFinishDamageMotion()) {
                AllowFinishMode();
                return;
            }
        }

        // Any other case only switches the animator to Move, which leaves the grant to the
        // existsFinishModeRequest check in IsInterval.
        unit.helper.SetAnimatorState(UnitAnimatorState.Move);
    }

    protected void StartDieAction() {
        DieActions actions;

        // CustomDieAction is stored as a DieActions, so both take the same StartAction call.
        if (unit.animationSetting.useDieAnimation) {
            actions = AddActionsComponent<CustomDieAction>(false);
        }
        else {
            actions = AddActionsComponent<DieActions>(false);
        }
        actions.StartAction();
    }

    protected enum Phase {
        Neutral,
        Attack,
        AttackInterval,
        Move,
        MoveInterval,
        BackStep,
        BackStepInterval
    }
}
