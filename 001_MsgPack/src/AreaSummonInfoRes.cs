using UnityEngine;

public class AreaSummonInfoRes : BaseMsgPackDataRes
{
	public AreaSummonInfoModel areaSummonInfo;
}
