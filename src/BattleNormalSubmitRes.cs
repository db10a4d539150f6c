/*
 * Response carrying an array of BattleNormalSubmitModel records, not just a single one.
 */
using UniLinq;
using UnityEngine;


public class BattleNormalSubmitRes : BaseMsgPackDataRes
{
    public BattleNormalSubmitModel[] battleNormalSubmit;
}
