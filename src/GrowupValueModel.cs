/*
 * Holds three integers, attack, defense and hp, with no behaviour.
 */
using UnityEngine;

public class GrowupValueModel : ScriptableObject
{
	public int attack;
	public int defense;
	public int hp;
}
