/*
 * Decides which units an attack or heal range may affect and carries the values applied on a hit.
 * IsValid filters a touching unit by target type and lets each unit through once per activation.
 * OnEnable resets that record, takes the owner's current attack target and, for WithinOurs, leaves
 * a copy of the range in the world in place of itself. OnHitEffect slows the owner's Animator for
 * the hit-stop time, and OnDisable undoes both the slowdown and the copy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttackRangeTrigger : UnitRange {

	public enum TargetType {
		Single,
		WithinOthers,
		WithinOurs,
		WithinAll
	}

	public enum DamageType {
		Attack,
		Heal
	}

	public TargetType targetType;

	public DamageType damageType;

	public float motionTime;

	public int knockBackAngle;

	public float knockBackForce;

	public float attackFactor;

	public UnitBattleAttribute attackAttribute;

	public BadStatus badStatus;

	[Range(0.0f, 1.0f)]
	public float     badStatusProbability;

	public HealBadStatus[] healBadStatus;

	public float     hitStopTime;

	public GameObject effect;

	/// <summary>
	/// Subclasses override these two to switch to a fixed damage amount; here fixed damage is off
	/// and its value is zero.
	/// </summary>
	public virtual bool isUsingFixedDamage {
		get {
			return false;
		}
	}

	public virtual int fixedDamageValue {
		get {
			return 0;
		}
	}

	[System.Serializable]
	public class HealBadStatus {
		public BadStatus status;
		[Range(0.0f, 1.0f)]
		public float     probability;
	}

	/// <summary>
	/// Set true on this object during Instantiate in OnEnable, so the copy starts with it true and
	/// its OnEnable exits before cloning again; the source resets it to false right after.
	/// </summary>
	[HideInInspector]
	public bool cloned;

	public BattleUnitBase target {
		set {
			this._target = value;
		}
	}
	
	private BattleUnitBase _target;
	private GameObject _clone;
	private Animator   _animator;
	private AISetting  _setting;
	private bool       _hitStopping;
	
	HashSet<BattleUnitBase> _hitSet = new HashSet<BattleUnitBase>();

	/// <summary>
	/// Without an owning unit the range deactivates itself; otherwise it caches the owner's
	/// Animator and the AI settings used for hit stop.
	/// </summary>
	void Start() {
		if (this.unit == null) {
			this.gameObject.SetActive(false);
			return;
		}

		this._animator = this.unit.GetComponent<Animator>();
		this._setting = this.unit.battleContext.setting.AI;
	}

	/// <summary>
	/// WithinAll passes the switch unchecked. A unit that passes is then recorded, so a second
	/// touch returns false until Clear; a unit touched twice in one swing is affected once.
	/// </summary>
	public virtual bool IsValid(BattleUnitBase hitUnit) {
		switch (targetType) {
		case TargetType.Single:
			if (this._target != hitUnit) {
				return false;
			}
			break;
		case TargetType.WithinOthers:
			if (this.unit.unitContext.parameter.type == hitUnit.unitContext.parameter.type) {
				return false;
			}
			break;
		case TargetType.WithinOurs:
			if (this.unit.unitContext.parameter.type != hitUnit.unitContext.parameter.type) {
				return false;
			}
			break;
		}

		return this._hitSet.Add(hitUnit);
	}

	/// <summary>
	/// A hitStopTime of exactly zero means no hit stop. Otherwise the owner's Animator runs at
	/// hitStopTimeScale until WaitFinishHitStop sets it back to 1.
	/// </summary>
	public void OnHitEffect() {
		if (this.hitStopTime == 0.0f) {
			return;
		}

		this._animator.speed = this._setting.hitStopTimeScale;
		this._hitStopping = true;
		this.StartCoroutine(this.WaitFinishHitStop());
	}

	IEnumerator WaitFinishHitStop() {
		yield return new WaitForSeconds(this.hitStopTime);
		
		this._animator.speed = 1.0f;
		this._hitStopping = false;
	}

	/// <summary>
	/// Runs at each activation: takes the owner's current attack target for Single, forgets earlier
	/// hits and notices the attack motion. Copies return at once through cloned.
	/// </summary>
	protected virtual void OnEnable() {
		if (this.cloned) {
			return;
		}

		this._target = this.unit.unitContext.parameter.attackTarget;
		this.Clear();

		this.unit.unitContext.NoticeAttackMotion();

		if (targetType != TargetType.WithinOurs) {
			return;
		}

		// The copy is parented to the unit's parent, not the unit, and this range's collider is
		// switched off, so hits for WithinOurs come from the copy.
		this.cloned                     = true;
		this._clone                     = GameObject.Instantiate(gameObject, this.transform.position, this.transform.rotation) as GameObject;
		this._clone.transform.parent    = this.unit.transform.parent;
		
		this.cloned                     = false;
		this.collider2D.enabled         = false;
	}

	/// <summary>
	/// Deactivating the object stops the running coroutine, so the Animator speed is restored here;
	/// the copy made for WithinOurs is destroyed and this collider switched back on.
	/// </summary>
	void OnDisable() {
		if (this._hitStopping) {
			this._hitStopping = false;
			this._animator.speed = 1.0f;
		}

		if (this._clone == null) {
			return;
		}

		GameObject.Destroy(this._clone);
		this.collider2D.enabled = true;
	}

	protected void Clear() {
		this._hitSet.Clear();
	}

	/// <summary>
	/// Returns the first entry for the given status, or null when none matches.
	/// </summary>
	public HealBadStatus GetHealBadStatus(BadStatus status) {
		foreach (var healBadStatus in healBadStatus) {
			if (healBadStatus.status == status) {
				return healBadStatus;
			}
		}

		return null;
	}

	/// <summary>
	/// Turns the collider back on as a trigger after the base preparation.
	/// </summary>
	public override void PrepareApply() {
		base.PrepareApply();

		this.collider2D.enabled   = true;
		this.collider2D.isTrigger = true;
	}
}
