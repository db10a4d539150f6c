/*
 * Holds the player's account state: currencies, stamina and its recovery settings, level and exp,
 * limits, tutorial progress, and version and ban data.
 */
using UnityEngine;

public class UserDataModel : ScriptableObject
{
	public int ap;
	public AppVersionModel appVersion;
	public BanUserDataModel banUserData;
	public int coin;
	public string comment;
	public int deckCost;
	public float elapsedSecond;
	public int exp;
	public int gachaPoint;
	public int gateKey;
	public string inviteId;
	public int level;
	public int maxFriend;
	public int maxUnit;
	public int medal;
	public bool onEvent;
	public PlayerParameterMstModel playerParameterMst;
	public int questId;
	/// <summary>
	/// Nothing here recovers stamina. stamina, staminaMax and the recovery fields are kept as
	/// received.
	/// </summary>
	public int stamina;
	public int staminaMax;
	public float staminaRecoveryIntervalSec;
	public int staminaRecoveryVal;
	public string tutorialFinishTime;
	public int tutorialStep;
	public int uid;
	public int unitCount;
	public int unitGrowthPoint;
	public string updateDate;
	public int virtualMoney;
	/// <summary>
	/// Hides UnityEngine.Object.name. Reading name through an Object reference gives the asset name
	/// instead.
	/// </summary>
	public string name;
}
