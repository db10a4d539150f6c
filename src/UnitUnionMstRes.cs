using UniLinq;
using UnityEngine;

/// <summary>
/// 合体情報
/// </summary>
public class UnitUnionMstRes : BaseMsgPackDataRes
{
    /// <summary>
    /// 合体情報
    /// </summary>
    public UnitUnionMstModel unitUnionMst;
}
