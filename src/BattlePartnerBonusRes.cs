/*
 * Response carrying one BattlePartnerBonusModel in battlePartnerBonus.
 */
using UniLinq;
using UnityEngine;


public class BattlePartnerBonusRes : BaseMsgPackDataRes
{
    public BattlePartnerBonusModel battlePartnerBonus;
}
