/*
 * Runs the animated score tally on the quest result panel, reading combo, clear time, bonuses,
 * total and rank from BattleEffectModel. After the open animation, a chain of steps counts each
 * value up with iTween. Each completion callback starts the next step, and a step whose value is
 * zero or whose flag is false is skipped, until the icon stamps and the rank reveal finish.
 * _isPlayingAnimation is shared by every step: while it is true a click calls ForceFinishAnimation
 * to write all final values at once, and once it is false every pending callback returns early.
 * The icon stamps pause the chain until their OnFinish method is called.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Score panel.
/// </summary>
public class QuestResultScoreController : QuestResultStepController
{
    /// <summary>
    /// Opening panel tween; ForceFinishAnimation disables it and samples it at its end so the panel
    /// appears fully opened.
    /// </summary>
    public UITweener panelTween;
    public UILabel comboLabel;
    public UILabel clearTimeLabel;
    public UILabel clearBonusLabel;
    public UILabel comboBonusLabel;
    public UILabel noInjuredBonusLabel;
    public UILabel ougiFinishBonusLabel;
    public UILabel timeBonusLabel;
    public UILabel totalScoreLabel;
	/// <summary>
	/// Seconds that each count-up tween takes.
	/// </summary>
	public float incrementDuration = 0.5f;

    public GameObject noInjuredOnSprite;
    public GameObject noInjuredOffSprite;

    public GameObject ougiFinishOnSprite;
    public GameObject ougiFinishOffSprite;

    public GameObject rankYetSprite;
    public UISprite rankSprite;
    public UISprite expMultipleSprite;

    public Animation shakePanelAnimation;

    public GameObject QuickSkip;                // クイックスキップボタン

    BattleEffectModel _effectModel;

    string _comboFormat;
    string _clearTimeFormat;

    /// <summary>
    /// Running total of committed bonuses; each update callback shows this plus the in-flight
    /// partial value, and each completion callback adds the full bonus to it.
    /// </summary>
    long _totalScore;

    /// <summary>
    /// True from Start until the rank animation finishes or the animation is forced to finish;
    /// every chain step and callback checks it first, and OnClick uses it to choose between
    /// finishing early and moving on.
    /// </summary>
    bool _isPlayingAnimation;

	/// <summary>
	/// Maps combo thresholds to achievement ids; unLockAchivment walks them in the listed order and
	/// depends on that order being ascending.
	/// </summary>
	Dictionary<int, String> achivementsIds = new Dictionary<int, String>(){
		{50,  "ACHIEVEMENT_ID_COMBO_50"},
		{100, "ACHIEVEMENT_ID_COMBO_100"},
		{200, "ACHIEVEMENT_ID_COMBO_200"},
		{300, "ACHIEVEMENT_ID_COMBO_300"},
		{400, "ACHIEVEMENT_ID_COMBO_400"},
		{500, "ACHIEVEMENT_ID_COMBO_500"},
		{600, "ACHIEVEMENT_ID_COMBO_600"},
		{700, "ACHIEVEMENT_ID_COMBO_700"},
		{800, "ACHIEVEMENT_ID_COMBO_800"},
		{900, "ACHIEVEMENT_ID_COMBO_900"},
		{1000, "ACHIEVEMENT_ID_COMBO_1000"}
	};

    void Awake()
    {
        // When a quick-skip button is assigned, it is registered for its click trigger with the
        // name of OnQuickSkipClicked.
        if(QuickSkip != null) RegistUIButton(QuickSkip, "OnQuickSkipClicked", UIButtonMessage.Trigger.OnClick);
    }

    // クイックスキップクリック
    public void OnQuickSkipClicked()
    {
		// Stops the count sound so it does not keep playing into the next step.
		Singleton<SoundManager>.Instance.StopSE();
        // DontRequireReceiver keeps this from raising an error if the page controller has no
        // SetQuickSkipState receiver.
        resultPageController.SendMessage("SetQuickSkipState", true, SendMessageOptions.DontRequireReceiver);
        GoNext();
    }

    void Start()
    {
        _effectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();

        // The field width is the digit count of the final combo, so the number stays right-aligned
        // while counting; with combo 123 the width is 3 and the initial 0 is shown as two spaces
        // then 0.
        _comboFormat = "最大コンボ数 [ffd11b]{0, " + _effectModel.combo.ToString().Length + "}[-]回";
        comboLabel.text = String.Format(_comboFormat, "0");

        // Minutes are padded to three digits and seconds and hundredths to two; 90.5 seconds shows
        // as 001:30.50 through CalcUpdateClearTime.
        _clearTimeFormat = "クリアタイム [ffd11b]{0:D3}:{1:D2}.{2:D2}[-]";
		clearTimeLabel.text = String.Format(_clearTimeFormat, 0, 0, 0);
        
        clearBonusLabel.text = "0";
        comboBonusLabel.text = "0";
        noInjuredBonusLabel.text = "0";
        ougiFinishBonusLabel.text = "0";
        timeBonusLabel.text = "0";
        totalScoreLabel.text = "0";

        noInjuredOnSprite.SetActive(false);
        noInjuredOffSprite.SetActive(true);

        ougiFinishOnSprite.SetActive(false);
        ougiFinishOffSprite.SetActive(true);

        rankYetSprite.SetActive(true);
        rankSprite.gameObject.SetActive(false);
        expMultipleSprite.gameObject.SetActive(false);

        _totalScore = 0;

        // Arming the flag here means a click made before the open animation ends still forces the
        // final display.
        _isPlayingAnimation = true;
		// Achievements are unlocked from the final combo immediately, independent of the
		// animation.
		unLockAchivment(_effectModel.combo);
    }

    public override bool IsSkip()
    {
		// The panel is skipped when quick skip is set, or for QUEST, ARENA and RAID_BOSS battles;
		// other battle types show it.
		if (resultPageController.GetQuickSkipState()) return true;

		BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
		
		bool isSkip = false;
		
		switch (battleSelectedModel.battleType)
		{
		case BattleType.QUEST:           //quest
		case BattleType.ARENA:    //arena
		case BattleType.RAID_BOSS:    //RAIDBOSS
			isSkip=true;
			break;
		default:
			break;
		}
		return isSkip;
    }

    public override void OnClick()
    {
        // ForceFinish animation
        if (_isPlayingAnimation) ForceFinishAnimation();
        else
        {
            // prevent click 2 times
			resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
            GoNext();
        }
    }

    /// <summary>
    /// Entry point of the count-up chain, called once the panel's open animation has played; does
    /// nothing if the animation was already forced to finish.
    /// </summary>
    public void OnFinishOpenAnimation()
    {
        if (!_isPlayingAnimation) return;

        StartComboIncrement();
    }

    void StartComboIncrement()
    {
        if (!_isPlayingAnimation) return;

        // A zero combo skips its tween so the chain still advances to the clear time.
        if (_effectModel.combo == 0)
        {
            StartClearTimeIncrement();
            return;
        }

		// iTween passes each interpolated value to the onupdate method and calls oncomplete at the
		// end, which starts the next step.
		Hashtable iTweenParams = new Hashtable()
		{
			{ "name",       "comboIncrement" },
			{ "from",       0f },
			{ "to",         (float)_effectModel.combo },
			{ "time",       incrementDuration },
			{ "onupdate",   "OnUpdateComboLabel" },
			{ "oncomplete", "OnCompleteComboIncrement" }
		};
		
		iTween.ValueTo(gameObject, iTweenParams);

		AudioClip clip = Singleton<SoundManager>.Instance.GetSE("count01");
		Singleton<SoundManager>.Instance.PlaySE(clip, 1f, false, true);
    }

    void OnUpdateComboLabel(int value)
    {
        if (!_isPlayingAnimation) return;

        comboLabel.text = String.Format(_comboFormat, value);
    }

    void OnCompleteComboIncrement()
    {
        if (!_isPlayingAnimation) return;

        // Writes the exact final value, since the last update may fall short of it.
        comboLabel.text = String.Format(_comboFormat, _effectModel.combo);

        StartClearTimeIncrement();
    }

    void StartClearTimeIncrement()
    {
        if (!_isPlayingAnimation) return;

        if (_effectModel.clearTime == 0)
        {
            StartComboBonusIncrement();
            return;
        }

		Hashtable iTweenParams = new Hashtable()
		{
			{ "name",       "clearTimeIncrement" },
			{ "from",       0f },
			{ "to",         _effectModel.clearTime },
			{ "time",       incrementDuration },
			{ "onupdate",   "OnUpdateClearTimeLabel" },
			{ "oncomplete", "OnCompleteClearTimeIncrement" }
		};
		
		iTween.ValueTo(gameObject, iTweenParams);

		AudioClip clip = Singleton<SoundManager>.Instance.GetSE("count01");
		Singleton<SoundManager>.Instance.PlaySE(clip, 1f, false, true);
    }

    void OnUpdateClearTimeLabel(double value)
    {
        if (!_isPlayingAnimation) return;

        CalcUpdateClearTime(value);
    }

    void OnCompleteClearTimeIncrement()
    {
        if (!_isPlayingAnimation) return;

        CalcUpdateClearTime(_effectModel.clearTime);

        StartComboBonusIncrement();
    }
    
    /// <summary>
    /// Splits seconds into whole minutes, seconds and hundredths: 90.5 gives pureValue 90, minutes
    /// 1, seconds 30 and hundredths floor(9050 - 9000) = 50.
    /// </summary>
    void CalcUpdateClearTime(double value)
    {
        int pureValue = (int)System.Math.Floor(value);
        
        int minutes = pureValue / 60;
        int seconds = pureValue % 60;
        
        int remainValue = (int)System.Math.Floor(value * 100f - pureValue * 100);
        
        clearTimeLabel.text = String.Format(_clearTimeFormat, minutes, seconds, remainValue);
    }

    void StartComboBonusIncrement()
    {
        if (!_isPlayingAnimation) return;

        // The clear bonus is banked first; the bonuses below count up on top of it.
        _totalScore += _effectModel.basicScore;
        clearBonusLabel.text = _effectModel.basicScore.ToString();
        totalScoreLabel.text = _totalScore.ToString();

        // With no combo bonus the chain goes straight to the finish bonus step, with the clear
        // bonus already added.
        if (_effectModel.comboScore == 0)
        {
            StartOugiFinishBonusIncrement();
            return;
        }

		Hashtable iTweenParams = new Hashtable()
		{
			{ "name",       "ComboBonusIncrement" },
			{ "from",       0d },
			{ "to",         (double)_effectModel.comboScore },
			{ "time",       incrementDuration },
			{ "onupdate",   "OnUpdateComboBonusLabel" },
			{ "oncomplete", "OnCompleteComboBonusIncrement" }
		};
		
		iTween.ValueTo(gameObject, iTweenParams);
    }

    void OnUpdateComboBonusLabel(double v)
    {
        if (!_isPlayingAnimation) return;

        // Truncates the tweened double so the label shows whole points; the displayed total is the
        // committed total plus this partial value, so committed 1000 and partial 250.7 shows 1250.
        long value = (long)v;
        comboBonusLabel.text = value.ToString();
        totalScoreLabel.text = (_totalScore + value).ToString();
    }

    void OnCompleteComboBonusIncrement()
    {
        if (!_isPlayingAnimation) return;

        // Committing here keeps _totalScore equal to what the labels show before the next bonus
        // counts up from it.
        _totalScore += _effectModel.comboScore;
        comboBonusLabel.text = _effectModel.comboScore.ToString();
        totalScoreLabel.text = _totalScore.ToString();

        StartOugiFinishBonusIncrement();
    }

    void StartOugiFinishBonusIncrement()
    {
        if (!_isPlayingAnimation) return;

        if (_effectModel.esotericFinishedScore == 0)
        {
            // The count sound is stopped here when there is no finish bonus, and in the completion
            // callback otherwise.
            Singleton<SoundManager>.Instance.StopSE();
            StartNoInjuredBonusIncrement();
            return;
        }

		Hashtable iTweenParams = new Hashtable()
		{
			{ "name",       "OugiFinishBonusIncrement" },
			{ "from",       0d },
			{ "to",         (double)_effectModel.esotericFinishedScore },
			{ "time",       incrementDuration },
			{ "onupdate",   "OnUpdateOugiFinishBonusLabel" },
			{ "oncomplete", "OnCompleteOugiFinishBonusIncrement" }
		};
		
		iTween.ValueTo(gameObject, iTweenParams);
    }

    void OnUpdateOugiFinishBonusLabel(double v)
    {
        if (!_isPlayingAnimation) return;

        long value = (long)v;
        ougiFinishBonusLabel.text = value.ToString();
        totalScoreLabel.text = (_totalScore + value).ToString();
    }

    void OnCompleteOugiFinishBonusIncrement()
    {
        if (!_isPlayingAnimation) return;

        _totalScore += _effectModel.esotericFinishedScore;
        ougiFinishBonusLabel.text = _effectModel.esotericFinishedScore.ToString();
        totalScoreLabel.text = _effectModel.score.ToString();
        
        Singleton<SoundManager>.Instance.StopSE();

        StartNoInjuredBonusIncrement();
    }

    void StartNoInjuredBonusIncrement()
    {
        if (!_isPlayingAnimation) return;

        if (_effectModel.noInjuryScore == 0)
        {
            StartTimeBonusIncrement();
            return;
        }

		Hashtable iTweenParams = new Hashtable()
		{
			{ "name",       "NoInjuredBonusIncrement" },
			{ "from",       0d },
			{ "to",         (double)_effectModel.noInjuryScore },
			{ "time",       incrementDuration },
			{ "onupdate",   "OnUpdateNoInjuredBonusLabel" },
			{ "oncomplete", "OnCompleteNoInjuredBonusIncrement" }
		};
		
		iTween.ValueTo(gameObject, iTweenParams);
    }

    void OnUpdateNoInjuredBonusLabel(double v)
    {
        if (!_isPlayingAnimation) return;

        long value = (long)v;
        noInjuredBonusLabel.text = value.ToString();
        totalScoreLabel.text = (_totalScore + value).ToString();
    }

    void OnCompleteNoInjuredBonusIncrement()
    {
        if (!_isPlayingAnimation) return;

        _totalScore += _effectModel.noInjuryScore;
        noInjuredBonusLabel.text = _effectModel.noInjuryScore.ToString();
        totalScoreLabel.text = _totalScore.ToString();

        StartTimeBonusIncrement();
    }

    void StartTimeBonusIncrement()
    {
        if (!_isPlayingAnimation) return;

        // With no time bonus the chain moves on to the icon stamps.
        if (_effectModel.clearTimeScore == 0)
        {
            StartNoInjureIconAnimation();
            return;
        }

		Hashtable iTweenParams = new Hashtable()
		{
			{ "name",       "TimeBonusIncrement" },
			{ "from",       0d },
			{ "to",         (double)_effectModel.clearTimeScore },
			{ "time",       incrementDuration },
			{ "onupdate",   "OnUpdateTimeBonusLabel" },
			{ "oncomplete", "OnCompleteTimeBonusIncrement" }
		};
		
		iTween.ValueTo(gameObject, iTweenParams);
    }

    void OnUpdateTimeBonusLabel(double v)
    {
        if (!_isPlayingAnimation) return;

        long value = (long)v;
        timeBonusLabel.text = value.ToString();
        totalScoreLabel.text = (_totalScore + value).ToString();
    }

    void OnCompleteTimeBonusIncrement()
    {
        if (!_isPlayingAnimation) return;

        _totalScore += _effectModel.clearTimeScore;
        timeBonusLabel.text = _effectModel.clearTimeScore.ToString();
        totalScoreLabel.text = _totalScore.ToString();

        StartNoInjureIconAnimation();
    }

    void StartNoInjureIconAnimation()
    {
        if (!_isPlayingAnimation) return;

        // Without the no-injury flag the stamp is skipped; with it the chain pauses here until
        // OnFinishNoInjureIconAnimation is called.
        if (!_effectModel.noInjury)
        {
            StartOugiFinishIconAnimation();
            return;
        }

        noInjuredOnSprite.SetActive(true);
        Singleton<SoundManager>.Instance.PlaySE("stamp01");
    }

    /// <summary>
    /// Resumes the chain after the no-injury stamp by hiding the unlit icon and starting the finish
    /// stamp step.
    /// </summary>
    public void OnFinishNoInjureIconAnimation()
    {
        if (!_isPlayingAnimation) return;

        noInjuredOffSprite.SetActive(false);

        StartOugiFinishIconAnimation();
    }

    void StartOugiFinishIconAnimation()
    {
        if (!_isPlayingAnimation) return;

        // Without the finish flag the chain goes to the rank; with it the chain pauses until
        // OnFinishOugiFinishIconAnimation is called.
        if (!_effectModel.isFinishedByEsoteric)
        {
            StartRankIconAnimation();
            return;
        }

        ougiFinishOnSprite.SetActive(true);
        Singleton<SoundManager>.Instance.PlaySE("stamp01");
    }

    public void OnFinishOugiFinishIconAnimation()
    {
        if (!_isPlayingAnimation) return;

        ougiFinishOffSprite.SetActive(false);

        StartRankIconAnimation();
    }

    void StartRankIconAnimation()
    {
        if (!_isPlayingAnimation) return;

        // Enables every tween on the placeholder rank sprite to start its reveal.
        foreach (var tween in rankYetSprite.GetComponents<UITweener>())
        {
            tween.enabled = true;
        }

        // The sprite name comes from the lowercased rank, so rank S uses icon_rank_s.
        rankSprite.spriteName = "icon_rank_" + _effectModel.scoreRank.ToLower();
        rankSprite.gameObject.SetActive(true);

        // The multiplier badge appears only above 1, and the bonus times ten names the sprite, so
        // 2 gives txt_x20.
        if (_effectModel.scoreRankBonus > 1)
        {
            expMultipleSprite.spriteName = "txt_x" + (_effectModel.scoreRankBonus * 10);
            expMultipleSprite.gameObject.SetActive(true);
        }

        // The rank stamp sound is delayed 0.7 seconds by a coroutine.
        StartCoroutine(PlaySELater("stamp02", 0.7f));
    }

	/// <summary>
	/// Waits delayTime seconds, then plays the named sound effect.
	/// </summary>
	IEnumerator PlaySELater(string name, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);		
		Singleton<SoundManager>.Instance.PlaySE(name);
	}

    /// <summary>
    /// スコア確定演出(点滅
    /// </summary>
    public void OnFinishRankIconAnimation()
    {
        // Ends the normal chain: hides the placeholder, plays the shake, clears the flag so the
        // next click moves on, and reopens popup and default layer input.
        rankYetSprite.SetActive(false);

        shakePanelAnimation.enabled = true;
        shakePanelAnimation.Play();

        _isPlayingAnimation = false;
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;


    }

    /// <summary>
    /// Jumps every element to its final state: stops the panel tween and all iTweens on this
    /// object, writes every label from the model, snaps the stamp and rank tweens to their end, and
    /// finishes with the same flag and input state as OnFinishRankIconAnimation.
    /// </summary>
    void ForceFinishAnimation()
    {
        panelTween.enabled = false;
        panelTween.Sample(1.0f, true);

        // Stopping the tweens halts their callbacks, and the flag cleared below makes any later
        // chain callback return early.
        iTween.Stop(gameObject);

        comboLabel.text = String.Format(_comboFormat, _effectModel.combo);

        CalcUpdateClearTime(_effectModel.clearTime);

        clearBonusLabel.text = _effectModel.basicScore.ToString();
        comboBonusLabel.text = _effectModel.comboScore.ToString();

        noInjuredBonusLabel.text = _effectModel.noInjuryScore.ToString();
        ougiFinishBonusLabel.text = _effectModel.esotericFinishedScore.ToString();
        timeBonusLabel.text = _effectModel.clearTimeScore.ToString();

        // The total comes from the model's score, not from the running sum.
        totalScoreLabel.text = _effectModel.score.ToString();


        if (_effectModel.noInjury)
        {
            foreach (var tween in noInjuredOnSprite.GetComponents<UITweener>())
            {
                tween.enabled = false;
                tween.Sample(1.0f, true);
            }

            noInjuredOnSprite.SetActive(true);
            noInjuredOffSprite.SetActive(false);
        }

        if (_effectModel.isFinishedByEsoteric)
        {
            foreach (var tween in ougiFinishOnSprite.GetComponents<UITweener>())
            {
                tween.enabled = false;
                tween.Sample(1.0f, true);
            }

            ougiFinishOffSprite.SetActive(false);
            ougiFinishOnSprite.SetActive(true);
        }

        rankSprite.spriteName = "icon_rank_" + _effectModel.scoreRank.ToLower();
        foreach (var tween in rankSprite.GetComponents<UITweener>())
        {
            tween.enabled = false;
            tween.Sample(1.0f, true);
        }
        rankYetSprite.SetActive(false);
        rankSprite.gameObject.SetActive(true);

        if (_effectModel.scoreRankBonus > 1)
        {
            expMultipleSprite.spriteName = "txt_x" + (_effectModel.scoreRankBonus * 10);
            expMultipleSprite.gameObject.SetActive(true);
        }

        // When finishing early, the shake animation is disabled instead of played.
        shakePanelAnimation.enabled = false;

        Singleton<SoundManager>.Instance.StopSE();

        _isPlayingAnimation = false;
        
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
    }
    
    /// <summary>
    /// Unlocks each achievement whose threshold is at most comboCnt and stops at the first larger
    /// key; combo 250 unlocks 50, 100 and 200 and stops at 300, and a combo under 50 unlocks none.
    /// </summary>
    public void unLockAchivment(int comboCnt){
		List<int> keys = new List<int>(achivementsIds.Keys);
		foreach (int key in keys) {
			if(comboCnt < key){
				break;
			}
			string id = string.Empty;
			// Each key comes from the dictionary itself, so this lookup finds its id.
			achivementsIds.TryGetValue(key, out id);
			GameManager.Instance.UnlockAchievement(id);
		}
	}
}
