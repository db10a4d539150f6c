using UnityEngine;

/// <summary>
/// Tutorial battle hint on a unit's card: shows "swipe up" while the unit's ultra skill can be
/// used, otherwise "tap" while its skill can be used.
/// </summary>
public class OperationNavigate : UnitBehaviour
{
	public GameObject tapNavigate;
	public GameObject swipeNavigate;

	void Update()
	{
		if (unit == null) return;
		bool ultra = unit.CanInvokeUltraSkill();
		if (swipeNavigate != null) swipeNavigate.SetActive(ultra);
		if (tapNavigate != null) tapNavigate.SetActive(!ultra && unit.CanInvokeSkill());
	}
}
