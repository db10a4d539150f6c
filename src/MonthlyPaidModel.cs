/*
 * Wraps a single integer, monthlyPaid, for storage as a ScriptableObject.
 */
using UnityEngine;

public class MonthlyPaidModel : ScriptableObject
{
	public int monthlyPaid;
}
