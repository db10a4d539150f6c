using UnityEngine;

/// <summary>
/// Name and text of a skill.
/// </summary>
public class SkillMstModel : ScriptableObject
{
	public string statement;
	public string name;
}
