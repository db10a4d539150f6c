/*
 * Shows one unit's HP as a slider tinted and iconed by the unit's battle attribute. OnInit colors
 * the bar, sets the icon and shows the current HP at once. Each HP change starts a named iTween
 * value tween from the shown HP to the current HP, which calls UpdateHp as it runs and
 * OnCompleteHpTween at the end; outside UI mode that last call hides the bar at zero. A change
 * while the object is inactive is deferred until Update runs again, and outside UI mode the bar is
 * kept upright and unmirrored.
 */
using UnityEngine;
using System.Collections;

public class HpBar : UnitBaseBehaviour {

	public UISlider slider;
	public UISprite barSprite;
	public UISprite attributeSprite;
	public bool uiMode;

	public IconType iconType;
	public enum IconType
	{
		Color,
		Mark,
	}

	public Animation shineAnimation;
	private InvisibleUIWidget _shineAnimationWidget;

	private int _viewHp;
	private HpBarSetting _setting;
	private bool _isDelayTween;
	private string _animeName;

	void Start ()
	{
		// The instance ID in the tween name lets each bar stop only its own tween.
		_animeName = GetInstanceID () + ":updateHp";
		if (shineAnimation != null)
		{
			_shineAnimationWidget = shineAnimation.GetComponent<InvisibleUIWidget> ();
		}
	}

	protected override void OnInit ()
	{
		_setting = context.setting.hpBar;
		
		unitContext.OnChangeHp += OnChangeHp;
		
		// バトル属性
		HpBarAttributeSetting attributeSetting;
		UnitBattleAttribute attribute = unitContext.initialParameter.attribute;
		// Any attribute not listed falls back to the none setting.
		switch(attribute)
		{
		case UnitBattleAttribute.Fire :
			attributeSetting = _setting.fire;
			break;
		case UnitBattleAttribute.Water :
			attributeSetting = _setting.water;
			break;
		case UnitBattleAttribute.Wind :
			attributeSetting = _setting.wind;
			break;
		case UnitBattleAttribute.Light :
			attributeSetting = _setting.light;
			break;
		case UnitBattleAttribute.Dark :
			attributeSetting = _setting.dark;
			break;
		case UnitBattleAttribute.UpperFire :
			attributeSetting = _setting.upperFire;
			break;
		case UnitBattleAttribute.UpperWater :
			attributeSetting = _setting.upperWater;
			break;
		case UnitBattleAttribute.UpperWind :
			attributeSetting = _setting.upperWind;
			break;
		case UnitBattleAttribute.UpperLight :
			attributeSetting = _setting.upperLight;
			break;
		case UnitBattleAttribute.UpperDark :
			attributeSetting = _setting.upperDark;
			break;
		default :
			attributeSetting = _setting.none;
			break;
		}
		
		barSprite.color = attributeSetting.color;
		if (iconType == IconType.Color)
		{
			attributeSprite.spriteName = attributeSetting.colorIconSpriteName;
		}
		else
		{
			attributeSprite.spriteName = attributeSetting.markIconSpriteName;
			// Mark mode uses shineAnimation and the InvisibleUIWidget found on it in Start,
			// showing the shine only for upper attributes.
			if (unit.helper.IsUpperAttribute (attribute))
			{
				_shineAnimationWidget.Visible ();
				shineAnimation.enabled = true;
			}
			else
			{
				_shineAnimationWidget.Invisible ();
				shineAnimation.enabled = false;
			}
		}
		
		UpdateHp (unitContext.parameter.hp);
	}
	
	void Update ()
	{
		if (_isDelayTween)
		{
			StartTween ();
		}

		if (uiMode)
		{
			return;
		}

		Vector3 euler = transform.rotation.eulerAngles;
		euler.z = 0;
		transform.rotation = Quaternion.Euler (euler);
		
		if (transform.lossyScale.x < 0)
		{
			Vector3 scale = transform.localScale;
			scale.x *= -1f;
			transform.localScale = scale;
		}
	}
	
	public void Stop ()
	{
		if (unitContext != null)
		{
			unitContext.OnChangeHp -= OnChangeHp;
		}
		iTween.StopByName (_animeName);
	}
	
	void OnDisable ()
	{
		iTween.StopByName (_animeName);
	}
	
	private void OnChangeHp ()
	{
		if (!gameObject.activeInHierarchy)
		{
			// Only a flag is set here; Update starts the tween once the object is active and
			// updating again.
			_isDelayTween = true;
			return;
		}
		StartTween ();
	}
	
	private void StartTween ()
	{
		_isDelayTween = false;
		
		iTween.StopByName (_animeName);
		
		var ht = new Hashtable ();
		ht ["name"] = _animeName;
		// Starting from the shown HP rather than the previous real HP lets a change during a tween
		// carry on from what is on screen, not jump back.
		ht ["from"] = (float)_viewHp;
		ht ["to"] = (float)unitContext.parameter.hp;
		ht ["time"] = _setting.hpTweenTime;
		// iTween calls these methods by name, so renaming UpdateHp or OnCompleteHpTween breaks the
		// tween callbacks.
		ht ["onupdate"] = "UpdateHp";
		ht ["oncomplete"] = "OnCompleteHpTween";

		iTween.ValueTo (gameObject, ht);
	}
	
	private void UpdateHp (int hp)
	{
		_viewHp = hp;

		// The slider shows the fraction of the starting HP: 150 out of 600 gives 0.25.
		float value = (float)hp / (float)unitContext.initialParameter.hp;
		slider.value = value;
	}
	
	private void OnCompleteHpTween ()
	{
		if (uiMode)
		{
			return;
		}
		// Only deactivates the bar, when the shown HP has reached zero; nothing here shows it
		// again.
		gameObject.SetActive (_viewHp > 0f);
	}
}
