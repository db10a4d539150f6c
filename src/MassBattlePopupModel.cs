/*
 * Popup data for one mass battle: id, name, difficulty, stamina and drops.
 */
using UnityEngine;

public class MassBattlePopupModel : ScriptableObject
{
	public int difficulty;
	public MassDropItemModel[] dropItem;
	public string massBattleName;
	public int massId;
	public int useStamina;
}
