/*
 * Creates and positions a unit's visual attachments: child effect loaders, the damage text, a
 * ground shadow and, for player units, an HP bar, armor break effect and target mark. Positions
 * come from CalcLocalPosition, which reads the unit's BoxCollider2D. Status and recovery loaders
 * are created on first property read and cached, while die and run-away loaders are created anew
 * on each call. Start sets up existing loaders and the damage text before calling the overridable
 * OnStart.
 */
using UnityEngine;

public class UnitEffect : UnitBaseBehaviour
{
    /// <summary>
    /// Where the damage text sits relative to the collider; Manual copies damageTextTransform's
    /// local position.
    /// </summary>
    public enum DamageTextPosition
    {
        UpperHigh,
        UpperLow,
        Center,
        Manual,
    }

    /// <summary>
    /// Anchor points on the unit's collider; Bottom has no case in CalcLocalPosition and resolves
    /// to the local origin.
    /// </summary>
    public enum Position
    {
        Top,
        Center,
        CenterFront,
        Bottom,
    }

    public GameObject dieEffectPrefab;
    public DamageTextPosition damageTextPosition = DamageTextPosition.UpperHigh;
    public Transform damageTextTransform;

    protected GameObject hpBarObject;
    protected GameObject targetMarkObject;
    EffectLoader _itemRecoveryEffect;
    GameObject _shadowObject;
    EffectLoader _poisonEffect;
    EffectLoader _paralysisEffect;
    EffectLoader _curseEffect;
    EffectLoader _blindnessEffect;
    EffectLoader _silenceEffect;
    DamageText _damageText;

    public EffectLoader itemRecoveryEffect
    {
        get
        {
            // Created on first read and cached, so its position uses the collider as it was at
            // that moment. The recovery loader destroys its effect automatically; the bad-status
            // loaders below do not.
            if (_itemRecoveryEffect == null)
            {
                _itemRecoveryEffect = CreateEffectLoader("Item Recovery",
                    context.setting.dropItem.recoveryEffect,
                    CalcLocalPosition(Position.Center),
                    true
                );
            }
            return _itemRecoveryEffect;
        }
    }

    public EffectLoader poisonEffect
    {
        get
        {
            if (_poisonEffect == null)
            {
                _poisonEffect = CreateEffectLoader("Poison",
                    context.setting.badStatus.poisonEffect,
                    CalcLocalPosition(Position.Center),
                    false
                );
            }
            return _poisonEffect;
        }
    }

    public EffectLoader paralysisEffect
    {
        get
        {
            if (_paralysisEffect == null)
            {
                _paralysisEffect = CreateEffectLoader("Paralysis",
                    context.setting.badStatus.paralysisEffect,
                    CalcLocalPosition(Position.Center),
                    false
                );
            }
            return _paralysisEffect;
        }
    }

    public EffectLoader curseEffect
    {
        get
        {
            if (_curseEffect == null)
            {
                _curseEffect = CreateEffectLoader("Curse",
                    context.setting.badStatus.curseEffect,
                    CalcLocalPosition(Position.Center),
                    false
                );
            }
            return _curseEffect;
        }
    }

    public EffectLoader blindnessEffect
    {
        get
        {
            if (_blindnessEffect == null)
            {
                // Blindness and silence use CenterFront, which places the effect at z -0.1 instead
                // of the collider centre's z.
                _blindnessEffect = CreateEffectLoader("Blindness",
                    context.setting.badStatus.blindnessEffect,
                    CalcLocalPosition(Position.CenterFront),
                    false
                );
            }
            return _blindnessEffect;
        }
    }

    public EffectLoader silenceEffect
    {
        get
        {
            if (_silenceEffect == null)
            {
                _silenceEffect = CreateEffectLoader("Blindness",
                    context.setting.badStatus.silenceEffect,
                    CalcLocalPosition(Position.CenterFront),
                    false
                );
            }
            return _silenceEffect;
        }
    }

	void Start()
	{
	    // Passing true includes inactive children, so loaders already placed under the unit are
	    // initialised even when disabled.
	    var effects = GetComponentsInChildren<EffectLoader>(true);
        foreach (var effect in effects)
        {
            effect.Init(context, unit);
        }

        if (context.setting.damageText.damageTextPrefab != null)
        {
            var damageTextObject = GameObjectUtility.AddChild("Damage Text", gameObject);
            _damageText = damageTextObject.AddComponent<DamageText>();
            _damageText.Init(context);

            Transform textTransform = damageTextObject.transform;
            BoxCollider2D collider = unit.boxCollider2D;
            // The damage text is a half-scale child placed by CalcDamageTextPosition. It exists
            // only when a damage text prefab is configured.
            textTransform.localScale = new Vector3(0.5f, 0.5f, 1f);
            textTransform.localPosition = CalcDamageTextPosition();
        }

        // Subscribed even without damage text; DeleteDamageText then does nothing.
        unitContext.OnDestroy += DeleteDamageText;

        // OnStart runs last, after the loaders, the damage text and the destroy handler are set
        // up.
        OnStart();
	}

    protected virtual void OnStart()
    {
        if (context.setting.shadow.unitShadow != null)
        {
            // The shadow is parented to the unit's parent rather than this object, so it does not
            // follow the unit's transform. UnitShadow places itself each frame and destroys itself
            // on the unit's OnDestroy.
            var shadow = GameObjectUtility.AddChild<UnitShadow>("Shadow", unit.transform.parent.gameObject);
            shadow.Init(unit);
            _shadowObject = shadow.gameObject;
        }

        // The HP bar, armor break effect and target mark are added only for player units.
        if (unitContext.parameter.type == UnitType.Player)
        {
            if (context.setting.hpBar.hpBarPrefab != null)
            {
                hpBarObject = GameObjectUtility.AddChild(gameObject, context.setting.hpBar.hpBarPrefab);
                hpBarObject.transform.localPosition = CalcLocalPosition(Position.Top);
                var bar = hpBarObject.GetComponent<HpBar>();
                bar.Init(unit);
            }

            // アーマー破壊エフェクト
            if (unitContext.initialParameter.superArmorPoint > 0f)
            {
                // Armor break needs a BattleUnit and an initial superArmorPoint above zero; other
                // unit types with super armor get no effect.
                var battleUnit = unit as BattleUnit;
                if (battleUnit != null)
                    gameObject.AddComponent<ArmorBreakEffect>().Init(battleUnit);
            }

            if (context.setting.targetUnit.targetMarkPrefab != null)
            {
                targetMarkObject = GameObjectUtility.AddChild(gameObject, context.setting.targetUnit.targetMarkPrefab);
                targetMarkObject.transform.localPosition = CalcLocalPosition(Position.Center);
                var mark = targetMarkObject.GetComponent<TargetMarkEffect>();
                mark.Init(unit);
            }
        }

    }

    Vector3 CalcDamageTextPosition()
    {
        Vector3 localPos;
        switch (damageTextPosition)
        {
            // Unknown values fall through to UpperHigh. Example: a collider top at y 1.2 with
            // padding 0.3 gives 1.5 for UpperHigh and 0.9 for UpperLow.
            case DamageTextPosition.UpperHigh:
            default:
                localPos = CalcLocalPosition(Position.Top);
                localPos.y += context.setting.damageText.padding;
                break;

            case DamageTextPosition.UpperLow:
                localPos = CalcLocalPosition(Position.Top);
                localPos.y -= context.setting.damageText.padding;
                break;

            case DamageTextPosition.Center:
                localPos = CalcLocalPosition(Position.Center);
                break;

            case DamageTextPosition.Manual:
                // Manual requires damageTextTransform to be assigned.
                localPos = damageTextTransform.localPosition;
                break;
        }

        return localPos;
    }

    public void ShowEffect()
    {
        // Only the shadow and HP bar are toggled; the target mark and effect loaders are left as
        // they are.
        if (_shadowObject != null)
            _shadowObject.SetActive(true);

        if (hpBarObject != null)
            hpBarObject.SetActive(true);
    }

    public void HideEffect()
    {
        if (_shadowObject != null)
            _shadowObject.SetActive(false);

        if (hpBarObject != null)
            hpBarObject.SetActive(false);
    }

    public GameObject LoadDieEffect()
    {
        // A new loader is created on every call, with autoDestroy set, at the Bottom anchor, which
        // CalcLocalPosition resolves to the origin.
        var loader = CreateEffectLoader("Die Effect", dieEffectPrefab, CalcLocalPosition(Position.Bottom), true);
        return loader.Load(unit);
    }

    /// <summary>逃走時エフェクトを発動させる</summary>
    public GameObject LoadRunAwayEffect()
    {
        var loader = CreateEffectLoader("Run Away Effect", context.setting.AI.runAwayEffect, CalcLocalPosition(Position.Center), true);
        return loader.Load(unit);
    }

    public EffectLoader CreateEffectLoader(string name, GameObject effect, Vector3 localPosition, bool autoDestroy)
    {
        // The loader is deactivated before its position, effect and flag are set and Init runs,
        // and it is left inactive here.
        var loader = GameObjectUtility.AddChild<EffectLoader>(name, gameObject);
        loader.gameObject.SetActive(false);
        loader.transform.localPosition = localPosition;
        loader.effect = effect;
        loader.autoDestoryEffect = autoDestroy;
        loader.Init(context, unit);

        return loader;
    }

    public EffectLoader CreateEffectLoader(string name, GameObject effect, Position position, bool autoDestroy)
    {
        return CreateEffectLoader(name, effect, CalcLocalPosition(position), autoDestroy);
    }

    public Vector3 CalcLocalPosition(Position position)
    {
        Vector3 localPosition;

        BoxCollider2D collider = unit.boxCollider2D;

        switch (position)
        {
            case Position.Top:
                // Top is the collider centre raised by half its height: centre y 0.6 and height
                // 1.2 give y 1.2.
                localPosition = collider.center;
                localPosition.y += collider.size.y / 2f;
                break;

            case Position.Center:
                localPosition = collider.center;
                break;

            case Position.CenterFront:
                localPosition = collider.center;
                localPosition.z = -0.1f;
                break;

            default:
                localPosition = Vector3.zero;
                break;
        }

        return localPosition;
    }

    public void ShowDamageText(int damage, DamageTypeSetting typeSetting)
    {
        // Needs _damageText, which exists only when a damage text prefab was configured; the
        // icon-only overload below passes an empty string instead of a number.
        _damageText.Add(damage.ToString(), typeSetting.color, typeSetting.iconName, 0f, typeSetting.fontScale);
    }

    public void ShowDamageText(DamageTypeSetting typeSetting)
    {
        _damageText.Add("", typeSetting.color, typeSetting.iconName, 0f, typeSetting.fontScale);
    }

    void DeleteDamageText()
    {
        if (_damageText != null)
            _damageText.DeleteAllEntry();
    }
    /// <summary>適用に備えて演出を準備する</summary>
    public void PrepareApply()
    {
        // Activates this object, then prepares every loader below it, including inactive ones such
        // as the lazily created loaders.
        gameObject.SetActive(true);

        var effects = GetComponentsInChildren<EffectLoader>(true);
        foreach (var effect in effects)
        {
            effect.PrepareApply();
        }
    }
}
