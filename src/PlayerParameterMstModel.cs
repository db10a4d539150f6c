using UnityEngine;

/// <summary>
/// Player rank table row: exp reached at the rank and exp to the next one.
/// </summary>
public class PlayerParameterMstModel : ScriptableObject
{
	public int accumExp;
	public int maxLevel;
	public int nextExp;
}
