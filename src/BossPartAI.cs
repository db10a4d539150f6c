/*
 * Handles one boss part's damage and death. Start caches the part, its boss, brain, helper and
 * contexts from the BattleBossPart on the same object, and OnDamage and CheckDead need those
 * references. A hit applies combo, damage, item drops and effects. CheckDead, polled from
 * BossNormalAI's update, runs StartDie once when hp reaches zero. StartDie then removes the part
 * from the boss context's alive list, which the boss's all-dead check reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossPartAI : MonoBehaviour
{
    /// <summary>
    /// Gives the boss die animation for each part type. StartDie throws for a part type missing
    /// from this map.
    /// </summary>
    public static Dictionary<BattleBossPart.PartType, BossAnimatorState> dieAnimationMap =
        new Dictionary<BattleBossPart.PartType, BossAnimatorState> {
            { BattleBossPart.PartType.Body, BossAnimatorState.DIE_CENTER },
            { BattleBossPart.PartType.LeftPart, BossAnimatorState.DIE_LEFT },
            { BattleBossPart.PartType.RightPart, BossAnimatorState.DIE_RIGHT },
        };

    protected BattleBossPart part;
    protected BattleBoss boss;
    protected BattleBossBrain brain;
    protected BattleUnitHelper helper;
    protected BattleContext battleContext;
    protected BattleUnitContext unitContext;
    protected BattleBossContext bossContext;

    /// <summary>
    /// Latches death so StartDie runs only once, even though CheckDead is called repeatedly.
    /// </summary>
    private bool _isDead = false;

    private void Start()
    {
        part = gameObject.GetComponent<BattleBossPart>();
        boss = part.boss;
        brain = boss.brain as BattleBossBrain;
        helper = part.helper;
        
        battleContext = part.battleContext;
        unitContext = part.unitContext;
        bossContext = boss.bossContext;
    }

    public void OnDamage(AttackRangeTrigger trigger)
    {
        // Hits on a dead part are ignored entirely, with no combo, damage, drops or effects.
        if (unitContext.parameter.isDead)
        {
            return;
        }
        
        BattleUnitRuntimeParameter parameter = part.unitContext.parameter;
        BattleUnitRuntimeParameter otherParameter = trigger.unit.unitContext.parameter;
        
        part.IncrementCombo(trigger);

        helper.DealDamage(trigger);

        // KATANA attacks deal damage but never draw a damage drop item.
        if (otherParameter.attackType != AttackType.KATANA)
        {
            helper.DrawDamageDropItem();
        }

        ShowDamageEffect(trigger);
        
        trigger.OnHitEffect();
    }

    private void ShowDamageEffect(AttackRangeTrigger trigger)
    {
        // Attacks without an effect skip the effect. The trigger's own hit effect below still
        // runs.
        if (trigger.effect == null)
        {
            return;
        }

        trigger.effect.GetComponent<EffectLoader>().Load(part, EffectLoader.PivotType.Bottom);
    }

    public void CheckDead()
    {
        if (_isDead)
        {
            return;
        }

        if (unitContext.parameter.hp == 0)
        {
            StartDie();
            // The flag is set after StartDie, so it also covers later calls in the same frame.
            _isDead = true;
        }
    }

    protected virtual void StartDie()
    {
        helper.DrawEnemyDeadDropItem();
        // Disabling the collider stops the dead part from receiving further hits.
        collider2D.enabled = false;
        boss.helper.SetAnimatorState(dieAnimationMap[part.partType]);
        bossContext.NoticeStartDie(part);

        boss.helper.PlayDieSpriteAnimation(part.dieAnimationType, part.dieAnimationEraseTime, part.dieAnimationWaitTime, part.spriteList);

        // Once every part is removed, BossNormalAI's all-dead check starts the boss's final death.
        bossContext.aliveParts.Remove(part);
    }
}
