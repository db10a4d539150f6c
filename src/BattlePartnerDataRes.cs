using UniLinq;
using UnityEngine;


/// <summary>
/// Response wrapper carrying the partner of the battle just fought.
/// </summary>
public class BattlePartnerDataRes : BaseMsgPackDataRes
{
	public BattlePartnerModel battlePartner;
}
