/*
 * Scripts the boss wave of a tutorial battle through wave and unit events on the shared context.
 * OnAddUnit keeps the third player added as the healer and the non-player units of wave 2 as the
 * boss. When wave 2 starts, unless a continue recovery took place, time stops, a conversation page
 * opens and all units are force-switched. Each later OnResume call resumes time and runs the next
 * step: boss first skill, boss second skill, then healer skill. Conversation pages are reopened
 * between steps through GotoConversationPage.
 */
using UnityEngine;
using System.Collections;

public class BattleBossTutorial : BattleTutorial
{
	private BattleUnit _bossUnit;
	private BattleUnit _healerUnit;
	private int _unitCount;
	private int _resumeCount;
	private int _finishedDamageCount;

	public override void OnInit()
	{
		context.OnStartWave += OnStartWave;
		context.OnFinishWave += OnFinishWave;
		context.OnAddUnit += OnAddUnit;
	}

	private void OnAddUnit(BattleUnitBase unit)
	{
		if (unit.unitContext.parameter.type == UnitType.Player)
		{
			switch (_unitCount ++)
			{
				// _unitCount starts at 0 and is post-incremented, so case 2 is the third player
				// added.
				case 2: _healerUnit = unit as BattleUnit; break;
			}
		}
		else if (context.waveNumber == 2)
		{
			// Each non-player unit added in wave 2 overwrites this field, so the last one added is
			// used.
			_bossUnit = unit as BattleUnit;
		}
	}

	private void OnStartWave()
	{
		if (context.waveNumber != 2)
		{
			return;
		}

		StartCoroutine(OnStartWaveReal());
	}

	private IEnumerator OnStartWaveReal()
	{
		// Polls once per end of frame until no page switch is in progress.
		while (Singleton<PageSwitchManager>.Instance.IsPageSwitching())
		{
			yield return new WaitForEndOfFrame();
		}

		// 続けて遊ぶで戦闘を超えたら何もしない
		var bcm = Singleton<DataBase>.Instance.GetModel<BattleContinueModel>();
		if (bcm && bcm.recoveryResult > 0)
		{
			yield break;
		}

		Singleton<TimeManager>.Instance.Stop();
		TutorialManager.serif_id = 1;
		Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page",
		                                                 PageSwitchManager.Effect.None,
		                                                 PageSwitchManager.LoadType.Additional,
		                                                 new TutorialConversationPagePretask(
			                                                 TutorialManager.TutorialStatus.FourthBattleStart,
			                                                 				false));
		context.ui.DisableTouch();

		foreach (var player in context.players)
		{
			// Set on every player and on the boss. It is cleared in OnFinishBossSecondSkill, and
			// for the healer also in StartHealerSkillCoroutine.
			player.brain.isForseSwitch = true;
		}
		_bossUnit.brain.isForseSwitch = true;
	}

	/// <summary>
	/// Acts only at the end of wave 1. A loss resets _unitCount so the healer is again picked as
	/// the third player added, and a win sets keepInactiveOnStartWave.
	/// </summary>
	private void OnFinishWave(bool isWin)
	{
		if (context.waveNumber != 1)
		{
			return;
		}

		if (!isWin)
		{
			_unitCount = 0;
			return;
		}

		context.keepInactiveOnStartWave = true;
	}

	public void OnResume()
	{
		Singleton<TimeManager>.Instance.Resume();

		// Post-incremented, so the first three calls run the three steps in order; later calls
		// only resume time.
		switch (_resumeCount ++)
		{
			case 0:
				StartBossFirstSkill();
				break;
			case 1:
				StartBossSecondSkill();
				break;
			case 2:
				StartHealerSkill();
				break;
		}
	}

	private void GotoConversationPage()
	{
		Singleton<TimeManager>.Instance.Stop();
		Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page",
		                                                 PageSwitchManager.Effect.None,
		                                                 PageSwitchManager.LoadType.Additional);
	}

	private void StartBossFirstSkill()
	{
		_bossUnit.brain.SwitchMode(BattleUnitMode.Skill);
		_bossUnit.unitContext.OnFinishAttack += OnFinishBossFirstSkill;
		foreach (var unit in context.players)
		{
			// Each player's OnStartIdle feeds the counter that OnFinishDamageAction checks.
			unit.unitContext.OnStartIdle += OnFinishDamageAction;
		}
		_finishedDamageCount = 0;
	}

	private void OnFinishBossFirstSkill()
	{
		_bossUnit.unitContext.OnFinishAttack -= OnFinishBossFirstSkill;
		_bossUnit.brain.ReserveNextMode(BattleUnitMode.Enter);
	}

	private void OnFinishDamageAction()
	{
		// With 3 players, the first two idle events return early. The third removes every
		// subscription and opens the conversation. A second idle from the same player also counts.
		if (++ _finishedDamageCount < context.players.Count)
		{
			return;
		}

		foreach (var unit in context.players)
		{
			unit.unitContext.OnStartIdle -= OnFinishDamageAction;
		}

		GotoConversationPage();
	}

	private void StartBossSecondSkill()
	{
		_bossUnit.brain.SwitchMode(BattleUnitMode.Skill);
		_bossUnit.unitContext.OnFinishAttack += OnFinishBossSecondSkill;
		// Runs StartBarrierClick by name after 2 seconds, so a rename there breaks this call
		// silently.
		Invoke("StartBarrierClick", 2f);
	}

	private void StartBarrierClick()
	{
		GotoConversationPage();
		// Gives the healer a skill count of 1 while the conversation is shown.
		_healerUnit.unitContext.UpdateSkillCount(1);
	}

	public void EnableBarrierClick()
	{
		context.ui.EnableThumbnailOnlyClick(_healerUnit, OnClickThumbnail);
	}
	
	private void OnFinishBossSecondSkill()
	{
		_bossUnit.unitContext.OnFinishAttack -= OnFinishBossSecondSkill;
		GotoConversationPage();

		context.ui.EnableThumbnailAll();
		context.ui.EnableInBattleButtons();
		foreach (var player in context.players)
		{
			player.brain.isForseSwitch = false;
		}
		_bossUnit.brain.isForseSwitch = false;
	}

	private void OnClickThumbnail()
	{
		context.ui.DisableTouch();
		// Clicking the healer disables touch and switches to battle_page with a Clean load.
		Singleton<PageSwitchManager>.Instance.SwitchPage("battle_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Clean);
	}

	private void StartHealerSkill()
	{
		// Hides the overlay page before the healer's skill is started.
		Singleton<PageLoader>.Instance.SetPageActive("tutorial_overlay_page", false);
		StartCoroutine(StartHealerSkillCoroutine());
	}

	private IEnumerator StartHealerSkillCoroutine()
	{
		Singleton<TimeManager>.Instance.Resume();

		_healerUnit.brain.SwitchMode(BattleUnitMode.GoSlot);
		_healerUnit.brain.isForseSwitch = false;
		yield return 0;
		_healerUnit.InvokeSkill();
	}
}
