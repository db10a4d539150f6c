/*
 * Holds a single afterMaxUnit value from a unit experience result.
 */
using UnityEngine;

public class UnitExpRsltModel : ScriptableObject
{
	public int afterMaxUnit;
}
