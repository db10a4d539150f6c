/*
 * Damage actions whose unit never has super armor, whatever the damage.
 */
using UnityEngine;

public class NoArmorDamageActions : DamageActions {

	protected override bool IsSuperArmor(int damage)
	{
		return false;
	}
	
}
