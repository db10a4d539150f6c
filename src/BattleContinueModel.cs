/*
 * Data for continuing a battle: recovery type and amount, summon stones held, today's submission
 * flag, bonus flags, purchasable products and a message.
 */
using UnityEngine;

/// <summary>
/// 召喚石によるコンティニュー
/// </summary>
public class BattleContinueModel : ScriptableObject
{
	//Extra
	public int recoveryType;
	public int recoveryVolume;

	public int holdSummonStone;
	public bool submittedToday;
	public int recoveryResult;
	public int continued;

	public bool skillBonus;
	public bool ultraSkillBonus;
	public bool attachPowerupComponent;

	public ProductListModel[] productList;
	public bool shopEnable;
	public string message;
}
