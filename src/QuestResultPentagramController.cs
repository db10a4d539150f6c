/*
 * Shows how the leader unit's pentagram attribute gained experience in the quest result, beside
 * the other attributes' levels and bars. Start reads the PentagramEffectModel from the
 * BattleEffectModel. It fills each non-leader attribute at once and sets the leader's label and
 * bar to their before-quest values. OnFinishOpenAnimation starts an iTween value animation of the
 * leader bar. OnCompleteExp then chains one run per gained level, raising the level label and
 * revealing level-up effects, until the after level is reached. _isPlayingAnimation gates the
 * callbacks: a click while it is true ends everything through ForceFinishAnimation, and a later
 * click leaves the step.
 */
using UnityEngine;
using System.Collections;

public class QuestResultPentagramController : QuestResultStepController
{
	public UITweener panelTween;
	public UILabel contentLabel;
	public UILabel contentLabel2;
	/// <summary>
	/// Indexed by attribute number minus one, so attribute 1 uses element 0. The slider, LVup and
	/// LVupElement arrays are indexed the same way.
	/// </summary>
	public UILabel[] attributeLevelLabel;
	public UISlider[] attributeExpSlider;
	public GameObject[] LVup;
	public GameObject[] LVupElement;
	public GameObject QuickSkip;

	/// <summary>
	/// Delay in seconds between the level-up reveals in DelayActivateObject.
	/// </summary>
	public float animIntervalSec = 1.0f;
	
	private PentagramEffectModel _pentagramEffect;
	private PentagramAttributeModel _leaderAttribute;
	private int _leaderAttributeIndex;
	
	/// <summary>
	/// Level shown on the leader's label during the animation. It starts at beforeAttributeLevel
	/// and counts up one per completed run.
	/// </summary>
	private int _currentAttributeLevel;
	private bool _isPlayingAnimation;

	private void Awake()
	{
		if(QuickSkip != null)
		{
			RegistUIButton(QuickSkip, "OnQuickSkipClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
	}

	/// <summary>
	/// Stops sound, sets the result page's quick-skip state, which the IsSkip of the later steps
	/// here checks, and leaves the step.
	/// </summary>
	public void OnQuickSkipClicked()
	{
		Singleton<SoundManager>.Instance.StopSE();
		resultPageController.SendMessage("SetQuickSkipState", true, SendMessageOptions.DontRequireReceiver);
		GoNext.Invoke();
	}

	private void Start()
	{
		BattleEffectModel effectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
		_pentagramEffect = effectModel.pentagramEffect;

		contentLabel.text = string.Empty;
		contentLabel2.text = string.Empty;
		SetContentExp();
		SetContentLevel();
		
		foreach(PentagramAttributeModel attribute in _pentagramEffect.pentagramAttribute)
		{
			// An attribute outside 1 to 5 ends the loop and the rest of Start, so the leader's
			// label, bar and animation flag are not set.
			if(attribute.attribute < 1 || attribute.attribute > 5)
				return;
			
			if(attribute.attribute == _pentagramEffect.leaderUnitAttribute)
			{
				_leaderAttribute = attribute;
			}
			
			else
			{
				attributeLevelLabel[attribute.attribute-1].text = "" + attribute.attributeLevel;
				
				// A negative exp or next exp means the attribute is maxed and the bar is filled.
				// Otherwise the bar is exp over the level total, so 30 exp with 70 to go gives
				// 0.3.
				if(attribute.attributeExp < 0 || attribute.attributeNextExp < 0)
				{
					attributeExpSlider[attribute.attribute-1].value = 1.0f;
				}
				else
				{
					attributeExpSlider[attribute.attribute-1].value = (float)attribute.attributeExp / (attribute.attributeExp + attribute.attributeNextExp);
				}
			}
		}

		// The leader starts at its before-quest level and ratio, so the animation can run from
		// there.
		_leaderAttributeIndex = _pentagramEffect.leaderUnitAttribute - 1;
		_currentAttributeLevel = _pentagramEffect.beforeAttributeLevel;
		
		attributeLevelLabel[_leaderAttributeIndex].text = "" + _currentAttributeLevel;
		if(_leaderAttribute.attributeExp < 0 || _leaderAttribute.attributeNextExp < 0)
		{
			attributeExpSlider[_leaderAttributeIndex].value = 1.0f;
		}
		else
		{
			attributeExpSlider[_leaderAttributeIndex].value = 
				(float)_pentagramEffect.beforeAttributeExp / (_pentagramEffect.beforeAttributeExp + _pentagramEffect.beforeAttributeNextExp);			
		}

		_isPlayingAnimation = true;
	}

	//Content
	private void SetContentExp()
	{
		// Writes the gained-exp message only when some exp was gained.
		if(_pentagramEffect.gainAttributeExp <= 0)
			return;
		
		string attribute = GetAttributeString((UnitBattleAttribute)_pentagramEffect.leaderUnitAttribute);
		contentLabel.text += string.Format("リーダーユニットの属性経験値{0}{1}属性経験値が{2}UP！{0}{0}", 
		                                   System.Environment.NewLine, attribute, _pentagramEffect.gainAttributeExp);
	}
	
	private void SetContentLevel()
	{
	}	
	
	/// <summary>
	/// Maps the attribute enum to label text; any other value gives an empty string.
	/// </summary>
	private string GetAttributeString(UnitBattleAttribute a)
	{
		string attribute = string.Empty;
		switch(a)
		{
		case UnitBattleAttribute.Fire:
			attribute = "火・焔";
			break;
		case UnitBattleAttribute.Water:
			attribute = "水・零";
			break;
		case UnitBattleAttribute.Wind:
			attribute = "風・嵐";
			break;
		case UnitBattleAttribute.Light:
			attribute = "光・天";
			break;
		case UnitBattleAttribute.Darkness:
			attribute = "闇・獄";
			break;
		}
		return attribute;
	}
	
	public override bool IsSkip()
	{
		// Skipped after a quick skip, or while TutorialManager does not allow the pentagram.
		if (resultPageController.GetQuickSkipState())
			return true;

        return !TutorialManager.CanOpenPentagram();
	}
	
	public override void OnClick()
	{
		// The first click finishes the animation; the next one blocks input and leaves the step.
		if(_isPlayingAnimation)
		{
			ForceFinishAnimation();
		}
		else
		{
			resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			GoNext.Invoke();
		}
	}
	
	
	/// <summary>
	/// Called when the opening panel animation ends. A maxed leader attribute has nothing to
	/// animate, so input just opens. If the level rose, the first run fills the bar to 1; otherwise
	/// it runs from the before ratio to the after ratio.
	/// </summary>
	public void OnFinishOpenAnimation()
	{
		if(_leaderAttribute.attributeExp < 0 || _leaderAttribute.attributeNextExp < 0)
		{
			_isPlayingAnimation = false;
            resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask =
                1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
			return;
		}
		
		if(!_isPlayingAnimation)
			return;
		
		if(_pentagramEffect.beforeAttributeLevel < _leaderAttribute.attributeLevel)
		{
			StartExpAnimation((float)(_pentagramEffect.beforeAttributeExp / ((float)_pentagramEffect.beforeAttributeExp + (float)_pentagramEffect.beforeAttributeNextExp)) , 1.0f);
		}
		else
		{
			StartExpAnimation((float)(_pentagramEffect.beforeAttributeExp / ((float)_pentagramEffect.beforeAttributeExp + (float)_pentagramEffect.beforeAttributeNextExp)) , (float)(_leaderAttribute.attributeExp / ((float)_leaderAttribute.attributeExp + (float)_leaderAttribute.attributeNextExp)));
		}
	}
	
	
	#region Exp Animation
	private void StartExpAnimation(float from, float to)
	{
		if(!_isPlayingAnimation)
			return;
		
		// A fixed tween name lets each new run stop the previous one. The value moves from from to
		// to over one second, calling OnUpdateExp each frame and OnCompleteExp at the end by name
		// on this GameObject.
		const string name = "pentagramExpAnimation";
		iTween.StopByName(name);
		
		Hashtable ht = new Hashtable();
		ht["name"] = name;
		ht["from"] = from;
		ht["to"] = to;
		ht["time"] = 1.0f;
		ht["onupdate"] = "OnUpdateExp";
		ht["oncomplete"] = "OnCompleteExp";
		iTween.ValueTo(this.gameObject, ht);
	}
	
	
	private void OnUpdateExp(float value)
	{
		if(!_isPlayingAnimation)
			return;
		
		attributeExpSlider[_leaderAttributeIndex].value = value;
	}
	
	
	private void OnCompleteExp()
	{
		if(!_isPlayingAnimation)
			return;
		
		// Example with before level 3 and after level 5: run one fills the bar at 3; label 4 runs
		// 0 to 1; label 5 runs 0 to the final ratio; the next completion sets the exact ratio and
		// opens input.
		if(_currentAttributeLevel == _leaderAttribute.attributeLevel)
		{
			attributeExpSlider[_leaderAttributeIndex].value = (float)_leaderAttribute.attributeExp / (_leaderAttribute.attributeExp + _leaderAttribute.attributeNextExp);
			
			_isPlayingAnimation = false;
			resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
		}
		else
		{
			_currentAttributeLevel += 1;
			attributeLevelLabel[_leaderAttributeIndex].text = "" + _currentAttributeLevel;
			
			if(_currentAttributeLevel < _leaderAttribute.attributeLevel)
			{
				StartExpAnimation(0.0f, 1.0f );
			}
			else
			{
				StartExpAnimation(0.0f, (float)_leaderAttribute.attributeExp / (_leaderAttribute.attributeExp + _leaderAttribute.attributeNextExp));
			}

            // Started by name once per level gained, so the reveal coroutine may run several
            // times.
            StartCoroutine("DelayActivateObject");
		}
	}
    #endregion Exp Animation
    #region Delay Activate Object
    /// <summary>
    /// Shows the level-up element, then after animIntervalSec the LVup marker. After another
    /// interval it appends the level-up and AP message to contentLabel2 and enables it.
    /// </summary>
    private IEnumerator DelayActivateObject()
    {
        string attribute = GetAttributeString((UnitBattleAttribute)_pentagramEffect.leaderUnitAttribute);

        LVupElement[_pentagramEffect.leaderUnitAttribute - 1].SetActive(true);
        yield return new WaitForSeconds(this.animIntervalSec);
        LVup[_pentagramEffect.leaderUnitAttribute - 1].SetActive(true);
        yield return new WaitForSeconds(this.animIntervalSec);
        contentLabel2.text += string.Format("{0}属性レベルUP！{1}{2}APを獲得！", attribute, System.Environment.NewLine, _pentagramEffect.gainAp);
        contentLabel2.enabled = true;
    }
    #endregion Delay Activate Object

	private void ForceFinishAnimation()
	{
		// Jumps the panel tween to its end and stops every iTween on this object. Clearing the
		// flag makes any pending exp callback return early.
		panelTween.enabled = false;
		panelTween.Sample(1.0f, true);
		iTween.Stop(this.gameObject);
		_isPlayingAnimation = false;
        resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;

		// A maxed leader attribute keeps its bar; otherwise the bar and label jump to the after
		// values.
		if(_leaderAttribute.attributeExp < 0 || _leaderAttribute.attributeNextExp < 0)
			return;

		attributeExpSlider[_leaderAttributeIndex].value = (float)_leaderAttribute.attributeExp / (_leaderAttribute.attributeExp + _leaderAttribute.attributeNextExp);
		attributeLevelLabel[_leaderAttributeIndex].text = "" + _leaderAttribute.attributeLevel;
	}
}
