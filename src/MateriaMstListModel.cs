/*
 * Wraps an array of MateriaData records in a single ScriptableObject.
 */
using UnityEngine;

public class MateriaMstListModel : ScriptableObject
{
	public MateriaData[] materiaMstList;
}
