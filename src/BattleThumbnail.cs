/*
 * Drives one battle unit's thumbnail: face, HP bar and number, skill-count gauges and label,
 * ultra-skill bar, attribute and job icons, the bad-status icon and the touch effects. OnInit
 * caches child components, draws the starting state through UpdateUI, registers itself on the unit
 * context and subscribes to the context's change events, so later values arrive through those
 * handlers. HP and ultra-skill changes are animated with named iTween value tweens that update the
 * _view fields. Update runs the tutorial hint state machine and times out the touch effect. Input
 * is blocked or allowed by toggling the collider, and a barrier or bad status can veto re-enabling
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleThumbnail : UnitBehaviour
{
    /// <summary>
    /// States for the tutorial operation hint: OFF never changes, ON shows the hint until the unit
    /// pauses or disappears, and RESUME waits for the pause to end.
    /// </summary>
    private enum NavigateState
    {
        OFF,
        ON,
        RESUME
    }

    private const string count10 = ":";

    private const string countInfinity = "∞";

    public UITexture faceIcon;

    public UISlider hpBar;

    public UILabel hpNum;

    public Transform NormalBar;

    public Transform DangerBar;

    /// <summary>
    /// Tracks whether the danger bar is red and pulsing, so UpdateHp switches it on only at the
    /// first low-HP update.
    /// </summary>
    private bool inDangerMode;

    public UISlider skillFirstCounter;

    public UISlider skillSecoundCounter;

    /// <summary>
    /// Gauge fill for each skill count. UpdateSkillCounter indexes it from 0 to 5, so it needs at
    /// least six entries.
    /// </summary>
    [Range(0f, 1f)]
    public float[] skillCounterValues;

    public UILabel skillCountLabel;

    public UISlider ultraSkillBar;

    public GameObject normalFrame;

    public GameObject friendFrame;

    public GameObject fullPowerEffect;

    public EffectLoader skillStaterEffectLoader;

    public GameObject touchEffect;

    public AttributeUI fireUI;

    public AttributeUI waterUI;

    public AttributeUI windUI;

    public AttributeUI lightUI;

    public AttributeUI darkUI;

    public GameObject jobLongUI;

    public GameObject jobShortUI;

    public GameObject jobMagicUI;

    public GameObject jobHealingUI;

    public InvisibleUIWidget invisibleDeathFilter;

    public InvisibleUIWidget invisibleUncontrollFilter;

    public GameObject badStatusIcon;

    public GameObject operationNavigate;

    private BattleThumbnail.NavigateState _navitageState;

    /// <summary>
    /// Fraction of initial HP below which the danger display turns on. With 0.25 and an initial HP
    /// of 1000, an HP of 249 is in danger and 250 is not.
    /// </summary>
    [Range(0f, 1f)]
    public float hpThreshold = 0.25f;

    public float hpTweenTime = 0.5f;

    public float ultraSkillBarTweenTime = 0.5f;

    /// <summary>
    /// Seconds the touch effect stays after a successful up-swipe before Update hides it.
    /// </summary>
    public float touchEffectDispTime = 0.3f;

    /// <summary>
    /// When set, this replaces the default skill invocation on click. OnSwipeUpHander likewise
    /// replaces the ultra-skill invocation on an up-swipe.
    /// </summary>
    public Action OnClickHandler;

    public Action OnSwipeUpHander;

    /// <summary>
    /// Currently displayed values. Tweens start from these, so an interrupted animation continues
    /// from what is on screen.
    /// </summary>
    private int _viewHp;

    private float _viewUltraSkillPower;

    private int _viewSkillCount;

    private AttributeUI _attributeUI;

    /// <summary>
    /// Time of the last successful ultra-skill swipe, used with touchEffectDispTime to time out the
    /// touch effect.
    /// </summary>
    private float _swipeStartTime;

    private bool _isLongPress;

    private bool _isForceShowTouchEffect;

    private InvisibleUIWidget _invisibleTouchEffect;

    private UISpriteAnimation _touchEffectAnimation;

    private UITweener _touchEffectTween;

    private UISprite _badStatusSprite;

    private InvisibleUIWidget _invisibleBadStatusIcon;

    private UITweener _badStatusIconTween;

    /// <summary>
    /// Text shown once the skill count reaches 10; UpdateSkillCounter uses the same literal.
    /// </summary>
    public string SkillCountMaxStr
    {
        get
        {
            return ":";
        }
    }

    protected override void OnInit()
    {
        // Components are cached first because UpdateUI below already uses _badStatusIconTween.
        _invisibleTouchEffect = touchEffect.GetComponent<InvisibleUIWidget>();
        _touchEffectAnimation = touchEffect.GetComponent<UISpriteAnimation>();
        _touchEffectTween = touchEffect.GetComponent<UITweener>();
        _badStatusSprite = badStatusIcon.GetComponent<UISprite>();
        _invisibleBadStatusIcon = badStatusIcon.GetComponent<InvisibleUIWidget>();
        _badStatusIconTween = badStatusIcon.GetComponent<UITweener>();
        // The first draw runs before the event subscriptions, so the first change event tweens
        // from the values UpdateUI recorded.
        UpdateUI();
        base.unitContext.thumbnail = this;
        base.unitContext.OnChangeHp += OnChangeHp;
        base.unitContext.OnChangeSkillCount += OnChangeSkillCount;
        base.unitContext.OnChangeUltraSkillPower += OnChangeUltraSkillPower;
        base.unitContext.OnStartBadStatus += OnStartBadStatus;
        base.unitContext.OnFinishBadStatus += OnFinishBadStatus;
        base.unitContext.OnStartInBarrier += OnStartInBarrier;
        base.unitContext.OnFinishInBarrier += OnFinishInBarrier;
        base.unitContext.OnChangeMode += OnChangeMode;
        // The operation hint and Update's navigation state machine start only in these tutorial
        // battles; otherwise the state stays OFF.
        if (TutorialManager.IsSecondBattle() || TutorialManager.IsThirdBattle() || TutorialManager.IsFourthBattle() || TutorialManager.IsFifthBattle() || TutorialManager.IsSixthBattle() || TutorialManager.IsStep22_23BattleStart())
        {
            operationNavigate.GetComponent<OperationNavigate>().Init(unit);
            operationNavigate.SetActive(true);
            _navitageState = BattleThumbnail.NavigateState.ON;
        }
    }

    private void UpdateUI()
    {
        BattleUnitParameter initialParameter = base.unitContext.initialParameter;
        BattleUnitRuntimeParameter parameter = base.unitContext.parameter;
        faceIcon.mainTexture = unit.uiParameter.normalFace;
        // Each Update call also stores its value as the displayed baseline that later tweens start
        // from.
        UpdateHp(parameter.hp);
        UpdateSkillCounter(parameter.skillCount);
        UpdateUltraSkillPower(parameter.ultraSkillPower);
        // Enemy uses the same frame as Friend, and any other type hides both frames.
        switch (initialParameter.friendType)
        {
            case FriendType.General:
                normalFrame.SetActive(true);
                friendFrame.SetActive(false);
                break;
            case FriendType.Friend:
                normalFrame.SetActive(false);
                friendFrame.SetActive(true);
                break;
            case FriendType.Enemy:
                normalFrame.SetActive(false);
                friendFrame.SetActive(true);
                break;
            default:
                normalFrame.SetActive(false);
                friendFrame.SetActive(false);
                break;
        }
        // Each base attribute and its Ex variant share one AttributeUI, whose icon, full-power
        // effect and skill starter prefab are used below.
        switch (initialParameter.attribute)
        {
            case UnitBattleAttribute.Fire:
            case UnitBattleAttribute.FireEx:
                _attributeUI = fireUI;
                break;
            case UnitBattleAttribute.Water:
            case UnitBattleAttribute.WaterEx:
                _attributeUI = waterUI;
                break;
            case UnitBattleAttribute.Wind:
            case UnitBattleAttribute.WindEx:
                _attributeUI = windUI;
                break;
            case UnitBattleAttribute.Light:
            case UnitBattleAttribute.LightEx:
                _attributeUI = lightUI;
                break;
            case UnitBattleAttribute.Dark:
            case UnitBattleAttribute.DarkEx:
                _attributeUI = darkUI;
                break;
        }
        _attributeUI.icon.SetActive(true);
        // The full-power effect is created from the attribute's prefab under fullPowerEffect. It
        // is shown only while ultra-skill power is at least 1, the same test
        // OnChangeUltraSkillPower uses.
        _attributeUI.fullPowerEffect = GameObjectUtility.AddChild(fullPowerEffect, _attributeUI.fullPowerEffectPrefab);
        _attributeUI.fullPowerEffect.SetActive(base.unitContext.parameter.ultraSkillPower >= 1f);
        switch (initialParameter.unitBattleType)
        {
            case UnitBattleType.Long:
                jobLongUI.SetActive(true);
                break;
            case UnitBattleType.Short:
                jobShortUI.SetActive(true);
                break;
            case UnitBattleType.Magic:
                jobMagicUI.SetActive(true);
                break;
            case UnitBattleType.Healing:
                jobHealingUI.SetActive(true);
                break;
        }
        // The skill starter loader gets the attribute's prefab and starts hidden;
        // UpdateSkillCounter calls Load on it when the count drops.
        skillStaterEffectLoader.effect = _attributeUI.skillStaterEffectPrefab;
        skillStaterEffectLoader.Init(base.context, unit);
        skillStaterEffectLoader.gameObject.SetActive(false);
        _badStatusIconTween.enabled = false;
    }

    private void Update()
    {
        // A unit that disappears turns the hint off for good. A paused unit only hides it until
        // the mode leaves Pause.
        switch (_navitageState)
        {
            case BattleThumbnail.NavigateState.ON:
                if (unit == null)
                {
                    _navitageState = BattleThumbnail.NavigateState.OFF;
                    operationNavigate.SetActive(false);
                }
                else if (unit.brain.mode == BattleUnitMode.Pause)
                {
                    _navitageState = BattleThumbnail.NavigateState.RESUME;
                    operationNavigate.SetActive(false);
                }
                break;
            case BattleThumbnail.NavigateState.RESUME:
                if (unit.brain.mode != BattleUnitMode.Pause)
                {
                    _navitageState = BattleThumbnail.NavigateState.ON;
                    operationNavigate.SetActive(true);
                }
                break;
        }
        // Hides the touch effect once no long press or forced display holds it and
        // touchEffectDispTime has passed since the last swipe. With a swipe at 10.0 s and a time
        // of 0.3 s, the first frame at 10.3 s or later hides it. A long press that ends more than
        // that long after the last swipe is hidden on the next frame.
        if (_invisibleTouchEffect.visible && !_isLongPress && !_isForceShowTouchEffect && !(Time.time < _swipeStartTime + touchEffectDispTime))
        {
            HideTouchEffect();
        }
    }

    private void OnClick()
    {
        if (OnClickHandler != null)
        {
            OnClickHandler();
        }
        else
        {
            unit.InvokeSkill();
        }
    }

    private void OnSwipe(List<SwipeTrigger.SwipeType> types)
    {
        // Only an upward swipe acts. The effect and its timer start only when the ultra skill was
        // actually invoked.
        if (types.Contains(SwipeTrigger.SwipeType.UP))
        {
            if (OnSwipeUpHander != null)
            {
                OnSwipeUpHander();
            }
            else if (unit.InvokeUltraSkill())
            {
                _swipeStartTime = Time.time;
                ShowTouchEffect();
            }
        }
    }

    private void OnLongPress(bool isStart)
    {
        // Ending the press only clears the flag and leaves the hiding to Update.
        _isLongPress = isStart;
        if (isStart && unit.CanInvokeUltraSkill())
        {
            ShowTouchEffect();
        }
    }

    private void OnChangeHp()
    {
        // The tween name includes the object name, so StopByName cancels this thumbnail's running
        // HP tween before a new one starts from the displayed value.
        string text = base.gameObject.name + ":updateHp";
        iTween.StopByName(text);
        Hashtable hashtable = new Hashtable();
        hashtable["name"] = text;
        hashtable["from"] = (float)_viewHp;
        hashtable["to"] = (float)base.unitContext.parameter.hp;
        hashtable["time"] = hpTweenTime;
        // iTween calls UpdateHp with interpolated values over hpTweenTime, then calls
        // OnCompleteHpTween at the end.
        hashtable["onupdate"] = "UpdateHp";
        hashtable["oncomplete"] = "OnCompleteHpTween";
        iTween.ValueTo(base.gameObject, hashtable);
    }

    private void UpdateHp(int hp)
    {
        _viewHp = hp;
        // Bar fill is current HP over initial HP. Zero HP clears the danger display instead of
        // turning it on, and below hpThreshold the number's colour tween runs on every update.
        float value = (float)hp / (float)base.unitContext.initialParameter.hp;
        hpBar.value = value;
        hpNum.text = _viewHp.ToString();
        if (value <= float.Epsilon)
        {
            hpNum.GetComponent<TweenColor>().enabled = false;
            hpNum.color = Color.white;
            SwitchDangerMode(false);
        }
        else if (value < hpThreshold)
        {
            hpNum.GetComponent<TweenColor>().enabled = true;
            if (!inDangerMode)
            {
                SwitchDangerMode(true);
            }
        }
        else
        {
            hpNum.GetComponent<TweenColor>().enabled = false;
            hpNum.color = Color.white;
            SwitchDangerMode(false);
        }
    }

    private void SwitchDangerMode(bool inDanger)
    {
        inDangerMode = inDanger;
        if (inDanger)
        {
            DangerBar.GetComponent<UISprite>().color = Color.red;
            DangerBar.GetComponent<TweenAlpha>().enabled = true;
        }
        else
        {
            DangerBar.GetComponent<UISprite>().color = Color.black;
            DangerBar.GetComponent<TweenAlpha>().enabled = false;
        }
    }

    private void OnCompleteHpTween()
    {
        // The death filter is decided only when the tween ends, from the final displayed HP.
        if (_viewHp == 0)
        {
            invisibleDeathFilter.Visible();
        }
        else
        {
            invisibleDeathFilter.Invisible();
        }
    }

    private void OnChangeSkillCount()
    {
        UpdateSkillCounter(base.unitContext.parameter.skillCount, base.unitContext.parameter.isInfinitySkillCount);
    }

    private void UpdateSkillCounter(int count, bool infinity = false)
    {
        if (infinity)
        {
            // An infinite count is drawn as 10, which puts both gauges at skillCounterValues[5]. A
            // count of 7 uses index 5 for the first gauge and index 2 for the second; a count of 3
            // uses index 3 and leaves the second gauge at index 0.
            count = 10;
        }
        if (count >= 5)
        {
            skillFirstCounter.value = skillCounterValues[5];
            skillSecoundCounter.value = skillCounterValues[count - 5];
        }
        else
        {
            skillFirstCounter.value = skillCounterValues[count];
            skillSecoundCounter.value = skillCounterValues[0];
        }
        if (infinity)
        {
            skillCountLabel.text = "∞";
        }
        else if (count >= 10)
        {
            skillCountLabel.text = ":";
        }
        else
        {
            skillCountLabel.text = count.ToString();
        }
        // A drop in count, such as from 3 to 2, plays the skill starter effect. The first draw
        // starts from 0 and never triggers it, while leaving infinity (stored as 10) for any lower
        // count does.
        if (_viewSkillCount > count)
        {
            skillStaterEffectLoader.Load(base.gameObject);
        }
        _viewSkillCount = count;
    }

    private void OnChangeUltraSkillPower()
    {
        string text = base.gameObject.name + ":updateUltraSkillPower";
        iTween.StopByName(text);
        Hashtable hashtable = new Hashtable();
        hashtable["name"] = text;
        hashtable["from"] = _viewUltraSkillPower;
        hashtable["to"] = base.unitContext.parameter.ultraSkillPower;
        hashtable["time"] = ultraSkillBarTweenTime;
        hashtable["onupdate"] = "UpdateUltraSkillPower";
        iTween.ValueTo(base.gameObject, hashtable);
        // The full-power effect switches at once from the target power, not at the end of the bar
        // tween.
        _attributeUI.fullPowerEffect.SetActive(base.unitContext.parameter.ultraSkillPower >= 1f);
    }

    private void UpdateUltraSkillPower(float power)
    {
        _viewUltraSkillPower = power;
        ultraSkillBar.value = power;
    }

    public bool IsOwner(BattleUnit unit)
    {
        // Reference comparison against the unit this thumbnail was built for.
        return this.unit == unit;
    }

    public void ForceShowTouchEffect()
    {
        // The flag stops Update from timing out the effect until HideTouchEffect clears it.
        _isForceShowTouchEffect = true;
        ShowTouchEffect();
    }

    private void ShowTouchEffect()
    {
        _invisibleTouchEffect.Visible();
        _touchEffectAnimation.enabled = true;
        _touchEffectTween.enabled = true;
    }

    public void HideTouchEffect()
    {
        _isForceShowTouchEffect = false;
        _touchEffectAnimation.enabled = false;
        _touchEffectTween.enabled = false;
        _invisibleTouchEffect.Invisible();
    }

    private void OnChangeMode(BattleUnitMode prev, BattleUnitMode next)
    {
        // Entering Move blocks input, and leaving Move or entering Standby re-enables it, subject
        // to the checks in EnableClick.
        if (next == BattleUnitMode.Move)
        {
            DisableClick();
        }
        else if (prev == BattleUnitMode.Move)
        {
            EnableClick();
        }
        else if (next == BattleUnitMode.Standby)
        {
            EnableClick();
        }
    }

    private void OnStartBadStatus()
    {
        // Paralytic, Sleep and Freeze also block input; the other statuses only show their icon.
        switch (base.unitContext.parameter.badStatus.status)
        {
            case BadStatus.Interference:
                _badStatusSprite.spriteName = "icon05";
                break;
            case BadStatus.Paralytic:
                _badStatusSprite.spriteName = "icon06";
                DisableClick();
                break;
            case BadStatus.Fear:
                _badStatusSprite.spriteName = "icon01";
                break;
            case BadStatus.Sleep:
                _badStatusSprite.spriteName = "icon04";
                DisableClick();
                break;
            case BadStatus.Bewitch:
                _badStatusSprite.spriteName = "icon02";
                break;
            case BadStatus.Freeze:
                _badStatusSprite.spriteName = "icon03";
                DisableClick();
                break;
        }
        _invisibleBadStatusIcon.Visible();
        _badStatusIconTween.enabled = true;
    }

    private void OnFinishBadStatus()
    {
        // EnableClick still refuses if the parameters report a barrier or a blocking status at
        // this moment.
        EnableClick();
        _invisibleBadStatusIcon.Invisible();
        _badStatusIconTween.enabled = false;
    }

    private void OnStartInBarrier()
    {
        DisableClick();
    }

    private void OnFinishInBarrier()
    {
        EnableClick();
    }

    private void EnableClick()
    {
        // Input stays blocked while a barrier is set or a Paralytic, Sleep or Freeze status is
        // present. This way a mode change, or the end of one blocker, cannot unblock input while
        // another blocker remains.
        if (base.unitContext.parameter.barrier != null)
        {
            return;
        }
        if (base.unitContext.parameter.badStatus != null)
        {
            switch (base.unitContext.parameter.badStatus.status)
            {
                case BadStatus.Paralytic:
                case BadStatus.Sleep:
                case BadStatus.Freeze:
                    return;
            }
        }
        base.collider.enabled = true;
        invisibleUncontrollFilter.Invisible();
    }

    private void DisableClick()
    {
        // Blocking has no conditions and shows the uncontrollable filter; only EnableClick has
        // checks.
        base.collider.enabled = false;
        invisibleUncontrollFilter.Visible();
    }
}
