using UnityEngine;

public class MissionConditionModel : ScriptableObject
{
	public int status;
}
