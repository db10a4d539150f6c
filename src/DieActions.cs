/*
 * StartAction freezes the body, disables the collider, announces the death, drops items by unit
 * type and enters the damage state. On that state the die effect is loaded once, and its
 * auto-destroy callback destroys the unit. Each frame, the sprite's alpha follows how far the
 * effect's particles have played.
 */
using UnityEngine;

public class DieActions : UnitActionsComponent {
	 GameObject _dieEffectObject;
	 ParticleSystem _dieEffectParticle;
	 SpriteRenderer _sprite;
	 UnitAnimationSetting _setting;

	 protected override void OnInit() {
		  AddAction("damage", new UnitActionHandler(OnStartDamage, OnFrameDamage, UnitActionHandler.DoNothing));
		  AddAction("damage_end", new UnitActionHandler(OnFrameDamageEnd));
	 }

	 public void StartAction() {
		  rigidbody2D.velocity = Vector2.zero;
		  rigidbody2D.isKinematic = true;
		  collider2D.enabled = false;
		  unitContext.NoticeDie();

		  if (unitContext.parameter.type == UnitType.Enemy) {
				unit.helper.DrawEnemyDeadDropItem();
		  } else {
				unit.helper.PlayerDeadDropItem();
		  }

		  this.StartAnimation();
	 }

	 protected virtual void StartAnimation() {
		  unit.helper.SetAnimatorState(UnitAnimatorState.DamageStart);
	 }

	 private void OnStartDamage(AnimatorStateInfo info) {
		  OnStartDamage();
	 }

	 /// <summary>
	 /// OnFrameDamage calls this every frame, so the null check limits loading the effect and
	 /// hooking the destroy callback to the first call.
	 /// </summary>
	 private void OnStartDamage() {
		  if (_dieEffectObject != null) {
				return;
		  }
		  unit.helper.SetAnimatorState(UnitAnimatorState.DamageEnd);
		  _dieEffectObject = unit.effect.LoadDieEffect();
		  _dieEffectParticle = _dieEffectObject.particleSystem;

		  var autoDestory = _dieEffectObject.GetComponent<AutoDestory>();
		  autoDestory.OnDestoryObject += DestoryUnit;
		  unit.voice.PlayDieVoice();
		  _sprite = unit.spriteRenderer;
		  _setting = unit.animationSetting;

	 }

	 private void OnFrameDamage() {
		  OnStartDamage();
		  OnFrameDamageEnd();
	 }

	 private void OnFrameDamageEnd() {
		  float f = _dieEffectParticle.time / _dieEffectParticle.duration;
		  // alpha is 1 at alphaStartFraction of the particle duration and 0 at alphaEndFraction,
		  // and Lerp clamps values outside that span. Example: with start 0.2 and end 0.8, f = 0.5
		  // gives (0.5-0.8)/(0.2-0.8) = 0.5.
		  float alpha = Mathf.Lerp(0f, 1f, (f - _setting.alphaEndFraction) / (_setting.alphaStartFraction - _setting.alphaEndFraction));
		  _sprite.color = new Color(1f, 1f, 1f, alpha);
	 }

	 protected void DestoryUnit() {
		  unit.helper.DestroyUnit();
	 }
}
