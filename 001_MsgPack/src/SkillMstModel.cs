using UnityEngine;

public class SkillMstModel : ScriptableObject
{
	public string statement;
	public new string name;
}
