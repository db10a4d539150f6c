/*
 * Plays a quest-result step that counts three numbers up one after another, then animates each
 * unit panel and plays unit win voices one at a time in random order. Start builds one panel per
 * unit effect entry with a positive master id and keeps the largest gain exp and boost exp across
 * entries. OnFinishOpenAnimation starts a callback chain: the enhance point count, then the unit
 * exp count, then the boost bonus count, then the unit animation and voice coroutines. Every step
 * checks _isPlayingAnimation, so a click that force-finishes the animation makes any pending
 * callbacks return early. A later click stops the voices and advances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestResultUnitExpController : QuestResultStepController {

	public UITweener panelTween;

	public UISprite rankSprite;
	public UISprite expMultipleSprite;
	public UILabel enhancePointLabel;
	public UILabel enhancePointMultipleLabel;
	public UILabel unitExpLabel;
	public UILabel unitExpMultipleLabel;
	public UILabel BoostBonusLabel;

	public UIGrid unitGrid;
	public GameObject unitPrefab;
	public GameObject QuickSkip;

	public float incrementDuration = 0.5f;

	/// <summary>
	/// Read once in Start and used again for the final values written by the count callbacks and by
	/// ForceFinishAnimation.
	/// </summary>
	private BattleEffectModel _effectModel;
	private List<QuestResultUnitController> _unitControllers = new List<QuestResultUnitController> ();

	/// <summary>
	/// Largest gain among all units, not a sum, because a single label shows it.
	/// </summary>
	private int _unitGainExp;
	private int _boostBonusExp;

	private bool _isPlayingAnimation = false;
	/// <summary>
	/// Counts the units whose panel animation has finished; compared with _unitControllers.Count in
	/// OnFinishUnitAnimation.
	/// </summary>
	private int _finishUnitAnimationCount = 0;

	private bool mustCheckIfVoiceIsPlaying = false;
	/// <summary>
	/// Holds indices into _unitControllers rather than controllers, so every voice call goes
	/// through that list.
	/// </summary>
	private List<int> randomVoiceList;
	/// <summary>
	/// Starts at -1 so that the first increment in StartNextUnitWinVoiceCoroutine selects entry 0.
	/// </summary>
	private int currentVoicePlayingIndex = -1;

	void Awake()
	{
		if (QuickSkip != null) {
			RegistUIButton(QuickSkip, "OnQuickSkipClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
	}

	public void OnQuickSkipClicked()
	{
		Singleton<SoundManager>.Instance.StopSE ();
		// DontRequireReceiver lets this call pass silently when no method of that name exists on
		// the page controller.
		resultPageController.SendMessage ("SetQuickSkipState", true, SendMessageOptions.DontRequireReceiver);
		GoNext.Invoke ();
	}

	// Use this for initialization
	void Start () {
		BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
		BattleDataModel battleDataModel = Singleton<DataBase>.Instance.GetModel<BattleDataModel> ();
		_effectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();

		// 評価
		if (battleSelectedModel.battleType == BattleType.Free) {
			rankSprite.gameObject.SetActive (false);
			expMultipleSprite.gameObject.SetActive (false);
		} else {
			// The rank letter is lowercased into the sprite name, so a rank "S" uses
			// "icon_rank_s".
			rankSprite.spriteName = "icon_rank_" + _effectModel.scoreRank.ToLower ();
			// 倍率
			if (_effectModel.scoreRankBonus > 1) {
				// The bonus is scaled by ten to pick the sprite; a bonus of 2 gives "txt_x20".
				expMultipleSprite.spriteName = "txt_x" + (_effectModel.scoreRankBonus * 10);
			} else {
				expMultipleSprite.gameObject.SetActive (false);
			}
		}

		// ポイント
		enhancePointLabel.text = "0";
		unitExpLabel.text = "0";
		BoostBonusLabel.text = "0";
		// The same check as in the rank branch, so in Free battles the multiplier labels still
		// appear while the multiplier sprite is hidden.
		if (_effectModel.scoreRankBonus > 1) {
			string str = "x" + _effectModel.scoreRankBonus;
			enhancePointMultipleLabel.text = str;
			unitExpMultipleLabel.text = str;
		} else {
			enhancePointMultipleLabel.gameObject.SetActive (false);
			unitExpMultipleLabel.gameObject.SetActive (false);
		}

		if (_effectModel.unitEffect != null) {
			// Clears any panels placed in the grid beforehand, so that the list indices match the
			// grid children.
			GameObjectUtility.ClearChildren(unitGrid.gameObject);
			_unitControllers = new List<QuestResultUnitController> ();
			foreach (var unit in _effectModel.unitEffect) {
				// Entries with no unit get no panel. They still count toward the exp maxima below.
				if (unit.unitMstId > 0) {
					GameObject obj = GameObjectUtility.AddChild(unitGrid.gameObject, unitPrefab);
					QuestResultUnitController ctrl = obj.GetComponent<QuestResultUnitController>();
					ctrl.Init(battleDataModel, unit);
					_unitControllers.Add (ctrl);
				}
			}
			unitGrid.Reposition ();
		}

		_unitGainExp = 0;
		_boostBonusExp = 0;
		if (_effectModel.unitEffect != null) {
			foreach (var unit in _effectModel.unitEffect) {
				_unitGainExp = Mathf.Max (_unitGainExp, unit.unitGainExp);
				_boostBonusExp = Mathf.Max (_boostBonusExp, unit.unitGainExpBoost);
			}
		}

		initRandomVoiceList ();

		// Setting this flag arms the guards in every step of the chain below.
		_isPlayingAnimation = true;
	}


	void Update() {
		if (mustCheckIfVoiceIsPlaying) {
			// Polls the voice that is playing now. The flag is cleared before the next one is
			// scheduled, so each finished voice starts at most one follow-up coroutine.
			bool isPlaying = _unitControllers [randomVoiceList [currentVoicePlayingIndex]].VoiceIsPlaying ();
			if (isPlaying == false) {
				mustCheckIfVoiceIsPlaying = false; 
				_unitControllers [randomVoiceList [currentVoicePlayingIndex]].StopWinVoice ();
				StartCoroutine ("StartNextUnitWinVoiceCoroutine");
			}
		}
	}

	public override void OnClick()
	{
		// 再生中は途中スキップ
		if (_isPlayingAnimation) {
			ForceFinishAnimation();
			return;
		}
			
		// Blocks all UI input before leaving the step, so no further click reaches this
		// controller.
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		StopCoroutine ("StartUnitWinVoiceCoroutine");
		StopCoroutine ("StartUnitAnimationCoroutine");
		StopAllWinVoice ();
		GoNext.Invoke ();
	}

	public override bool IsSkip()
	{
		// Quick skip, which is set by OnQuickSkipClicked, skips this step for any battle type.
		// Otherwise only the two story battle types skip it.
		if (resultPageController.GetQuickSkipState ()) {
			return true;
		}

		BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
		bool skip = false;
		switch (battleSelectedModel.battleType)
		{
		case BattleType.Story:
		case BattleType.Story2:
			skip = true;
			break;
		}
		return skip;
	}

	void initRandomVoiceList()
	{
		// Only non-empty unit panels get a voice slot, so empty panels are never asked to play or
		// stop a voice.
		randomVoiceList = new List<int> ();
		for (int i = 0; i < _unitControllers.Count; i++) {
			if (!_unitControllers [i].IsEmpty ()) {
				randomVoiceList.Add (i);
			}
		}
		Shuffle (randomVoiceList);
	}

	public void OnFinishOpenAnimation()
	{
		// 途中でスキップした場合
		if (!_isPlayingAnimation) {
			return;
		}

		StartEnhancePointIncrement ();
	}

	/*
	 * 開発ポイント
	 */

	void StartEnhancePointIncrement()
	{
		// 途中でスキップした場合
		if (!_isPlayingAnimation) {
			return;
		}

		// ゲインを加算しながら表示する
		Hashtable tweenArgs = new Hashtable ();
		tweenArgs["name"] = "enhancePointIncrement";
		tweenArgs["from"] = 0f;
		tweenArgs["to"] = (float)_effectModel.strengthenPoint;
		tweenArgs["time"] = incrementDuration;
		tweenArgs["onupdate"] = "OnUpdateEnhancePointLabel";
		tweenArgs["oncomplete"] = "OnCompleteEnhancePointIncrement";
		iTween.ValueTo (gameObject, tweenArgs);

		AudioClip clip = Singleton<SoundManager>.Instance.GetSE("count01");
		Singleton<SoundManager>.Instance.PlaySE(clip, 1f, false, true);
	}
	/// <summary>
	/// Receives the current tween value for each frame that the count-up runs.
	/// </summary>
	void OnUpdateEnhancePointLabel(int value)
	{
		// 途中でスキップした場合
		if (!_isPlayingAnimation) {
			return;
		}

		enhancePointLabel.text = value.ToString();
	}
	void OnCompleteEnhancePointIncrement()
	{
		// 途中でスキップした場合
		if (!_isPlayingAnimation) {
			return;
		}
			
		// Writes the exact target, so the label ends on the real value whatever the last tweened
		// value was.
		enhancePointLabel.text = _effectModel.strengthenPoint.ToString();

		// 次へ
		StartUnitExpIncrement ();
	}

	/*
	 * 育成経験値
	 */

	void StartUnitExpIncrement()
	{
		// 途中でスキップした場合
		if (!_isPlayingAnimation) {
			return;
		}

		Hashtable tweenArgs = new Hashtable ();
		tweenArgs["name"] = "unitExpIncrement";
		tweenArgs["from"] = 0f;
		tweenArgs["to"] = (float)_unitGainExp;
		tweenArgs["time"] = incrementDuration;
		tweenArgs["onupdate"] = "OnUpdateUnitExpLabel";
		tweenArgs["oncomplete"] = "OnCompleteUnitExpIncrement";
		iTween.ValueTo (gameObject, tweenArgs);
	}
	void OnUpdateUnitExpLabel(int value)
	{
		// 途中でスキップした場合
		if (!_isPlayingAnimation) {
			return;
		}

		unitExpLabel.text = value.ToString();
	}
	void OnCompleteUnitExpIncrement()
	{
		// 途中でスキップした場合
		if (!_isPlayingAnimation) {
			return;
		}

		unitExpLabel.text = _unitGainExp.ToString();
		// Stops the count sound that StartEnhancePointIncrement started, so that sound runs
		// through both of the first two count-ups.
		Singleton<SoundManager>.Instance.StopSE();

		// 次へ
		StartCoroutine("StartBoostBonusIncrement");

		// Turns input back on for the popup and default layers, so the player can click to skip
		// the remaining counts.
		resultPageController.NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_2DPOPUP  | 1 << Config.LAYER_DEFAULT;

	}

	void StartBoostBonusIncrement()
	{
		// 途中でスキップした場合
		if (!_isPlayingAnimation) {
			return;
		}

		Hashtable tweenArgs = new Hashtable ();
		tweenArgs["name"] = "boostBonusIncrement";
		tweenArgs["from"] = 0f;
		tweenArgs["to"] = (float)_boostBonusExp;
		tweenArgs["time"] = incrementDuration;
		tweenArgs["onupdate"] = "OnUpdateBoostBonusLabel";
		tweenArgs["oncomplete"] = "OnCompleteBoostBonusIncrement";
		iTween.ValueTo (gameObject, tweenArgs);
	}
	void OnUpdateBoostBonusLabel(int value)
	{
		// 途中でスキップした場合
		if (!_isPlayingAnimation) {
			return;
		}

		BoostBonusLabel.text = value.ToString();
	}
	void OnCompleteBoostBonusIncrement()
	{
		// 途中でスキップした場合
		if (!_isPlayingAnimation) {
			return;
		}

		BoostBonusLabel.text = _boostBonusExp.ToString();
		Singleton<SoundManager>.Instance.StopSE();

		// 次へ
		StartCoroutine("StartUnitAnimationCoroutine");
		StartCoroutine("StartNextUnitWinVoiceCoroutine");
		resultPageController.NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_2DPOPUP  | 1 << Config.LAYER_DEFAULT;
	}
		
	/*
	 * ユニット
	 */
	IEnumerator StartUnitAnimationCoroutine()
	{
		// 途中でスキップした場合
		if (!_isPlayingAnimation) {
			yield break;
		}

		// Starts each panel 0.1 seconds after the one before it and checks the flag again after
		// each wait, so a skip cancels the panels that have not started yet.
		foreach (QuestResultUnitController ctrl in _unitControllers) {
			yield return new WaitForSeconds (0.1f);

			// 途中でスキップした場合
			if (!_isPlayingAnimation) {
				break;
			}

			ctrl.StartAnimation (OnFinishUnitAnimation);
		}
	}

	void OnFinishUnitAnimation()
	{
		// ユニット分の演出が終わらない限りイベントを終了しない
		if (++_finishUnitAnimationCount < _unitControllers.Count) {
			return;
		}

		_isPlayingAnimation = false;
		resultPageController.NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_2DPOPUP  | 1 << Config.LAYER_DEFAULT;
	}

	/*
	 * ユーティリティ
	 */

	// 途中で演出をスキップ
	void ForceFinishAnimation()
	{
		// タイマーを止めてすぐに値が出るようにする
		panelTween.enabled = false;
		// Moves the panel tween straight to its end state so the panel shows as fully open.
		panelTween.Sample(1, true); 

		// Removes this object's value tweens, so their update and complete callbacks never fire
		// after the skip.
		iTween.Stop(gameObject);
		// コルーチンを止めてすぐに値が出るようにする
		StopCoroutine ("StartUnitAnimationCoroutine");

		enhancePointLabel.text = _effectModel.strengthenPoint.ToString();
		unitExpLabel.text = _unitGainExp.ToString();
		BoostBonusLabel.text = _boostBonusExp.ToString();
		foreach (QuestResultUnitController ctrl in _unitControllers) {
			ctrl.ForceFinishAnimation();
		}

		Singleton<SoundManager>.Instance.StopSE();
		
		// 終了時の動きは通常と同じになるのでフラグをここで切り替える
		_isPlayingAnimation = false;
		resultPageController.NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_2DPOPUP  | 1 << Config.LAYER_DEFAULT;
	}

	IEnumerator StartNextUnitWinVoiceCoroutine()
	{
		// Waits one second between the end of one voice and the start of the next.
		yield return new WaitForSeconds(1f);
		currentVoicePlayingIndex++;
		// After the last index no flag is set, so Update stops polling and the sequence ends.
		if (currentVoicePlayingIndex < randomVoiceList.Count) {
			_unitControllers [randomVoiceList [currentVoicePlayingIndex]].PlayWinVoice ();
			mustCheckIfVoiceIsPlaying = true;
		} 
	}

	void StopAllWinVoice()
	{
		for (int i = 0; i < randomVoiceList.Count; i++) {
			_unitControllers [randomVoiceList [i]].StopWinVoice ();
		}
	}

	private void Shuffle<T>(IList<T> list)  
	{  
		int n = list.Count;  
		System.Random rng = new System.Random();
		// Fisher–Yates shuffle. Each pass picks k in [0, n) and swaps it into slot n-1. For three
		// items, slot 2 is filled first from indices 0 to 2, then slot 1 from indices 0 to 1.
		while (n > 1) {  
			int k = rng.Next(0, n);  
			n--;  
			T value = list[k];  
			list[k] = list[n];  
			list[n] = value;  
		}  
	}
}
