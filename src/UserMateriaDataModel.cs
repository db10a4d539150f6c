/*
 * Holds the user's materia list and a restrictedLimitMateriaCount value.
 */
using UnityEngine;

public class UserMateriaDataModel : ScriptableObject
{
	public int restrictedLimitMateriaCount;
	public MateriaData[] userMateriaData;
}
