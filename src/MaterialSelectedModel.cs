using UnityEngine;

/// <summary>
/// The material picked on the item list, to be used on the unit chosen next.
/// </summary>
public class MaterialSelectedModel : ScriptableObject
{
	public MateriaData selectedMaterialData;
}
