/*
 * Keeps the battle HUD in step with the shared BattleContext. OnInit subscribes to unit, combo,
 * reward, wave and boss-appear events, draws the starting combo and reward counts, and points the
 * pause button at OnPauseButtonClicked with a WaitTime of 0.5. Update refreshes the distance
 * counter while it is shown. After a won wave that is not the last, a coroutine waits
 * waveIntervalTime and then notifies the context. The public methods let other battle code show
 * counters and cutins and limit touch to one thumbnail and one gesture.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// バトル画面のUI: ユニットのサムネイル、コンボ数、報酬箱、フィーバー・距離カウンター、ボタン
/// </summary>
public class BattleUI : BattleBehaviour
{
	public Camera uiCamera;
	public GameObject PauseButton;
	public UILabel comboCounter;
	public UISprite boxImage;
	public UILabel rewardItemCountLabel;
	public UILabel feverModeCountLabel;
	public UILabel spModeCountLabel;
	public GameObject breakCutin;
	public UIFont cutinFont;//カットインのラベルに使うフォント
	public BattleThumbnail[] thumbnails;
	public float waveIntervalTime = 2f;//ウェーブ間の待ち時間

	/// <summary>
	/// Index of the next unused thumbnail; it only grows, so once every thumbnail is taken, later
	/// player units get none.
	/// </summary>
	private int _thumbnailCount;

	protected override void OnInit()
	{
		context.OnAddUnit += OnAddUnit;
		context.OnChangeComboCount += OnChangeComboCount;
		context.OnChangeRewardItemCount += OnChangeRewardItemCount;
		context.OnFinishWave += OnFinishWave;
		context.OnStartBossAppearUIEffect += OnStartBossAppearUIEffect;
		OnChangeComboCount();
		OnChangeRewardItemCount();
		var pause = PauseButton.GetComponent<UICustomButtonMessage>();
		// An existing button component is reused; one is added only when missing.
		if (pause == null) pause = PauseButton.AddComponent<UICustomButtonMessage>();
		pause.target = gameObject;
		pause.functionName = "OnPauseButtonClicked";
		pause.WaitTime = 0.5f;
	}

	// 一時停止: バトルの時間を止めて、ポーズページを重ねて開く(戻るボタンで再開)
	private void OnPauseButtonClicked()
	{
		if (!TutorialManager.CanPauseBattle()) return;
		Singleton<TimeManager>.Instance.Stop();
		Singleton<PageSwitchManager>.Instance.SwitchPage("battle_scene_pages/battle_pause_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
	}

	private void Update()
	{
		// Does nothing until a distance counter exists and ShowSpModeCount has made the label
		// visible; the distance is truncated, e.g. 123.9 shows 123.
		if (context.spDisCounter == null || !spModeCountLabel.gameObject.activeSelf) return;
		spModeCountLabel.text = ((int)context.spDisCounter.GetVirtualDistance()).ToString();
	}

	// 味方ユニットが出るたびに次のサムネイルを割り当てる
	private void OnAddUnit(BattleUnitBase unit)
	{
		var battleUnit = unit as BattleUnit;
		if (battleUnit == null || unit.unitContext.parameter.type != UnitType.Player) return;
		// Skips units that already have a thumbnail, and stops assigning once every slot is used.
		if (unit.unitContext.thumbnail != null || _thumbnailCount >= thumbnails.Length) return;
		var thumbnail = thumbnails[_thumbnailCount++];
		thumbnail.gameObject.SetActive(true);
		thumbnail.Init(battleUnit);
	}

	private void OnChangeComboCount()
	{
		// At zero combo the counter is hidden, but its text is still set.
		comboCounter.gameObject.SetActive(context.comboCount > 0);
		comboCounter.text = context.comboCount.ToString();
	}

	private void OnChangeRewardItemCount()
	{
		rewardItemCountLabel.text = context.rewardItemCount.ToString();
	}

	// 最終ウェーブ以外を勝ったら、間をおいて次のウェーブへ
	private void OnFinishWave(bool isWin)
	{
		// With waveCount 3, a waveNumber of 3 or more starts no interval, while 2 does; lost or
		// retired battles never start one.
		if (!isWin || context.isRetired || context.startData == null || context.waveNumber >= context.startData.waveCount) return;
		StartCoroutine(WaveInterval());
	}

	// ボス登場演出の間はフィーバー時間を止める(登場AIの終了で解除)
	private void OnStartBossAppearUIEffect()
	{
		context.isBossAppearAnimationPlaying = true;
	}

	private IEnumerator WaveInterval()
	{
		yield return new WaitForSeconds(waveIntervalTime);
		context.NoticeFinishWaveInterval();
	}

	public void ShowFeverModeCount(bool show)
	{
		feverModeCountLabel.gameObject.SetActive(show);
	}

	public void SetFeverModeCount(int count)
	{
		feverModeCountLabel.text = count.ToString();
	}

	public void ShowSpModeCount()
	{
		spModeCountLabel.gameObject.SetActive(true);
	}

	public void ShowBreakCutin()
	{
		breakCutin.SetActive(true);
	}

	public void HideBreakCutin()
	{
		breakCutin.SetActive(false);
	}

	// タッチ操作

	private static void SetEnableTouch(BattleThumbnail thumbnail, bool enable)
	{
		// Both handlers are cleared on every change, so an enabled thumbnail reacts to nothing
		// until a handler is set again.
		thumbnail.OnClickHandler = null;
		thumbnail.OnSwipeUpHander = null;
		thumbnail.collider.enabled = enable;
	}

	/// <summary>
	/// Also turns off the pause button; only EnableInBattleButtons turns it back on.
	/// </summary>
	public void DisableTouch()
	{
		foreach (var thumbnail in thumbnails) SetEnableTouch(thumbnail, false);
		PauseButton.collider.enabled = false;
	}

	public void EnableThumbnailAll()
	{
		foreach (var thumbnail in thumbnails) SetEnableTouch(thumbnail, true);
	}

	public void EnableInBattleButtons()
	{
		PauseButton.collider.enabled = true;
	}

	public void EnableThumbnailOnlyClick(BattleUnit unit, Action onClick)
	{
		// DisableTouch runs first, so afterwards only this unit's thumbnail responds, only to
		// clicks, and the pause button stays off.
		DisableTouch();
		var thumbnail = unit.unitContext.thumbnail;
		SetEnableTouch(thumbnail, true);
		thumbnail.OnClickHandler = onClick;
	}

	public void EnableThumbnailOnlySwipeUp(BattleUnit unit, Action onSwipeUp)
	{
		// Same as the click variant, but the single thumbnail responds only to an upward swipe.
		DisableTouch();
		var thumbnail = unit.unitContext.thumbnail;
		SetEnableTouch(thumbnail, true);
		thumbnail.OnSwipeUpHander = onSwipeUp;
	}
}
