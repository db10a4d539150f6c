/*
 * Holds the stamina value and its cap after a stamina recovery.
 */
using UnityEngine;

public class StaminaRecRsltModel : ScriptableObject
{
	public int afterStamina;
	public int staminaMax;
}
