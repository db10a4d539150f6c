/*
 * Patrol AI: the unit walks forward at a fixed patrol speed, and idle frames either wait for
 * landing or send it back to walking. Friend-party units are checked against a maximum distance.
 * Past it they set readyToDisappear and switch to idle. There the start handler removes them from
 * battle and loads a die effect, each frame fades the sprite with the effect's progress, and the
 * effect's destroy event destroys the unit. Under Chaos or Ilusion, each update keeps the unit no
 * further than a set distance behind the battle distance.
 */
using System;
using UnityEngine;
using System.Linq;

public class SpModeNormalAI : UnitAI {
	/// <summary>
	/// Stays -1 unless the unit is a friend, which takes the larger of its own maximum and the mode
	/// default.
	/// </summary>
	public int MaxDistance = -1;
	public float distanceFromToReappearWhenOutsideOfScreen = 20.0f;
	public bool IsFriendParty;
	private GameObject _dieEffectObject;
	private ParticleSystem _dieEffectParticle;
	private UnitAnimationSetting _setting;
	private float _groundHeight;
	private AISetting _aiSetting;
	private bool readyToDisappear;
	private float velocity;
	private DamageActions _damageActions;

	protected override void OnStart()
	{
		base.OnStart();
		base.AddAction("forward", new UnitActionHandler(new Action<AnimatorStateInfo>(this.OnStartForward), new Action(this.OnFrameForward), new Action<AnimatorStateInfo>(this.OnFinishForward)));
		base.AddAction("idle", new UnitActionHandler(new Action<AnimatorStateInfo>(this.OnStartIdle), new Action(this.OnFrameIdle), new Action<AnimatorStateInfo>(this.OnFinishIdle)));
		this._damageActions = base.AddActionsComponent<DamageActions>(false);
		readyToDisappear = false;
		velocity = battleContext.setting.spMode.SpModePatrolVelocity;
		_groundHeight = battleContext.stage.groundLineHeight;
		_aiSetting = battleContext.setting.AI;
		if (unitContext.initialParameter.friendType == FriendType.ShareHp || unitContext.initialParameter.friendType == FriendType.SeparateHp) {
			IsFriendParty = true;
			this.MaxDistance = Mathf.Max(unitContext.initialParameter.friendMaxDistance, battleContext.setting.spMode.SpModeFriendDefaultMaxDistance);
		}
	}

	protected override void OnUpdate() {
		base.OnUpdate ();
		if (unitContext.parameter.badStatus != null) {
			if (unitContext.parameter.badStatus.status == BadStatus.Chaos || 
			    unitContext.parameter.badStatus.status == BadStatus.Ilusion) {
				// For example, battle distance 100 minus 20 holds x at 80 or more.
				float minX = this.battleContext.spBattleMgr.distance - distanceFromToReappearWhenOutsideOfScreen;
				if (this.transform.position.x < minX) {
					this.transform.position = new Vector3(minX, 
					                                      this.transform.position.y,
					                                      this.transform.position.z);
				}
			}
		}
	}

	protected override void OnEnableMode()
	{
		base.OnEnableMode();
		this.rigidbody2D.velocity = Vector2.zero;
	}

	private void OnStartForward(AnimatorStateInfo info)
	{
		this.unit.helper.LookAtRegular();
	}

	private void OnFrameForward()
	{
		float direction = Mathf.Sign(base.transform.localScale.x);
		// Direction comes from the sign of the facing scale, and vertical velocity is set to 0
		// every frame.
		this.rigidbody2D.velocity = new Vector2(direction * this.velocity, 0f);

		if (IsFriendParty) {
			SpModeDistanceCounter distanceCounter = battleContext.spDisCounter;
			int dis = (int)distanceCounter.GetVirtualDistance();
			Debug.Log("NowDis:" + dis + " MaxDis:" + MaxDistance);
			// Crossing MaxDistance flags the unit to disappear and switches it to idle, where
			// OnStartIdle carries out the removal.
			if(dis > this.MaxDistance){
				readyToDisappear = true;
				this.unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
			}
		}

	}

	private void OnFinishForward(AnimatorStateInfo info)
	{
		this.rigidbody2D.velocity = Vector2.zero;
	}

	private void OnStartIdle(AnimatorStateInfo info) {
		if (readyToDisappear) {
			this.rigidbody2D.velocity = Vector2.zero;
			// With the body kinematic and the collider off, physics no longer moves the unit or
			// registers hits while it fades.
			this.rigidbody2D.isKinematic = true;
			this.collider2D.enabled = false;
			this.battleContext.DieUnit(this.unit);
			_dieEffectObject = unit.effect.LoadDieEffect();
			_dieEffectParticle = _dieEffectObject.particleSystem;
			_setting = unit.animationSetting;
			AutoDestory autoDestory = _dieEffectObject.GetComponent<AutoDestory>();
			// The unit is destroyed when the effect object destroys itself, so the fade lasts as
			// long as the effect.
			autoDestory.OnDestoryObject += DestoryUnit;
		}
	}

	private void OnFrameIdle()
	{
		if (readyToDisappear) {
			float progress = _dieEffectParticle.time / _dieEffectParticle.duration;
			// Maps progress from alphaStartFraction to alphaEndFraction onto alpha 1 to 0, clamped
			// by Lerp. For example, with start 0.2 and end 0.8, progress 0.5 gives
			// (0.5-0.8)/(0.2-0.8) = 0.5.
			float alpha = Mathf.Lerp(0f, 1f, (progress - _setting.alphaEndFraction) / (_setting.alphaStartFraction - _setting.alphaEndFraction));
			this.unit.spriteRenderer.color = new Color(1f, 1f, 1f, alpha);
		}
		else {
			// An airborne unit waits to land; a grounded one faces forward again and resumes
			// patrol.
			if (this.unitContext.parameter.isAir) {
				this.WaitFall();
			}
			else {
				this.unit.helper.LookAtRegular();
				this.unit.helper.SetAnimatorState(UnitAnimatorState.PatrolForward);
			}
		}

	}

	private void OnFinishIdle(AnimatorStateInfo info) {
		if (readyToDisappear) {
			this.rigidbody2D.velocity = Vector2.zero;
		}
	}

	protected void DestoryUnit()
	{
		this.unit.helper.DestroyUnit();
	}

	protected override void OnRecivedFinishModeRequest(BattleUnitMode mode)
	{
		// Requests for any mode except Idle are ignored. Under Chaos or Ilusion the Wait animation
		// is skipped, but the finish is still allowed.
		if (mode != BattleUnitMode.Idle) {
			return;
		}
		if (unitContext.parameter.badStatus == null ||
		    (unitContext.parameter.badStatus.status != BadStatus.Chaos &&
		    unitContext.parameter.badStatus.status != BadStatus.Ilusion)) {
			this.unit.helper.SetAnimatorState(UnitAnimatorState.Wait);
		}
		this.AllowFinishMode();
	}

	private void WaitFall()
	{
		// Uses the same landing test as the skill AI's fall handler: near-zero speed and height
		// within groundColisionEpsilon of the ground.
		if (this.rigidbody2D.velocity.sqrMagnitude > this._aiSetting.velocityEpsilon) {
			return;
		}
		if (this.unit.height - this._groundHeight > this._aiSetting.groundColisionEpsilon) {
			return;
		}
		this.unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
		this.unitContext.parameter.isAir = false;
	}
}
