/*
 * Response listing BattlePartnerModel candidates in partnerList, one entry per partner.
 */
using UniLinq;
using UnityEngine;


public class BattlePartnersRes : BaseMsgPackDataRes
{
    public BattlePartnerModel[] partnerList;
}
