/*
 * Drives the first scripted tutorial battle. OnInit builds the battle from server data and hooks
 * unit, wave and win events on the shared context. From then on, an outside caller advances the
 * script through the public methods, and each step reports its end through gotoNextStep. Every
 * skill step follows one pattern: only one unit's thumbnail is made clickable, the click disables
 * touch and resumes time, the unit switches to GoSlot and fires its skill one frame later, and the
 * finish handler unsubscribes itself and reserves Enter. On a win the tutorial status is sent to
 * the server before the scene changes.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 基本戦闘チュートリアルの分岐
/// </summary>
public class BattleBasicTutorial : BattleTutorial
{
	/// <summary>
	/// Called with no null check on every click, finish and wait step, so the owner must assign it
	/// before any of those can happen.
	/// </summary>
	public Action gotoNextStep;

	public override void OnInit()
	{
		var battleDataModel = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();

		var battleStartData = new BattleStartData();
		battleStartData.SetFromOnlineData(battleDataModel, true);

		context.useServerValues = true;
		context.startData = battleStartData;
		context.ApplyServerSetting();
		// Subscribed before LoadInitial, so any unit added while loading is counted by OnAddUnit.
		context.OnAddUnit += OnAddUnit;
		context.runtimeSetting = new BattlePageRuntimeSetting();
		context.ResetRuntimeSetting ();

		var objectLoader = GetComponent<BattleObjectLoader>();
		objectLoader.LoadInitial(battleStartData, context);
		context.mainCamera.Init(context);
		context.ui.Init(context);
		context.OnWinBattle += OnWinBattle;
		context.OnStartWave += OnStartWave;
		context.isBossBattle = false;
		context.setting.AI.jumpDirectionAssistRate = 1.0f;
		context.keepInactiveOnStartWave = true;
	}

	private int _unitCount;
	private BattleUnit _mainUnit;
	private BattleUnit _princeUnit;
	/// <summary>
	/// Counts only player units. The first player added becomes _mainUnit and the second
	/// _princeUnit; later players only raise the counter. A unit that is not a BattleUnit leaves
	/// the field null.
	/// </summary>
	private void OnAddUnit(BattleUnitBase unit)
	{
		if (unit.unitContext.parameter.type == global::UnitType.Player)
		{
			switch (_unitCount ++)
			{
				case 0: _mainUnit = unit as BattleUnit; break;
				case 1: _princeUnit = unit as BattleUnit; break;
			}
		}
	}

	/// <summary>
	/// Loads the tutorial overlay page additively each time a wave starts.
	/// </summary>
	private void OnStartWave()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_battle_basic_page",
		                                                 PageSwitchManager.Effect.None,
		                                                 PageSwitchManager.LoadType.Additional);
	}

	/// <summary>
	/// Saves FirstBattleEnd. The callback sends the given api through StartConnection, and only
	/// inside that connection's callback does it switch to the conversation page of main_scene.
	/// </summary>
	private void OnWinBattle()
	{
		TutorialManager.SetTutorialStatus(
			TutorialManager.TutorialStatus.FirstBattleEnd,
			(api) => {
				Singleton<BasicConnectionUtility>.Instance.StartConnection(
					api,
					() => {
						Singleton<PageSwitchManager>.Instance.SwitchScene(
							"main_scene",
							"conversation_page",
							PageSwitchManager.Effect.Loading,
							new TutorialConversationPagePretask(
								TutorialManager.TutorialStatus.FirstBattleEnd,
								false));
					},
					PageSwitchManager.Effect.None);
			});
	}

	public void StopBattle()
	{
		StartCoroutine(StopBattleCoroutine());
	}

	/// <summary>
	/// Touch is disabled at once, but time stops only after one frame, because yield return 0 waits
	/// a frame.
	/// </summary>
	private IEnumerator StopBattleCoroutine()
	{
		context.ui.DisableTouch();
		yield return 0;
		Singleton<TimeManager>.Instance.Stop();
	}
	
	public void PrepareFirstSkill()
	{
		// Only the prince thumbnail accepts a click, so OnAddUnit must already have seen a second
		// player unit.
		context.ui.EnableThumbnailOnlyClick(_princeUnit, OnFirstClickThumbnail);
	}

	private void OnFirstClickThumbnail()
	{
		context.ui.DisableTouch();
		gotoNextStep();
		StartCoroutine(StartFirstSkillCoroutine());
	}

	/// <summary>
	/// Time is resumed first because StopBattle froze it. GoSlot is set one frame before
	/// InvokeSkill, and the finish handler is attached only after the skill starts.
	/// </summary>
	private IEnumerator StartFirstSkillCoroutine()
	{
		Singleton<TimeManager>.Instance.Resume();

		_princeUnit.brain.SwitchMode(BattleUnitMode.GoSlot);
		yield return 0;
		_princeUnit.InvokeSkill();
		_princeUnit.unitContext.OnFinishAttack += OnFinishFirstSkill;
	}

	private void OnFinishFirstSkill()
	{
		// Removing the handler keeps later prince attacks from advancing the tutorial again.
		_princeUnit.unitContext.OnFinishAttack -= OnFinishFirstSkill;
		_princeUnit.brain.ReserveNextMode(BattleUnitMode.Enter);
		gotoNextStep();
	}
	
	public void PrepareSecondSkill()
	{
		context.ui.EnableThumbnailOnlyClick(_mainUnit, OnSecondClickThumbnail);
	}

	private void OnSecondClickThumbnail()
	{
		context.ui.DisableTouch();
		gotoNextStep();
		StartCoroutine(StartSecondSkillCoroutine());
	}

	private IEnumerator StartSecondSkillCoroutine()
	{
		Singleton<TimeManager>.Instance.Resume();

		_mainUnit.brain.SwitchMode(BattleUnitMode.GoSlot);
		yield return 0;
		_mainUnit.InvokeSkill();
		_mainUnit.unitContext.OnFinishAttack += OnFinishSecondSkill;
	}

	private void OnFinishSecondSkill()
	{
		_mainUnit.unitContext.OnFinishAttack -= OnFinishSecondSkill;
		_mainUnit.brain.ReserveNextMode(BattleUnitMode.Enter);
		
		// 必殺ゲージ満タンアイテムを発動
		var dil = _mainUnit.unitContext.parameter.attackTarget.component.itemLoader;
		// This loads the full-power item whose power change is later awaited by
		// ResumeBattleUntilSkillRecovery.
		dil.ForceLoadFullPowerRecoveryItem(_mainUnit);
		
		gotoNextStep();
	}
	
	public void ResumeBattleUntilSkillRecovery()
	{
		Singleton<TimeManager>.Instance.Resume();
		// The handler fires on the first ultra-skill power change and then detaches itself.
		_mainUnit.unitContext.OnChangeUltraSkillPower += OnRecoverUltraSkillPower;
	}

	private void OnRecoverUltraSkillPower()
	{
		_mainUnit.unitContext.OnChangeUltraSkillPower -= OnRecoverUltraSkillPower;
		StartCoroutine(WaitRecoveryEffectCoroutine());
	}

	private IEnumerator WaitRecoveryEffectCoroutine()
	{
		// After one second the step is reported. Time is then stopped, and only an upward swipe on
		// the main unit's thumbnail is accepted.
		yield return new WaitForSeconds(1);
		gotoNextStep();

		Singleton<TimeManager>.Instance.Stop();
		_mainUnit.unitContext.thumbnail.ForceShowTouchEffect();
		context.ui.EnableThumbnailOnlySwipeUp(_mainUnit, OnSwipeUpThumbnail);
	}
	
	private void OnSwipeUpThumbnail()
	{
		context.ui.DisableTouch();
		gotoNextStep();
		_mainUnit.unitContext.thumbnail.HideTouchEffect();
		StartCoroutine(StartUltraSkillCoroutine());
	}
	
	/// <summary>
	/// Same pattern as the normal skill steps, but it calls InvokeUltraSkill.
	/// </summary>
	private IEnumerator StartUltraSkillCoroutine()
	{
		Singleton<TimeManager>.Instance.Resume();

		_mainUnit.brain.SwitchMode(BattleUnitMode.GoSlot);
		yield return 0;
		_mainUnit.InvokeUltraSkill();
		_mainUnit.unitContext.OnFinishAttack += OnFinishUltraSkill;
	}
	
	private void OnFinishUltraSkill()
	{
		_mainUnit.unitContext.OnFinishAttack -= OnFinishUltraSkill;
		_mainUnit.brain.ReserveNextMode(BattleUnitMode.Enter);
		
		StartCoroutine(WaitReturnAnotherWorld ());
	}

	private IEnumerator WaitReturnAnotherWorld()
	{
		// Waits half a second after the ultra skill ends before reporting the step.
		yield return new WaitForSeconds (0.5f);
		gotoNextStep();
	}
		
	public void ResumeBattle()
	{
		Singleton<TimeManager>.Instance.Resume();
	}
}
