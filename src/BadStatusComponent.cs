/*
 * Implements timed status ailments as components added to a battle unit. On Start, the base class
 * looks up the unit and its contexts, shows the ailment's effect, subscribes to wave, other-world,
 * death and attack events, and tells the unit context an ailment has begun. Each frame it adds
 * elapsed time and ends the ailment once that passes the effective time; otherwise it runs the
 * subclass's per-frame hook. Finish clears the unit's ailment slot, removes every subscription,
 * signals the end and destroys the component. Subclasses supply the ailment kind, duration and
 * effect, hook unit-context events or predicates in OnStart and remove them in OnFinish.
 */
using UnityEngine;

public class BadStatusComponent : MonoBehaviour
{
    protected BattleUnitBase unit;
    protected BattleContext battleContext;
    protected BattleUnitContext unitContext;
    protected BattlePageSetting.BadStatusSetting setting;
    /// <summary>
    /// Advances only while the component is enabled, so time spent stopped between waves or in the
    /// other world does not count toward the duration.
    /// </summary>
    protected float elapsedTime = 0.0f;
    /// <summary>
    /// Duration compared against in Update; taken from effectiveTime on Start and replaced by
    /// ApplyAttackerEffect.
    /// </summary>
    private float _currentEffectiveTime;

    virtual public BadStatus status
    {
        get { return BadStatus.None; }
    }

    virtual protected float effectiveTime
    {
        get { return 0.0f; }
    }

    virtual protected EffectLoader effect
    {
        get { return null; }
    }

    void Start()
    {
        unit = GetComponent<BattleUnitBase>();
        unitContext = unit.unitContext;
        battleContext = unit.battleContext;
        setting = unit.battleContext.setting.badStatus;
        ShowEffect();
        battleContext.OnFinishWave += OnFinishWave;
        battleContext.OnStartWave += Resume;
        battleContext.OnMoveAnotherWorld += Stop;
        battleContext.OnComeBackAnoterWorld += Resume;
        _currentEffectiveTime = effectiveTime;
        OnStart();
        unitContext.OnDie += Finish;
        unitContext.OnStartAttack += OnStartAttack;
        unitContext.OnFinishAttack += OnFinishAttack;
        unitContext.NoticeStartBadStatus();
    }

    virtual protected void OnStart() { }

    public void ApplyAttackerEffect(BattleUnitBase attacker)
    {
        // The attacker's context turns the current duration into a new one for this ailment kind.
        // The new value applies from the next Update comparison, and elapsed time is not reset.
        _currentEffectiveTime = attacker.unitContext.ApplyBadStatusEffectiveTimeEffect(_currentEffectiveTime, status);
    }

    void Update()
    {
        elapsedTime += Time.deltaTime;
        if (elapsedTime > _currentEffectiveTime)
        {
            Finish();
            return;
        }
        OnUpdate();
    }

    virtual protected void OnUpdate() { }

    protected void Finish()
    {
        // The removals below mirror the subscriptions made in Start, and the subclass's OnFinish
        // removes its own hooks, so no handler of this component stays on the contexts.
        unit.unitContext.parameter.badStatus = null;
        HideEffect();
        battleContext.OnFinishWave -= OnFinishWave;
        battleContext.OnStartWave -= Resume;
        battleContext.OnMoveAnotherWorld -= Stop;
        battleContext.OnComeBackAnoterWorld -= Resume;
        OnFinish();
        unitContext.OnDie -= Finish;
        unitContext.OnStartAttack -= OnStartAttack;
        unitContext.OnFinishAttack -= OnFinishAttack;
        unitContext.NoticeFinishBadStatus();
        // Removes this component only, not the unit.
        Destroy(this);
    }

    virtual protected void OnFinish() { }

    /// <summary>
    /// Disabling stops Update and so freezes elapsedTime; the next wave start re-enables it.
    /// </summary>
    private void OnFinishWave(bool isWin)
    {
        Stop();
    }

    private void Stop()
    {
        this.enabled = false;
    }

    private void Resume()
    {
        this.enabled = true;
    }

    public void ForceFinish()
    {
        Finish();
    }

    virtual protected void ShowEffect()
    {
        if (effect != null)
        {
            effect.gameObject.SetActive(true);
        }
    }

    virtual protected void HideEffect()
    {
        if (effect != null)
        {
            effect.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// During short-range attacks the ailment effect is hidden, then shown again when the attack
    /// finishes; other attack types leave it visible.
    /// </summary>
    private void OnStartAttack()
    {
        if (unitContext.parameter.attackType != AttackType.Short)
        {
            return;
        }
        HideEffect();
    }

    private void OnFinishAttack()
    {
        if (unitContext.parameter.attackType != AttackType.Short)
        {
            return;
        }
        ShowEffect();
    }
}

public class PoisonStatus : BadStatusComponent
{
    private int _damageCount;
    private int _damage;

    public override BadStatus status
    {
        get { return BadStatus.Poison; }
    }

    protected override float effectiveTime
    {
        get { return setting.poisonEffectiveTime; }
    }

    protected override EffectLoader effect
    {
        get { return unit.effect.poisonEffect; }
    }

    protected override void OnStart()
    {
        // Damage per tick is a fixed share of the unit's initial hp, computed once; e.g. 1000 hp
        // at factor 0.05 gives 50.
        _damage = (int)(unitContext.initialParameter.hp * setting.poisonDamegeFactor);
        // Tick n fires once elapsedTime passes n times poisonDamageGap, so the first tick comes
        // one gap after the start.
        _damageCount = 1;
    }

    protected override void OnUpdate()
    {
        if (elapsedTime > _damageCount * setting.poisonDamageGap)
        {
            // The counter advances even when the hp check below skips the damage, so skipped ticks
            // are not made up later.
            _damageCount++;
            if (unitContext.parameter.hp <= 1)
            {
                return;
            }
            // Poison never kills: 50 damage against 30 hp deals 29 and leaves 1.
            int currentDamage = Mathf.Min(_damage, unitContext.parameter.hp - 1);
            unitContext.UpdateHp(-currentDamage);
            unit.helper.ShowDamageText(currentDamage, DamageTextType.Status);
        }
    }
}

public class CurseStatus : BadStatusComponent
{
    public override BadStatus status
    {
        get { return BadStatus.Curse; }
    }

    protected override float effectiveTime
    {
        get { return setting.curseEffectiveTime; }
    }

    protected override EffectLoader effect
    {
        get { return unit.effect.curseEffect; }
    }

    protected override void OnStart()
    {
        unitContext.OnAttackMotion += OnAttackMotion;
    }

    protected override void OnFinish()
    {
        unitContext.OnAttackMotion -= OnAttackMotion;
    }

    private void OnAttackMotion()
    {
        if (RandomUtility.IsHitPercent(setting.curseReflectProbability) == false)
        {
            return;
        }
        if (unitContext.parameter.hp <= 1)
        {
            return;
        }
        // Damage is calculated with the unit itself and the curse factor, then capped like poison
        // so hp stays at 1 or more.
        var damageData = unit.helper.CalculateDamage(unit, setting.curseDamageFactor, UnitBattleAttribute.None);
        damageData.damage = Mathf.Min(damageData.damage, unitContext.parameter.hp - 1);
        unitContext.UpdateHp(-damageData.damage);
        damageData.textType = DamageTextType.CurseStatus;
        unit.helper.ShowDamageText(damageData);
    }
}

public class ParalysisStatus : BadStatusComponent
{
    public override BadStatus status
    {
        get { return BadStatus.Paralysis; }
    }

    protected override float effectiveTime
    {
        get { return setting.paralysisEffectiveTime; }
    }

    protected override EffectLoader effect
    {
        get { return unit.effect.paralysisEffect; }
    }

    protected override void OnStart()
    {
        unit.helper.SetAnimatorState(UnitAnimatorState.ForceIdle);
        // Answers false to the unit context's ShouldFinishDamageMotion query for as long as the
        // ailment lasts, alongside the forced idle state.
        unitContext.ShouldFinishDamageMotion += IsFinishDamageMotion;
    }

    protected override void OnFinish()
    {
        unitContext.ShouldFinishDamageMotion -= IsFinishDamageMotion;
    }

    private bool IsFinishDamageMotion()
    {
        return false;
    }
}

public class PetrifactionStatus : BadStatusComponent
{
    /// <summary>
    /// Mass before petrifaction, restored in OnFinish.
    /// </summary>
    private float _originalMass;

    public override BadStatus status
    {
        get { return BadStatus.Petrifaction; }
    }

    protected override float effectiveTime
    {
        get { return setting.petrifactionEffectiveTime; }
    }

    /// <summary>
    /// No effect override exists here, so ShowEffect and HideEffect do nothing; petrifaction is
    /// shown through the sprite material instead, and mass is scaled by the setting factor.
    /// </summary>
    protected override void OnStart()
    {
        unit.helper.SetAnimatorState(UnitAnimatorState.ForceIdle);
        unitContext.ShouldFinishDamageMotion += IsFinishDamageMotion;
        unitContext.CalculateDealedDamageEffect += CalculateDamageEffect;
        unit.SetSpriteMaterial(setting.petrifactionEffect);
        _originalMass = unit.rigidbody2D.mass;
        unit.rigidbody2D.mass *= setting.petrifactionMassFactor;
    }

    protected override void OnFinish()
    {
        unitContext.ShouldFinishDamageMotion -= IsFinishDamageMotion;
        unitContext.CalculateDealedDamageEffect -= CalculateDamageEffect;
        unit.UnsetSpriteMaterial();
        unit.rigidbody2D.mass = _originalMass;
    }

    private bool IsFinishDamageMotion()
    {
        return false;
    }

    private DamageData CalculateDamageEffect(DamageData damageData, AttackRangeTrigger trigger)
    {
        // The int cast truncates; e.g. 75 at factor 0.5 gives 37.
        damageData.damage = (int)(damageData.damage * setting.petrifactionDamageFactor);
        return damageData;
    }
}

public class BlindnessStatus : BadStatusComponent
{
    public override BadStatus status
    {
        get { return BadStatus.Blindness; }
    }

    protected override float effectiveTime
    {
        get { return setting.blindnessEffectiveTime; }
    }

    protected override EffectLoader effect
    {
        get { return unit.effect.blindnessEffect; }
    }

    protected override void OnStart()
    {
        unitContext.ShouldMissHit += IsMissHit;
    }

    protected override void OnFinish()
    {
        unitContext.ShouldMissHit -= IsMissHit;
    }

    private bool IsMissHit()
    {
        // Each query is an independent roll against the miss probability.
        return RandomUtility.IsHitPercent(setting.blindnessMissProbability);
    }
}

public class SilenceStatus : BadStatusComponent
{
    public override BadStatus status
    {
        get { return BadStatus.Silence; }
    }

    protected override float effectiveTime
    {
        get { return setting.silenceEffectiveTime; }
    }

    protected override EffectLoader effect
    {
        get { return unit.effect.silenceEffect; }
    }

    protected override void OnStart()
    {
        unitContext.ShouldBeAvailableSkill += IsBeAvailableSkill;
    }

    protected override void OnFinish()
    {
        unitContext.ShouldBeAvailableSkill -= IsBeAvailableSkill;
    }

    private bool IsBeAvailableSkill()
    {
        // Answers false to the ShouldBeAvailableSkill query while silence lasts.
        return false;
    }
}
