using UnityEngine;

public class UnlockSkillModel : ScriptableObject
{
	public int skillMstId;
	public string unitName;
	public new string name;
}
