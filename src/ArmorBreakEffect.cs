/*
 * Plays one unit's break reaction when its unit context raises the break event: the unit shakes
 * for its break motion duration, a break effect is loaded, and the sprite widget built at init
 * restarts its tweens. Update moves the unit by random offsets each frame until the shake end
 * time. If the break comes while the battle is in the other world, the sprite is only reserved and
 * shown on return unless the unit is dead. Moving to the other world ends the shake on the next
 * frame.
 */
using UnityEngine;

public class ArmorBreakEffect : UnitBehaviour {

	private float finishShakeMotionTime;
	private bool isShakeMotion;

	private float shakeMagnitude;

	private EffectLoader _effect;

	/// <summary>
	/// Built on first use, with the sibling clone type, so EffectLoader.Load moves the effect's
	/// wrapper under the unit's parent rather than the unit.
	/// </summary>
	private EffectLoader effect
	{
		get
		{
			if (_effect == null) {
				_effect = unit.effect.CreateEffectLoader ("Break Effect", context.setting.armorBreak.breakEffectPrefab, UnitEffect.Position.Center, true);
				_effect.cloneType = EffectLoader.CloneType.Sibiling;
			}
			return _effect;

		}
	}

	private EffectLoader _effectSprite;

	protected override void OnInit ()
	{
		unitContext.OnStartBreak += OnStartBreak;
		context.OnMoveAnotherWorld += OnMoveAnotherWorld;
		context.OnComeBackAnoterWorld += OnComeBackAnoterWorld;
		
		setting = context.setting.armorBreak;
		
		shakeMagnitude = setting.shakeMagnitude;
		
		GameObject prefab = setting.breakSpritePrefab;
		// The sprite prefab is added once under this object at the unit's center position and
		// reused for every break.
		GameObject clone = GameObjectUtility.AddChild (gameObject, prefab);
		Transform tr = clone.transform;
		tr.localPosition = unit.effect.CalcLocalPosition (UnitEffect.Position.Center);
		this.spriteEffect = clone.GetComponent<InvisibleUIWidget> ();
		this.spriteTweens = clone.GetComponentsInChildren<UITweener> ();
	}

	void Update ()
	{
		if (!isShakeMotion)
		{
			return;
		}
		if (Time.time > finishShakeMotionTime)
		{
			isShakeMotion = false;
			return;
		}
		// Each frame adds a new random offset of at most shakeMagnitude per axis to the current
		// local position; earlier offsets are not taken back here.
		float x = Random.Range (-shakeMagnitude, shakeMagnitude); 
		float y = Random.Range (-shakeMagnitude, shakeMagnitude); 
		unit.transform.localPosition += new Vector3 (x, y, 0f);
	}

	private InvisibleUIWidget spriteEffect;
	private UITweener[] spriteTweens;
	private ArmorBreakSetting setting;

	private bool isReservedSpriteEffect;

	private void OnStartBreak (BattleUnitBase mine)
	{
		if (context.inAnotherWorld)
		{
			isReservedSpriteEffect = true;
			return;
		}
		float duration = unit.animationSetting.breakMotionDuration;
		// A zero or negative duration skips the shake, but the effect and sprite still play.
		if (duration > 0f)
		{
			finishShakeMotionTime = Time.time + duration;
			isShakeMotion = true;			
		}
		
		effect.Load ();
		ShowSpriteEffect ();
	}

	private void ShowSpriteEffect ()
	{
		spriteEffect.Visible ();
		// The sprite's x scale takes the sign of this object's world x scale, so under a flipped
		// parent (lossyScale.x of -2 gives -1) the two flips cancel and the sprite is not drawn
		// mirrored.
		spriteEffect.transform.localScale = new Vector3 (Mathf.Sign (transform.lossyScale.x), 1f, 1f);
		foreach (UITweener tween in spriteTweens)
		{
			tween.enabled = true;
			// Reset before Play makes each tween start over from its beginning even if it already
			// ran for an earlier break.
			tween.Reset ();
			tween.Play ();
		}
		isReservedSpriteEffect = false;
	}

	private void OnMoveAnotherWorld ()
	{
		// With the end time set to now, the next Update finds Time.time past it and clears
		// isShakeMotion.
		finishShakeMotionTime = Time.time;
	}

	private void OnComeBackAnoterWorld ()
	{
		if (!isReservedSpriteEffect)
		{
			return;
		}
		// A dead unit gets no sprite, and the reservation flag then stays set.
		if (this.unitContext.parameter.isDead)
		{
			return;
		}
		ShowSpriteEffect ();
	}
}
