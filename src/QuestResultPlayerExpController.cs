/*
 * Animates the player's experience bar and gold count in a quest result step. Start reads the
 * BattleEffectModel and shows the before-quest exp, or MAX when rankExp or nextExp is negative.
 * OnFinishOpenAnimation starts an iTween value run on the bar. OnCompleteExp then chains one more
 * run for a rank-up, or ends the exp part and starts the gold count, whose completion clears
 * _isPlayingAnimation. A click during animation forces the final values and starts WaitAndGoNext;
 * a later click calls GoNext.
 */
using UnityEngine;
using System.Collections;

public class QuestResultPlayerExpController : QuestResultStepController
{
	/// <summary>
	/// Seconds for each exp run and for the gold count.
	/// </summary>
	public float incrementDuration = 0.5f;
	
	public UITweener panelTween;
	public UILabel expLabel;
    public UILabel expPlusLabel;
	public UILabel goldLabel;
	public UISlider expSlider;
    public UILabel nextRankExpLabel;
	public UILabel maxLevel;
    public UILabel BoostBonusLabel;
	public GameObject QuickSkip;
	
	private BattleEffectModel _effectModel;
	/// <summary>
	/// Exp total of the rank currently shown, exp plus next exp. The bar ratio and labels are
	/// scaled by it.
	/// </summary>
	private int _maxExp;
	/// <summary>
	/// Rank the bar currently shows. It starts at the before level and is moved to the after level
	/// after a rank-up.
	/// </summary>
	private int _currentRank;
	private bool _isPlayingAnimation;

	private void Awake()
	{
		if(QuickSkip != null)
		{
			RegistUIButton(QuickSkip, "OnQuickSkipClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
	}
	
	public void OnQuickSkipClicked()
	{
		Singleton<SoundManager>.Instance.StopSE();
		resultPageController.SendMessage("SetQuickSkipState", true, SendMessageOptions.DontRequireReceiver);
		GoNext.Invoke();
	}

	private void Start()
	{
		_effectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
		_isPlayingAnimation = true;

		// A negative rankExp or nextExp means there is no exp to show, so the bar is full and the
		// labels are fixed.
		if(_effectModel.rankExp < 0 || _effectModel.nextExp < 0)
		{
			//is player max level?
			if (_effectModel.playerAfter.level == _effectModel.playerMaxLevel) 
                maxLevel.enabled = true;

			expLabel.text = "MAX";
            expPlusLabel.text = string.Empty;
            BoostBonusLabel.text = string.Empty;
            nextRankExpLabel.text = "0";
            expSlider.value = 1;
			
		}
		else
		{
			_maxExp = _effectModel.playerBefore.exp + _effectModel.playerBefore.nextExp;
			_currentRank = _effectModel.playerBefore.level;
			
			expLabel.text = _effectModel.playerBefore.exp.ToString();
            expPlusLabel.text = string.Format("+{0}", _effectModel.playerGainExp);
            BoostBonusLabel.text = string.Format("+{0}", _effectModel.playerGainExpBoost);
            nextRankExpLabel.text = _effectModel.playerBefore.nextExp.ToString();
            
            // 40 exp with 60 to go gives _maxExp 100 and a bar at 0.4.
            expSlider.value = (float)_effectModel.playerBefore.exp / (float)_maxExp;			
		}

		//is player max level?
        if (_effectModel.playerBefore.level == _effectModel.playerMaxLevel)
            maxLevel.enabled = true;

        // Gold starts at 0 and is later counted up to the earned gold.
        goldLabel.text = string.Format("{0}", 0);
	}
	
	public override void OnClick()
	{
		if(_isPlayingAnimation)
		{
			ForceFinishAnimation();
		}
		else
		{
			GoNext.Invoke();
		}
	}

	public override bool IsSkip()
	{
		if (resultPageController.GetQuickSkipState())
			return true;

		return false;
	}

	public void OnFinishOpenAnimation()
	{
		// In the MAX case only the gold count plays, with the count sound.
		if(_effectModel.rankExp < 0 || _effectModel.nextExp < 0)
		{
			AudioClip se = Singleton<SoundManager>.Instance.GetSE("count01");
			Singleton<SoundManager>.Instance.PlaySE(se, 1.0f, false, true);
			
			StartGoldIncrement(0f, _effectModel.gold);
			return;
		}
		
		if(!_isPlayingAnimation)
			return;
		
		// With a rank-up the first run fills the bar. Otherwise it runs from the before ratio to
		// the after ratio on the same total.
		if(_currentRank < _effectModel.playerAfter.level)
		{
			StartExpIncrement((float)_effectModel.playerBefore.exp / _maxExp, 1.0f);
		}
		else
		{
			StartExpIncrement((float)_effectModel.playerBefore.exp / _maxExp, (float)_effectModel.playerAfter.exp / _maxExp);
		}
	}


	#region Exp Animation
	private void StartExpIncrement(float from, float to)
	{
		if(!_isPlayingAnimation)
			return;
		
		const string name = "playerExpIncrement";
		iTween.StopByName(name);
		
		Hashtable ht = new Hashtable();
		ht["name"] = name;
		ht["from"] = from;
		ht["to"] = to;
		ht["time"] = incrementDuration;
		ht["onupdate"] = "OnUpdateExp";
		ht["oncomplete"] = "OnCompleteExp";
		
		iTween.ValueTo(this.gameObject, ht);

		// The count sound starts with each exp run. OnCompleteGold and ForceFinishAnimation stop
		// it.
		AudioClip se = Singleton<SoundManager>.Instance.GetSE("count01");
		Singleton<SoundManager>.Instance.PlaySE(se, 1.0f, false, true);
	}
	
	
	private void OnUpdateExp(float value)
	{
		if(!_isPlayingAnimation)
			return;
		
		expSlider.value = value;
		// Labels come from the ratio, so value 0.25 with _maxExp 200 shows 50 exp and 150 to next;
		// the int casts truncate.
		expLabel.text = ((int)(_maxExp * value)).ToString();
        nextRankExpLabel.text = ((int)(_maxExp * (1.0f - value))).ToString();
	}
	
	
	private void OnCompleteExp()
	{
		if(!_isPlayingAnimation)
			return;
		
		// After a rank-up, the total becomes the after rank's exp plus next exp and a second run
		// goes from 0 to the after ratio. Only one extra run is chained, whatever the number of
		// ranks gained.
		if(_currentRank == _effectModel.playerAfter.level)
		{
			if (_currentRank == _effectModel.playerMaxLevel)
                maxLevel.enabled = true;

			expSlider.value = (float)_effectModel.playerAfter.exp / _maxExp;
			expLabel.text = _effectModel.playerAfter.exp.ToString();
            nextRankExpLabel.text = _effectModel.playerAfter.nextExp.ToString();
			
			StartGoldIncrement(0f, _effectModel.gold);
		}
		else
		{
			_maxExp = _effectModel.playerAfter.exp + _effectModel.playerAfter.nextExp;
			_currentRank = _effectModel.playerAfter.level;
			
			StartExpIncrement(0f, (float)_effectModel.playerAfter.exp / (_maxExp) );
		}
	}
	#endregion
	
	
	private void ForceFinishAnimation()
	{
		panelTween.enabled = false;
		panelTween.Sample(1.0f, true);
		iTween.Stop(this.gameObject);
		_isPlayingAnimation = false;

        if (_effectModel.playerAfter.level == _effectModel.playerMaxLevel)
            maxLevel.enabled = true;

		goldLabel.text = _effectModel.gold.ToString();
		
		// Bar values are set only when exp is shown; the MAX case keeps its full bar.
		if(!(_effectModel.rankExp < 0 || _effectModel.nextExp < 0))
		{
			_maxExp = _effectModel.playerAfter.exp + _effectModel.playerAfter.nextExp;
			
			expSlider.value = (float)_effectModel.playerAfter.exp / _maxExp;
			expLabel.text = _effectModel.playerAfter.exp.ToString();
            nextRankExpLabel.text = _effectModel.playerAfter.nextExp.ToString();
		}

		Singleton<SoundManager>.Instance.StopSE();

		// Hands over to WaitAndGoNext with 0.5 seconds.
		StartCoroutine(WaitAndGoNext(0.5f));
	}
	
	
	#region Gold Animation
	private void StartGoldIncrement(float from, float to)
	{
		if(!_isPlayingAnimation)
			return;
		
		const string name = "playerGoldIncrement";
		iTween.StopByName(name);
		
		Hashtable ht = new Hashtable();
		ht["name"] = name;
		ht["from"] = from;
		ht["to"] = to;
		ht["time"] = incrementDuration;
		ht["onupdate"] = "OnUpdateGold";
		ht["oncomplete"] = "OnCompleteGold";
		
		iTween.ValueTo(this.gameObject, ht);
	}
	
	private void OnUpdateGold(float value)
	{
		if(!_isPlayingAnimation)
			return;
		
		goldLabel.text = ((int)value).ToString();
	}
	
	private void OnCompleteGold()
	{
		// Sound stops even when the flag is already false.
		Singleton<SoundManager>.Instance.StopSE();

		if(!_isPlayingAnimation)
			return;
		
		goldLabel.text = _effectModel.gold.ToString();
		
		_isPlayingAnimation = false;
	}
	#endregion
}
