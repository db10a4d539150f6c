/*
 * Response carrying the full battle setup as one BattleDataModel in battleData.
 */
using UniLinq;
using UnityEngine;


public class BattleDataRes : BaseMsgPackDataRes
{
    public BattleDataModel battleData;
}
