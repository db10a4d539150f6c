/*
 * Holds one unit's battle state: its starting parameters, the runtime parameters that change
 * during combat, and links to the shared battle context, its own unit and its thumbnail. Gameplay
 * code reports happenings through the Notice methods, which raise the matching C# events for
 * whatever listeners have subscribed. The Update methods change HP, skill count, ultra skill
 * power, super armor and combo, clamp each to its range and raise change events. Effects plug in
 * through the Func events: numeric ones are folded in subscription order, with each handler
 * receiving the previous result, and boolean ones are combined as any-true or all-true.
 * ResetParameter rebuilds the stat fields of parameter from initialParameter and the AI settings
 * in battleContext.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// バトル中にキャラクターが持つコンテキスト
[Serializable]
public class BattleUnitContext
{
    /// <summary>
    /// Upper bound of parameter.skillCount. Both skill count update paths clamp to 0..this value
    /// and stop the unit's skill counter when it is reached.
    /// </summary>
    public const int SkillCountMax = 10;

    /// <summary>
    /// Baseline values. UpdateHp and UpdateSuperArmorPoint use its hp and superArmorPoint as caps,
    /// and ResetParameter copies stats from it into parameter.
    /// </summary>
    public BattleUnitParameter initialParameter;

    // バトル中に計算されたステータス含む現在のパラメータ
    public BattleUnitRuntimeParameter parameter;

    // メインのバトルコンテキスト
    public BattleContext battleContext;

    // 自身のユニット
    public BattleUnitBase unit;

    // サムネイルのコントローラノード
    public BattleThumbnail thumbnail;

    // SideSkill / Collabo用スキル無限
    private bool _invincibleMode = false;

    // Event
    public event Action OnChangeHp;
    public event Action OnChangeSkillCount;
    public event Action OnChangeUltraSkillPower;
    /// <summary>
    /// Passes this context's unit to listeners. IncrementComboCount records a new max combo only
    /// when at least one listener is attached here.
    /// </summary>
    public event Action<BattleUnitBase> OnChangeComboCount;
    public event Action OnAttackMotion;
    public event Action OnStartInactive;
    public event Action OnFinishInactive;
    public event Action OnStartInBarrier;
    public event Action OnFinishInBarrier;
    public event Action OnStartIdle;
    public event Action OnStartAttack;
    public event Action OnFinishAttack;
    public event Action OnStartBadStatus;
    public event Action OnFinishBadStatus;
    public event Action OnShow;
    public event Action OnHide;
    public event Action OnDie;
    public event Action OnDestroy;
    public event Action OnSetTarget;
    public event Action OnUnsetTarget;
    public event Action<BattleUnitBase> OnStartBreak;
    public event Action<BattleUnitBase> OnFinishBreak;
    public event Action<BattleUnitMode, BattleUnitMode> OnChangeMode;
    public event Action OnEnableForceIdle;
    public event Action OnDisableForceIdle;
    public event Action OnDealDamage;
    public event Action OnDealedDamage;

    // Effect
    public event Func<bool> ShouldSwitchModeOnNeutral;

    public event Func<bool> ShouldFinishDamageMotion;     // ダメージモーション終了で IDLE に遷移するか

    // ダメージ計算
    public event Func<DamageData, AttackRangeTrigger, DamageData> CalculateDealedDamageEffect;       // 被ダメージ量計算
    public event Func<DamageData, AttackRangeTrigger, BattleUnitBase, DamageData> CalculateDealDamageEffect;   // 与ダメージ量計算

    // 攻撃・防御ステータス計算
    public event Func<int, UnitBattleAttribute, int> CalculateAttackEffect;
    public event Func<int, UnitBattleAttribute, int> CalculateDefenceEffect;

    // 状態異常
    public event Func<float, BadStatus, float> CalculateBadStatusResistanceFactorEffect;  // 状態異常レベル補正
    public event Func<float, BadStatus, float> CalculateBadStatusProbabilityEffect;       // 状態異常発動確率
    public event Func<float, BadStatus, float> CalculateBadStatusEffectiveTimeEffect;     // 状態異常継続時間

    // 会心
    public event Func<float, float> CalculateCriticalProbabilityEffect;  // 会心発動確率

    // スキル
    public event Func<float, float> CalculateSkillRecoveryTimeEffect;  // スキル回復時間

    // ダメージ
    public event Func<bool> ShouldMissHit;  // 攻撃ミス
    public event Func<bool> ShouldBeAvailableSkill;  // スキル有効化条件
    public event Func<bool> ShouldProtectBadStatus;  // 状態異常無効化
    public event Func<bool> ShouldForceSuperArmor;  // 強意力

    // 移動
    public event Func<BattleUnitBase, float, float> CalculateMoveVelocityEffect;  // 移動速度


    // condition

    public bool shouldUseTargetUnit
    {
        get
        {
            // True only for Player-type units while the battle context has a current target; any
            // other unit type gets false.
            return (battleContext.currentTargetUnit != null && parameter.type == UnitType.Player);
        }
    }

    public int comboFactor
    {
        get
        {
            // Reads the current combo count from parameter and casts the helper's result to int.
            return (int)this.unit.helper.CalculateComboFactor(parameter.combo);
        }
    }

    public int GetSkillCountMax
    {
        get
        {
            return SkillCountMax;
        }
    }

    /// <summary>
    /// The property only stores and returns the flag. UpdateSkillCount reads it through
    /// unit.unitContext and leaves the count untouched while it is true.
    /// </summary>
    public bool invincibleMode
    {
        get { return _invincibleMode; }
        set { _invincibleMode = value; }
    }

    /// <summary>
    /// Units compare by parameter.type alone, so a unit counts as ours when matched against itself,
    /// and IsOthers always gives the opposite of IsOurs.
    /// </summary>
    public bool IsOurs(BattleUnitBase unit)
    {
        return (this.parameter.type == unit.unitContext.parameter.type);
    }

    public bool IsOthers(BattleUnitBase unit)
    {
        return (this.parameter.type != unit.unitContext.parameter.type);
    }

    // event

    public void NoticeStartAttack(BattleUnitBase target)
    {
        // A normal attack leaves criticalProbability as it was, which is 0 after
        // NoticeFinishAttack. OnStartAttack listeners see the type and target already set.
        this.parameter.attackType = AttackType.Normal;
        this.parameter.attackTarget = target;
        if (this.OnStartAttack != null) { this.OnStartAttack(); }
    }

    public void NoticeStartSkill(BattleUnitBase target, float criticalProbability)
    {
        // The skill cost is spent first. UpdateSkillCount skips the decrement under the debug
        // gauge, invincibleMode or an infinite skill count, so the skill then costs nothing. A
        // count of 0 stays at 0 through the clamp.
        UpdateSkillCount(-1);
        this.parameter.superSkillCount++;
        this.parameter.attackType = AttackType.Skill;
        this.parameter.attackTarget = target;
        this.parameter.criticalProbability = criticalProbability;
        if (this.OnStartAttack != null) { this.OnStartAttack(); }
    }

    public void NoticeStartUltraSkill(BattleUnitBase target, float usePower, float criticalProbability)
    {
        // Power is a 0..1 gauge, so usePower is a fraction. For example, power 0.7 with usePower
        // 0.5 leaves 0.2, and power 0.3 with usePower 0.5 clamps to 0.
        UpdateUltraSkillPower(-usePower);
        this.parameter.esotericSkillCount++;
        this.parameter.attackType = AttackType.UltraSkill;
        this.parameter.attackTarget = target;
        this.parameter.criticalProbability = criticalProbability;
        if (this.OnStartAttack != null) { this.OnStartAttack(); }
    }

    public void NoticeFinishAttack()
    {
        // The event fires before the fields are cleared, so OnFinishAttack listeners can still
        // read attackType, attackTarget and criticalProbability of the attack that just ended.
        if (this.OnFinishAttack != null) { this.OnFinishAttack(); }
        this.parameter.attackType = AttackType.None;
        this.parameter.attackTarget = null;
        this.parameter.criticalProbability = 0;
    }

    public void NoticeAttackMotion()
    {
        if (this.OnAttackMotion != null) { this.OnAttackMotion(); }
    }

    public void NoticeStartInactive()
    {
        if (this.OnStartInactive != null) { this.OnStartInactive(); }
    }

    public void NoticeFinishInactive()
    {
        if (this.OnFinishInactive != null) { this.OnFinishInactive(); }
    }

    public void NoticeStartIdle()
    {
        if (this.OnStartIdle != null) { this.OnStartIdle(); }
    }

    public void NoticeStartBadStatus()
    {
        if (this.OnStartBadStatus != null) { this.OnStartBadStatus(); }
    }

    public void NoticeFinishBadStatus()
    {
        if (this.OnFinishBadStatus != null) { this.OnFinishBadStatus(); }
    }

    public void NoticeStartInBarrier()
    {
        if (this.OnStartInBarrier != null) { this.OnStartInBarrier(); }
    }

    public void NoticeFinishInBarrier()
    {
        if (this.OnFinishInBarrier != null) { this.OnFinishInBarrier(); }
    }

    public void NoticeShow()
    {
        if (this.OnShow != null) { this.OnShow(); }
    }

    public void NoticeHide()
    {
        if (this.OnHide != null) { this.OnHide(); }
    }

    public void NoticeChangeMode(BattleUnitMode prev, BattleUnitMode next)
    {
        if (this.OnChangeMode != null) { this.OnChangeMode(prev, next); }
    }

    public void NoticeDie()
    {
        if (this.OnDie != null) { this.OnDie(); }
    }

    public void NoticeDestroy()
    {
        if (this.OnDestroy != null) { this.OnDestroy(); }
    }

    public void NoticeSetTarget()
    {
        if (this.OnSetTarget != null) { this.OnSetTarget(); }
    }

    public void NoticeUnsetTarget()
    {
        if (this.OnUnsetTarget != null) { this.OnUnsetTarget(); }
    }

    public void NoticeEnableForceIdle()
    {
        if (this.OnEnableForceIdle != null) { this.OnEnableForceIdle(); }
    }

    public void NoticeDisableForceIdle()
    {
        if (this.OnDisableForceIdle != null) { this.OnDisableForceIdle(); }
    }

    public void NoticeDealDamage()
    {
        if (this.OnDealDamage != null) { this.OnDealDamage(); }
    }

    public void NoticeDealedDamage()
    {
        if (this.OnDealedDamage != null) { this.OnDealedDamage(); }
    }

    public void NoticeStartBreak()
    {
        // Break events pass this context's unit as their argument, unlike most events here.
        if (this.OnStartBreak != null) { this.OnStartBreak(unit); }
    }

    public void NoticeFinishBreak()
    {
        if (this.OnFinishBreak != null) { this.OnFinishBreak(unit); }
    }

    // update

    public int UpdateHp(int delta)
    {
        // ぶっちぎりスキル
        if (this.parameter.DebugStatus.Unrivaled != null) { return 0; }

        // The old value is kept so the applied change can be returned. With max 100 and hp 30, a
        // delta of -50 clamps hp to 0 and returns -30; at hp 95, a delta of +20 returns +5. A
        // non-null DebugStatus.Unrivaled returns 0 earlier, with no change and no event.
        int hp = this.parameter.hp;
        this.parameter.hp = Mathf.Clamp((this.parameter.hp + delta), 0, this.initialParameter.hp);

        int damage = this.parameter.hp - hp;

        // OnHpZero runs every time the result is 0, including a further call while HP is already
        // 0, and it runs before the OnChangeHp listeners.
        if (this.parameter.hp == 0)
        {
            this.unit.OnHpZero();
        }

        if (this.OnChangeHp != null) { this.OnChangeHp(); }

        return damage;
    }

    /// <summary>
    /// Each of the three guards below returns without clamping, touching the skill counter or
    /// raising OnChangeSkillCount. ForceUpdateSkillCount has the same body without them.
    /// </summary>
    public void UpdateSkillCount(int delta)
    {
        // ぶっちぎりスキル
        if (this.parameter.DebugStatus.SkillGaugeMax != null) { return; }
		
	    // サイドスキルによるスキル無限
        if (this.unit.unitContext.invincibleMode)	{ return; }
		
		// スキル無限
        if (this.parameter.isInfinitySkillCount)	{ return; }

        this.parameter.skillCount = Mathf.Clamp((this.parameter.skillCount + delta), 0, SkillCountMax);

        // Only a BattleUnit has the skill counter. It is stopped while the gauge is full and
        // resumed at any lower value.
        BattleUnit unit = this.unit as BattleUnit;
        if (unit != null)
        {
            if (this.parameter.skillCount == SkillCountMax)
            {
                unit.StopSkillCounter();
            }
            else
            {
                unit.ResumeSkillCounter();
            }
        }

        if (this.OnChangeSkillCount != null) { this.OnChangeSkillCount(); }
    }

    // スキル無限によってSkillCountが変わらなくなる
    public void SetInfinitySkillCount() {

      // The count itself is unchanged; the event fires so listeners see the flag change.
      this.parameter.isInfinitySkillCount = true;
      if (this.OnChangeSkillCount != null) { this.OnChangeSkillCount(); }
    }

    // スキル無限OFF
	// SkillCountMax：スキルゲージをマックスにする
    public void UnsetInfinitySkillCount() {

      // The flag must be cleared first, otherwise UpdateSkillCount would return early on
      // isInfinitySkillCount. Adding SkillCountMax then clamps to a full gauge from any starting
      // count, unless the debug gauge or invincibleMode guard still returns.
      this.parameter.isInfinitySkillCount = false;
      UpdateSkillCount(SkillCountMax);
    }

    /// <summary>
    /// Bypasses the debug, invincibleMode and infinite-count guards, so it changes the count even
    /// while skills are infinite.
    /// </summary>
    public void ForceUpdateSkillCount(int delta)
    {
        this.parameter.skillCount = Mathf.Clamp((this.parameter.skillCount + delta), 0, SkillCountMax);

        BattleUnit unit = this.unit as BattleUnit;
        if (unit != null)
        {
            if (this.parameter.skillCount == SkillCountMax)
            {
                unit.StopSkillCounter();
            }
            else
            {
                unit.ResumeSkillCounter();
            }
        }

        if (this.OnChangeSkillCount != null) { this.OnChangeSkillCount(); }
    }

    public void UpdateUltraSkillPower(float delta)
    {
        // ぶっちぎりスキル
        if (this.parameter.DebugStatus.SpecialGaugeMax != null) { return; }

        // Clamped to 0..1, and the event fires even when the value is unchanged. For example, 0.8
        // + 0.5 gives 1.
        this.parameter.ultraSkillPower = Mathf.Clamp((this.parameter.ultraSkillPower + delta), 0f, 1f);

        if (this.OnChangeUltraSkillPower != null) { this.OnChangeUltraSkillPower(); }
    }

    /// <summary>
    /// Returns the applied change, as UpdateHp does: with cap 50 and current 10, a delta of -30
    /// gives 0 and returns -10. No event is raised, and nothing special happens at 0.
    /// </summary>
    public int UpdateSuperArmorPoint(int delta)
    {
        int sap = this.parameter.superArmorPoint;
        this.parameter.superArmorPoint = Mathf.Clamp((this.parameter.superArmorPoint + delta), 0, this.initialParameter.superArmorPoint);
        int emitted = this.parameter.superArmorPoint - sap;

        return emitted;
    }

    public void StartComboCount(int increment = 1)
    {
        // The start time is taken from Unity's Time.time before the first increment.
        this.parameter.ongoingComboStartTime = Time.time;
        this.IncrementComboCount(increment);
    }

    public void IncrementComboCount(int increment = 1)
    {
        this.parameter.combo += increment;

        // Without a listener the method returns here, so saveMaxCombo is skipped and
        // endData.maxCombo is not updated for this increment.
        if (this.OnChangeComboCount == null) { return; }

        this.OnChangeComboCount(this.unit);

        this.saveMaxCombo(this.parameter.combo);
    }

    public void ResetComboCount()
    {
        // Only the count is reset; ongoingComboStartTime keeps its value until the next
        // StartComboCount.
        this.parameter.combo = 0;

        if (this.OnChangeComboCount != null) { this.OnChangeComboCount(this.unit); }
    }

    /// <summary>
    /// Records only a strictly higher combo, so an equal count does not call captureCombo again.
    /// </summary>
    private void saveMaxCombo(int comboCount)
    {
        if (comboCount > this.battleContext.endData.maxCombo)
        {
            this.battleContext.endData.maxCombo = comboCount;
            this.battleContext.captureCombo(comboCount);
        }
    }

    // effect

    public bool IsSwitchModeOnNeutral()
    {
        // Any-true: the first handler that returns true ends the loop and later handlers are not
        // called. With no handlers the result is false.
        if (ShouldSwitchModeOnNeutral == null) { return false; }

        foreach (Func<bool> e in ShouldSwitchModeOnNeutral.GetInvocationList())
        {
            if (e() == true) { return true; }
        }

        return false;
    }

    public bool IsFinishDamageMotion()
    {
        // All-true: the first false ends the loop and returns false. With no handlers the damage
        // motion finishes.
        if (ShouldFinishDamageMotion == null) { return true; }

        foreach (Func<bool> e in ShouldFinishDamageMotion.GetInvocationList())
        {
            if (e() == false) { return false; }
        }

        return true;
    }

    // トリガー指定
    public DamageData ApplyDealedDamageEffect(DamageData damageData, AttackRangeTrigger trigger)
    {
        // Forced damage passes through unchanged. Handlers run in subscription order, each
        // receiving the previous handler's DamageData, and once one returns isForce the rest are
        // skipped.
        if (CalculateDealedDamageEffect == null) { return damageData; }
        if (damageData.isForce) { return damageData; }

        // 被ダメージエフェクトの計算が複雑になりすぎないよう、強制ダメージはこの時点で呼ばないようにする
        foreach (Func<DamageData, AttackRangeTrigger, DamageData> e in CalculateDealedDamageEffect.GetInvocationList())
        {
            damageData = e(damageData, trigger);
            if (damageData.isForce) { break; }
        }

        return damageData;
    }

    // トリガー指定
    public DamageData ApplyDealDamageEffect(DamageData damageData, AttackRangeTrigger trigger, BattleUnitBase target)
    {
        // Same chaining as ApplyDealedDamageEffect, with the target also passed to each handler.
        if (CalculateDealDamageEffect == null) { return damageData; }
        if (damageData.isForce) { return damageData; }

        foreach (Func<DamageData, AttackRangeTrigger, BattleUnitBase, DamageData> e in CalculateDealDamageEffect.GetInvocationList())
        {
            damageData = e(damageData, trigger, target);
            if (damageData.isForce) { break; }
        }

        return damageData;
    }

    /// <summary>
    /// Handlers fold in subscription order, so order changes the result. Base 100 with +10 then x2
    /// gives 220, while x2 then +10 gives 210.
    /// </summary>
    public int GetEffectiveAttack(UnitBattleAttribute attribute)
    {
        if (CalculateAttackEffect == null) { return this.parameter.attack; }

        int attack = this.parameter.attack;
        foreach (Func<int, UnitBattleAttribute, int> e in CalculateAttackEffect.GetInvocationList())
        {
            attack = e(attack, attribute);
        }

        return attack;
    }

    /// <summary>
    /// Same fold as GetEffectiveAttack, starting from parameter.defence.
    /// </summary>
    public int GetEffectiveDefence(UnitBattleAttribute attribute)
    {
        if (CalculateDefenceEffect == null) { return this.parameter.defence; }

        int defence = this.parameter.defence;
        foreach (Func<int, UnitBattleAttribute, int> e in CalculateDefenceEffect.GetInvocationList())
        {
            defence = e(defence, attribute);
        }

        return defence;
    }

    /// <summary>
    /// The three bad status methods fold the given value through their handlers in subscription
    /// order and pass the same badStatus to each. With no handlers the input comes back unchanged.
    /// </summary>
    public float ApplyBadStatusResistanceFactorEffect(float resistanceFactor, BadStatus badStatus)
    {
        if (CalculateBadStatusResistanceFactorEffect == null) { return resistanceFactor; }

        foreach(Func<float, BadStatus, float> e in CalculateBadStatusResistanceFactorEffect.GetInvocationList())
        {
            resistanceFactor = e(resistanceFactor, badStatus);
        }

        return resistanceFactor;
    }

    public float ApplyBadStatusProbabilityEffect(float probability, BadStatus badStatus)
    {
        if (CalculateBadStatusProbabilityEffect == null) { return probability; }

        foreach(Func<float, BadStatus, float> e in CalculateBadStatusProbabilityEffect.GetInvocationList())
        {
            probability = e(probability, badStatus);
        }

        return probability;
    }

    public float ApplyBadStatusEffectiveTimeEffect(float effectiveTime, BadStatus badStatus)
    {
        if (CalculateBadStatusEffectiveTimeEffect == null) { return effectiveTime; }

        foreach(Func<float, BadStatus, float> e in CalculateBadStatusEffectiveTimeEffect.GetInvocationList())
        {
            effectiveTime = e(effectiveTime, badStatus);
        }

        return effectiveTime;
    }

    /// <summary>
    /// The base is parameter.criticalProbability, which the skill notices set and
    /// NoticeFinishAttack resets to 0. After any finished attack the fold starts from 0 until the
    /// next skill notice sets it.
    /// </summary>
    public float GetEffectiveCriticalProbability()
    {
        if (CalculateCriticalProbabilityEffect == null) { return this.parameter.criticalProbability; }

        float probability = this.parameter.criticalProbability;
        foreach (Func<float, float> e in CalculateCriticalProbabilityEffect.GetInvocationList())
        {
            probability = e(probability);
        }

        return probability;
    }

    /// <summary>
    /// Folds the recovery time through each handler in order; with no handlers the input is
    /// returned.
    /// </summary>
    public float ApplySkillRecoveryTimeEffect(float time)
    {
        if (CalculateSkillRecoveryTimeEffect == null) { return time; }

        foreach (Func<float, float> e in CalculateSkillRecoveryTimeEffect.GetInvocationList())
        {
            time = e(time);
        }

        return time;
    }

    /// <summary>
    /// Any-true, as in IsSwitchModeOnNeutral: one handler returning true makes this unit's hit
    /// miss.
    /// </summary>
    public bool IsMissMyHit()
    {
        if (ShouldMissHit == null) { return false; }

        foreach (Func<bool> e in ShouldMissHit.GetInvocationList())
        {
            if (e() == true ) { return true; }
        }

        return false;
    }

    /// <summary>
    /// Uses no handlers, only allowOverKill, and returns true when that flag is false.
    /// </summary>
    public bool IsAllowMissYourHit()
    {
        return (this.parameter.allowOverKill == false);
    }

    /// <summary>
    /// All-true with a default of true, so a skill stays available until a handler returns false.
    /// </summary>
    public bool IsAvailableSkill()
    {
        if (ShouldBeAvailableSkill == null) { return true; }

        foreach (Func<bool> e in ShouldBeAvailableSkill.GetInvocationList())
        {
            if (e() == false) { return false; }
        }

        return true;
    }

    /// <summary>
    /// Any-true; returns false when nothing is subscribed.
    /// </summary>
    public bool IsProtectBadStatus()
    {
        if (ShouldProtectBadStatus == null) { return false; }

        foreach (Func<bool> e in ShouldProtectBadStatus.GetInvocationList())
        {
            if (e() == true) { return true; }
        }

        return false;
    }

    public bool IsForceSuperArmor()
    {
        if (ShouldForceSuperArmor == null) { return false; }

        foreach (Func<bool> e in ShouldForceSuperArmor.GetInvocationList())
        {
            if (e() == true) { return true; }
        }

        return false;
    }

    /// <summary>
    /// Each handler receives this context's unit along with the running velocity.
    /// </summary>
    public float ApplyMoveVelocityEffect(float velocity)
    {
        if (CalculateMoveVelocityEffect == null) { return velocity; }

        foreach (Func<BattleUnitBase, float, float> e in CalculateMoveVelocityEffect.GetInvocationList())
        {
            velocity = e(this.unit, velocity);
        }

        return velocity;
    }

    public void ResetParameter()
    {
        // Only stats are restored; hp, skill count, ultra skill power, super armor and combo are
        // not touched here.
        this.parameter.speed = this.initialParameter.speed;
        this.parameter.attack = this.initialParameter.attack;
        this.parameter.defence = this.initialParameter.defence;
        this.parameter.attackPenetrate = this.initialParameter.attackPenetrate;

        // A new array replaces the old one. Slot 0 is always Unavailable, and slots 1 to 6 follow
        // the order listed.
        this.parameter.resistances = new ResistanceLevel[]
            {
                ResistanceLevel.Unavailable,
                this.initialParameter.poisonResistance,
                this.initialParameter.paralysisResistance,
                this.initialParameter.curseResistance,
                this.initialParameter.petrifactionResistance,
                this.initialParameter.darknessResistance,
                this.initialParameter.silenceResistance,
            };

        // A fresh dictionary replaces the old one. A null or empty penetrateRates leaves it empty,
        // and a repeated jobType keeps the last rate.
        var penetrateRateDict = new Dictionary<JobType, float>();
        if (!ArrayUtility.IsNullOrEmpty(this.initialParameter.penetrateRates))
        {
            foreach (var data in this.initialParameter.penetrateRates)
            {
                penetrateRateDict[data.jobType] = data.penetrateRate;
            }
        }
        this.parameter.penetrateRates = penetrateRateDict;

        AISetting ai = this.battleContext.setting.AI;

        // The damage factor grows linearly from 1: level 3 with a skillLevelDamageFactor of 0.1
        // gives 1.3, and level 0 gives 1. Both skill kinds share the same per-level setting.
        this.parameter.skillDamageFactor =
            1 + this.initialParameter.superSkillLevel * ai.skillLevelDamageFactor;

        this.parameter.ultraSkillDamageFactor =
            1 + this.initialParameter.esotericSkillLevel * ai.skillLevelDamageFactor;
    }
}
