/*
 * Response carrying one BattleIdsInfoModel in battleIdsInfo.
 */
using UniLinq;
using UnityEngine;


public class BattleIdsInfoRes : BaseMsgPackDataRes
{
    public BattleIdsInfoModel battleIdsInfo;
}
