/*
 * Carries one integer resultCode, whose values are not interpreted here.
 */
using UnityEngine;

public class InputSerialCodeResultModel : ScriptableObject
{
	public int resultCode;
}
