using UnityEngine;

public class PlayerParameterMstModel : ScriptableObject
{
	public int accumExp;
	public int maxLevel;
	public int nextExp;
}
