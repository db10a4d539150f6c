/*
 * Gives the unit its concrete brain by collecting its AI components into one table, keyed by mode,
 * when the brain starts. Modes the prefab lacks stay null, while the inactive, barrier, appear and
 * run-away modes are always filled. Animation stop and resume, and show and hide, are passed on to
 * the unit's AI, Animator and BattleUnit.
 */
using UnityEngine;

using System.Collections.Generic;

public class BattleUnitBrain : BattleUnitBrainBase
{
    /// <summary>
    /// The unit's Animator, switched off and on by StopAnime and ResumeAnime.
    /// </summary>
    private Animator _animator;
    private BattleUnit _unit;

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void OnInit()
    {
        _animator = GetComponent<Animator>();
        _unit = GetComponent<BattleUnit>();

        // The unit adds itself to parts, so every mode change and freeze notice also reaches its
        // own unitContext.
        parts.Add(_unit);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void OnStart()
    {
        // 通常AI
        var normalAI = GetComponent<NormalAI>();
        if (normalAI != null)
        {
            normalAI.Init();
        }

        // スキルAI
        var skillAI = GetComponent<SkillAI>();
        if (skillAI != null)
        {
            skillAI.Init();
        }

        // 必殺技AI
        var ultraSkillAI = GetComponent<UltraSkillAI>();
        if (ultraSkillAI != null)
        {
            ultraSkillAI.Init();
        }

        // ビヘイビア停止AI
        var inactiveAI = gameObject.AddComponent<InactiveAI>();
        inactiveAI.Init();

        // バリア上AI
        var inBarrierAI = gameObject.AddComponent<InBarrierAI>();
        inBarrierAI.Init();

        // 登場AI（無ければ停止AIで代用）
        UnitAIBase appearAI = GetComponent<AppearAI>();
        // Without an AppearAI a second InactiveAI serves as the appear mode, separate from the one
        // for INACTIVE.
        if (appearAI == null)
        {
            appearAI = gameObject.AddComponent<InactiveAI>();
        }
        appearAI.Init();

        // 撤退Ai
        var runAwayAi = GetComponent<RunAwayAI>();
        // A RunAwayAI is always present, added here when the prefab has none.
        if (runAwayAi == null)
        {
            runAwayAi = gameObject.AddComponent<RunAwayAI>();
        }
        runAwayAi.Init();

        // bossのSPモードAi
        var spModeNormalAI = gameObject.AddComponent<SpModeNormalAI>();
        if (spModeNormalAI != null)
        {
            spModeNormalAI.Init();
        }

        // Modes a unit lacks are stored as null. ExistsAI relies on this, and a switch to such a
        // mode is refused.
        unitAIs = new Dictionary<BattleUnitMode, UnitAIBase>
        {
            { BattleUnitMode.IDLE,                normalAI      },
            { BattleUnitMode.EXECUTE_SKILL,       skillAI       },
            { BattleUnitMode.EXECUTE_ULTRA_SKILL, ultraSkillAI  },
            { BattleUnitMode.INACTIVE,            inactiveAI    },
            { BattleUnitMode.IN_BARRIER,          inBarrierAI   },
            { BattleUnitMode.APPEAR,              appearAI      },
            { BattleUnitMode.RUN_AWAY,            runAwayAi     },
            { BattleUnitMode.BOSS_SP_MODE,        spModeNormalAI},
        };
    }

    /// <summary>
    /// アニメーションをストップする
    /// </summary>
    public override void StopAnime()
    {
        // Stops the current AI before freezing the Animator; before Start has run there is no
        // current AI, so only the Animator is stopped.
        StopAI();
        _animator.enabled = false;
    }

    /// <summary>
    /// アニメーションを再開する
    /// </summary>
    public override void ResumeAnime()
    {
        ResumeAI();
        _animator.enabled = true;
    }

    /// <summary>
    /// キヤラクター表示
    /// </summary>
    public override void Show()
    {
        _unit.Show();
    }

    /// <summary>
    /// キャラクター非表示
    /// </summary> 
    public override void Hide()
    {
        _unit.Hide();
    }
}
