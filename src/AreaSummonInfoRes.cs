using UniLinq;
using UnityEngine;


/// <summary>
/// Response wrapper carrying the area summon information.
/// </summary>
public class AreaSummonInfoRes : BaseMsgPackDataRes
{
	public AreaSummonInfoModel areaSummonInfo;
}
