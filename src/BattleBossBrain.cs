/*
 * Switches the giant boss's AI by mode. On init it takes the Animator and BattleBoss from its own
 * object and adds every boss part to its part set. On start it maps idle mode to BossNormalAI and
 * both inactive and appear modes to BossInactiveAI. Pausing and resuming act on the AI and the
 * animator together, and showing and hiding toggle every boss sprite.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 巨大ボスのAI切り替え
/// </summary>
public class BattleBossBrain : BattleUnitBrainBase
{
	private Animator _animator;
	private BattleBoss _boss;

	protected override void OnInit()
	{
		_animator = GetComponent<Animator>();
		_boss = GetComponent<BattleBoss>();
		parts.UnionWith(_boss.parts);
	}

	protected override void OnStart()
	{
		var normalAI = GetComponent<BossNormalAI>();
		// BossNormalAI must already be on the object; unlike the inactive AI, it is not added when
		// missing.
		normalAI.Init();

		var inactiveAI = GetComponent<BossInactiveAI>();
		if (inactiveAI == null)
		{
			inactiveAI = gameObject.AddComponent<BossInactiveAI>();
		}
		inactiveAI.Init();

		unitAIs = new Dictionary<BattleUnitMode, UnitAIBase>();
		unitAIs[BattleUnitMode.IDLE] = normalAI;
		unitAIs[BattleUnitMode.INACTIVE] = inactiveAI;
		// 登場演出は BattleBoss.Start が行うので、その間は停止AI
		unitAIs[BattleUnitMode.APPEAR] = inactiveAI;
	}

	public override void StopAnime()
	{
		StopAI();
		_animator.enabled = false;
	}

	public override void ResumeAnime()
	{
		ResumeAI();
		_animator.enabled = true;
	}

	public override void Show()
	{
		foreach (var sprite in _boss.spriteList) sprite.enabled = true;
	}

	public override void Hide()
	{
		foreach (var sprite in _boss.spriteList) sprite.enabled = false;
	}
}
