using UnityEngine;

/// <summary>
/// Where the player last stood on the map.
/// </summary>
public class LatestPositionModel : ScriptableObject
{
	/// <summary>
	/// 1(normal) or 9(vesion up).
	/// </summary>
	public int latestType;
	
	/// <summary>
	/// Used together with latestMassId to locate the player.
	/// </summary>
	public int latestAreaId;
	/// <summary>
	/// Refers to a massId from AreaMassDataModel.
	/// </summary>
	public int latestMassId;
}
