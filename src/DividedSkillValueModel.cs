using UnityEngine;

/// <summary>
/// Skill levels a union added to the base unit.
/// </summary>
public class DividedSkillValueModel : ScriptableObject
{
	public SkillValueModel super;
	public SkillValueModel esoteric;
}
