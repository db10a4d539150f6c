using UnityEngine;

public class AreaMapListRes : BaseMsgPackDataRes
{
	public AreaMapDataModel[] areaMapList;
	public LatestPositionModel latestPosition;
}
