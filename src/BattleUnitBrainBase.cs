/*
 * Manages one AI component per mode and keeps exactly one of them, currentAI, enabled. Damage,
 * heal and item events are passed to that current AI. A mode change is requested through
 * SwitchMode or ReserveNextMode and done in ChangeMode. It happens at once when isForseSwitch is
 * set, and otherwise only after the current AI answers with OnAllowFinishMode or NoticeFinishMode.
 * Every change and freeze is announced to all units in parts. The brain joins context.brains in
 * Start and leaves in OnDisable.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public abstract class BattleUnitBrainBase : BattleBehaviour
{
    // SPごとのAIをプールする用のリスト
    protected Dictionary<BattleUnitMode, UnitAIBase> unitAIs;
    // 現在SPのビヘイビア
    protected UnitAIBase currentAI;
	// 親子関係にある自分自身もしくは子供のユニット
	public HashSet<BattleUnitBase> parts = new HashSet<BattleUnitBase>();

    /// <summary>
    /// AIの現在のステータス
    /// </summary>
    /// <value>The mode.</value>
    private BattleUnitMode _mode;
    public BattleUnitMode mode { get { return _mode; } }
    /// <summary>
    /// 次のAIのステータス
    /// </summary>
    private BattleUnitMode _nextMode;
    public BattleUnitMode nextMode { get { return _nextMode; } }
	/// <summary>
	/// 次のAIのステータスを保持しているかどうか
	/// 臨時で入る用
	/// </summary>
	private bool _isReserved;
	/// <summary>
	/// True while a requested mode has not yet taken effect.
	/// </summary>
	public bool isSwitchingMode { get { return mode != nextMode; } }
    /// <summary>
    /// When set, SwitchMode changes mode at once instead of waiting for the current AI to agree.
    /// </summary>
    private bool _isForseSwitch;
    public bool isForseSwitch { get { return _isForseSwitch; } set { _isForseSwitch = value; } }

    /// <summary>
    /// The mode given here picks the AI that Start enables first.
    /// </summary>
    public void Init(BattleContext context, BattleUnitMode mode, bool isStartAmime = true)
    {
        Init(context);
        _mode = mode;
        OnInit();
        if (!isStartAmime)
        {
            // Unity runs Start only for an enabled component, so a brain disabled here builds its
            // AI table only after StartAnime enables it again.
            enabled = false;
            StopAnime();
        }
    }

    /// <summary>
    /// 初期処理
    /// </summary>
    private void Start()
    {
        // The subclass fills unitAIs here, which the next line reads.
        OnStart();
        currentAI = unitAIs[_mode];
        context.brains.Add(this);
        // Only this AI is enabled; ChangeMode later disables it before enabling the next one.
        currentAI.enabled = true;
    }

    protected virtual void OnStart() { }

    /// <summary>
    /// ダメージを受けた際の処理
    /// </summary>
    public void OnDamage(AttackRangeTrigger attackTrigger)
    {
        // Each event goes to the AI of the current mode only.
        currentAI.OnDamage(attackTrigger);
    }

    /// <summary>
    /// 回復を受けた際の処理
    /// </summary>
    public void OnHeal(AttackRangeTrigger attackTrigger)
    {
        currentAI.OnHeal(attackTrigger);
    }

    /// <summary>
    /// ユニットが削除された際の処理
    /// </summary>
    public void OnRemoveOtherUnit(BattleUnitBase removedUnit)
    {
        currentAI.OnRemoveUnit(removedUnit);
    }

    /// <summary>
    /// 力を溜める
    /// </summary>
    public void OnRecoverPower(RecoveryItemRangeTrigger itemTrigger)
    {
        currentAI.OnRecoverPower(itemTrigger);
    }

    /// <summary>
    /// スキルを回復する
    /// </summary>
    public void OnRecoverHp(RecoveryItemRangeTrigger itemTrigger)
    {
        currentAI.OnRecoverHp(itemTrigger);
    }

    /// <summary>
    /// フィーバータイム発動
    /// </summary>
    public void OnFeverTime(RecoveryItemRangeTrigger itemTrigger)
    {
        currentAI.OnFeverTime(itemTrigger);
    }

    /// <summary>
    /// AIを切り替える
    /// </summary>
    /// <param name="mode">切り替えるAIのステータス</param>
    public void SwitchMode(BattleUnitMode mode)
    {
        // A request for the current mode, or for a mode without an AI, changes nothing; ExistsAI
        // needs the table that Start builds.
        if (_mode == mode) return;
        // 次のAIが存在しなければ切り替えない
        if (!ExistsAI(mode)) return;

        // Set before either path so that isSwitchingMode reports the pending change.
        _nextMode = mode;
        // 強制的に切り替える場合
        if (_isForseSwitch)
        {
            ChangeMode();
            return;
        }

        // The current AI decides when to finish; the change happens when it calls
        // OnAllowFinishMode or NoticeFinishMode.
        currentAI.RequestFinishMode(mode);
    }

    /// <summary>
    /// SPAI終了を許可したとき
    /// </summary>
    public void OnAllowFinishMode()
    {
        // Completes the switch that SwitchMode requested, using the _nextMode it stored.
        ChangeMode();
    }

    /// <summary>
    /// SPAIを終了することを通知された
    /// </summary> 
    public void NoticeFinishMode([Optional] [DefaultParameterValue(BattleUnitMode.IDLE)] BattleUnitMode nextMode)
    {
        // A reserved mode wins: when ReserveNextMode has been called, the argument is ignored. For
        // example, after ReserveNextMode(RUN_AWAY), a call with no argument (IDLE by default)
        // still goes to RUN_AWAY.
        if (!_isReserved)
        {
            // 終了しようとしているSPに遷移する場合は遷移しない
            if (_mode == nextMode) return;
            _nextMode = nextMode;
        }
        ChangeMode();
    }

    /// <summary>
    /// 指定したAIを保持しているかどうか
    /// </summary>
    /// <param name="mode">AIのステータス</param>
    /// <returns>存在するかどうか</returns>
    public bool ExistsAI(BattleUnitMode mode)
    {
        // Modes without an AI are stored as null, so this is false for them.
        return unitAIs[mode] != null;
    }

    /// <summary>
    /// 現在のAIを非アクティブ化する
    /// </summary>
    public void StopAI()
    {
        // currentAI is null until Start, so stop and resume do nothing before then.
        if (currentAI == null) return;
        currentAI.enabled = false;
    }

    /// <summary>
    /// 現在のAIを再アクティブ化する
    /// </summary>
    public void ResumeAI()
    {
        if (currentAI == null) return;
        currentAI.enabled = true;
    }

    /// <summary>
    /// AIのアニメーションを開始する
    /// </summary>
    public void StartAnime()
    {
        // Enabling the brain lets a pending Start run; ResumeAnime is queued through Invoke so
        // that it runs on a later update, once Start has set currentAI.
        enabled = true;
        // アニメーションを開始する
        Invoke("ResumeAnime", 0);
    }

    /// <summary>
    /// アニメーションをストップする
    /// </summary>
    public virtual void StopAnime()
    {}

    /// <summary>
    /// アニメーションを再開する
    /// </summary>
    public virtual void ResumeAnime()
    {}

    /// <summary>
    /// キヤラクター表示
    /// </summary>
    public virtual void Show()
    {}

    /// <summary>
    /// キャラクター非表示
    /// </summary> 
    public virtual void Hide()
    {}

	/// <summary>
	/// フリーズする
	/// </summary>
	public void EnableForceIdle()
	{
        // ビヘイビアを固定
        SwitchMode(BattleUnitMode.INACTIVE);

        // 子供まで固定させる
        foreach (var collider in parts)
        {
            // Every part is told, including the unit itself, even when SwitchMode is still waiting
            // for the current AI to finish.
            collider.unitContext.NoticeEnableForceIdle();
        }
	}

	/// <summary>
	/// フリーズを解除する
	/// </summary>
	public void DisableForceIdle()
	{
		// ビヘイビアを通常状態へ
		SwitchMode(BattleUnitMode.IDLE);

        // 子供を解除させる
        foreach (var collider in parts)
        {
            collider.unitContext.NoticeDisableForceIdle();
        }
	}

    /// <summary>
    /// モード切り替えを予約する
    /// </summary>
    /// <param name="nextMode">Next mode.</param>
	public void ReserveNextMode(BattleUnitMode nextMode)
	{
		// Stores the target without switching; the next NoticeFinishMode uses it in place of its
		// own argument.
		_isReserved = true;
		_nextMode = nextMode;
	}

    /// <summary>
    /// AIを切り替える
    /// </summary>
    private void ChangeMode()
    {
		// Any reservation is used up by this change attempt, even if no switch happens.
		_isReserved = false;
        // 現在のモードと次のモードが同じであれば何もしない
        if (_mode == _nextMode)
        {
            return;
        }
        // 次のAIが存在しなければ切り替えない
        if (unitAIs[_nextMode] == null)
        {
            // Resetting _nextMode makes isSwitchingMode false again when the target mode has no
            // AI.
            _nextMode = _mode;
            return;
        }
        // Parts are told about the old and new modes before the AI swap, while _mode still holds
        // the old mode.
        foreach (var collider in parts)
        {
            // 切り替えを通知
            collider.unitContext.NoticeChangeMode(_mode, _nextMode);
        }

        // 現在のAIを非アクティブ化
        currentAI.enabled = false;    
        // 次のAIを取得
        currentAI = unitAIs[_nextMode];
        // 次のAIをアクティブ化
        currentAI.enabled = true;

        // 次のAIを現在のAIとする
        _mode = _nextMode;
    }

    /// <summary>
    /// Undoes the registration made in Start.
    /// </summary>
    private void OnDisable()
    {
        context.brains.Remove(this);
    }
}
