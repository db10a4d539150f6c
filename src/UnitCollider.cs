/*
 * At Start, hands the owning unit to every UnitRange below this object, inactive ones included.
 * PrepareApply activates this object and calls PrepareApply on each range. The write-only unit
 * setter must run before Start.
 */
using UnityEngine;

public class UnitCollider : MonoBehaviour
{
	private BattleUnitBase _unit;

	public BattleUnitBase unit
	{
		set { _unit = value; }
	}

	private void Start()
	{
		var ranges = GetComponentsInChildren<UnitRange>(true);
		foreach (var range in ranges)
		{
			range.unit = _unit;
		}	
	}

	public void PrepareApply()
	{
		gameObject.SetActive(true);
		var ranges = GetComponentsInChildren<UnitRange>(true);
		foreach (var range in ranges)
		{
			range.PrepareApply();
		}
	}
}
