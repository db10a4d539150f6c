/*
 * Record pairing an int battle id with its battle type, quest and quest step.
 */
using UnityEngine;

/// <summary>
/// バトルIDのモデル
/// </summary>
public class BattleIdsInfoModel : ScriptableObject
{
	public int battleId;
	public int battleType;
	public int questId;
	public int questStep;
}
