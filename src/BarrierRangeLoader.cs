/*
 * Spawns a barrier effect beside the owning unit when enabled and hands the protection values,
 * drop bonuses and owner to the BarrierRangeTrigger inside it. AutoDestoryDuration removes the
 * effect after duration, and its callback clears the stored barrier so the next activation can
 * spawn a new one.
 */
using UnityEngine;
using System;

public class BarrierRangeLoader : UnitRange {

	[Range(0, 1)]
	public float protectionFactor;

	public UnitBattleAttribute protectionAttribute;

	public BarrierRangeTrigger.DropItemBonus[] dropItemBonuses;

	public GameObject effect;

	public float duration;

	/// <summary>
	/// Holds the live barrier; while it is set, OnEnable spawns nothing.
	/// </summary>
	private GameObject  _clone;

	
	void OnEnable() {
		if (this._clone != null) {
			return;
		}

		// Added under the unit first so the copied local position and scale are in the unit's
		// space, then reparented to the unit's parent so the barrier stays put instead of
		// following the unit.
		this._clone                  = GameObjectUtility.AddChild(unit.gameObject, effect);
		var t                        = this._clone.transform;
		t.localPosition              = transform.localPosition;
		t.localScale                 = transform.localScale;
		t.rotation                   = Quaternion.identity;
		t.parent                     = unit.transform.parent;
		
		var autoDestory              = this._clone.AddComponent<AutoDestoryDuration>();
		autoDestory.duration         = duration;
		autoDestory.OnDestoryObject += OnDestroyBarrier;

		var trigger                 = this._clone.GetComponentInChildren<BarrierRangeTrigger>();
		trigger.protectionFactor    = this.protectionFactor;
		trigger.protectionAttribute = this.protectionAttribute;
		trigger.dropItemBonuses     = this.dropItemBonuses;
		trigger.unit                = unit;
	}

	void OnDestroyBarrier() {
		if (this._clone == null) {
			return;
		}

		var collider = this._clone.GetComponentInChildren<Collider2D>();
		if (collider != null) {
			collider.enabled = false;
		}

		this._clone = null;
	}
}
