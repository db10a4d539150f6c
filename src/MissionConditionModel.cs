using UnityEngine;

/// <summary>
/// Progress of a mission; status compares with MissionCondition.
/// </summary>
public class MissionConditionModel : ScriptableObject
{
	public int status;
}
