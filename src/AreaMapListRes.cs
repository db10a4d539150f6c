using UniLinq;
using UnityEngine;


/// <summary>
/// Response wrapper carrying the areas of a field and where the player stands.
/// </summary>
public class AreaMapListRes : BaseMsgPackDataRes
{
	public AreaMapDataModel[] areaMapList;
	public LatestPositionModel latestPosition;
}
