/*
 * Base for unit-owned ranges. PrepareApply deactivates the GameObject but re-enables the
 * component.
 */
using UnityEngine;

public class UnitRange : MonoBehaviour
{
	[HideInInspector]
	public BattleUnitBase unit;
	
	public virtual void PrepareApply()
	{
		gameObject.SetActive(false);
		enabled = true;
	}
}
