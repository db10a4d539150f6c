using UnityEngine;

/// <summary>
/// The materia type the item list page opens with.
/// </summary>
public class MateriaPageParamModel : ScriptableObject
{
	public int materiaType;
}
