/*
 * Response deriving from BaseMsgPackDataRes that carries one BattleContinueModel in
 * battleContinue.
 */
using UniLinq;
using UnityEngine;


public class BattleContinueRes : BaseMsgPackDataRes
{
    public BattleContinueModel battleContinue;
}
