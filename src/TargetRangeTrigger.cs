/*
 * Trigger range that reports BattleUnitBase units entering and leaving its 2D collider to the
 * subscribed handlers. Colliders without a unit and the owning unit itself are skipped. Ready
 * subscribes a handler pair and activates the object, and Suspend removes them and deactivates it.
 */
using UnityEngine;
using System;

public class TargetRangeTrigger : UnitRange
{
	public event Action<BattleUnitBase> OnEnter;
	public event Action<BattleUnitBase> OnExit;

	private BoxCollider2D _boxCollider2D;
	public BoxCollider2D boxCollider2D
	{
		get
		{
			if (_boxCollider2D == null)
			{
				// Cached on first use; the cast gives null when the collider is not a
				// BoxCollider2D.
				_boxCollider2D = collider2D as BoxCollider2D;
			}
			return _boxCollider2D;
		}
	}

	public float distance
	{
		get
		{
			var col = boxCollider2D;
			// Right edge along x in the parent's space, ignoring scale. For example, position 2,
			// center 0.5 and size 3 give 2 + 0.5 + 1.5 = 4.
			return (transform.localPosition.x + col.center.x + col.size.x / 2);
		}
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (OnEnter == null)
		{
			return;
		}

		var unit = other.GetComponent<BattleUnitBase>();
		if (unit == null)
		{
			return;
		}

		if (this.unit == unit)
		{
			return;
		}

		OnEnter(unit);
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		if (OnExit == null)
		{
			return;
		}

		var unit = other.GetComponent<BattleUnitBase>();
		if (unit == null)
		{
			return;
		}

		if (this.unit == unit)
		{
			return;
		}

		OnExit(unit);
	}

	/// <summary>
	/// Handlers are added with +=, so calling Ready twice subscribes them twice, and each Suspend
	/// removes one copy.
	/// </summary>
	public void Ready(Action<BattleUnitBase> enterHandler, Action<BattleUnitBase> exitHandler)
	{
		OnEnter += enterHandler;
		OnExit += exitHandler;
		gameObject.SetActive(true);
	}

	public void Suspend(Action<BattleUnitBase> enterHandler, Action<BattleUnitBase> exitHandler)
	{
		OnEnter -= enterHandler;
		OnExit -= exitHandler;
		gameObject.SetActive(false);
	}

	public override void PrepareApply()
	{
		// The base deactivates the object and enables the component; the collider is then forced
		// on as a trigger.
		base.PrepareApply();
		collider2D.enabled = true;
		collider2D.isTrigger = true;
	}
}
