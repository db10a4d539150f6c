using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's font prefabs (each holding a UIFont), stored in DataBase once loaded.
/// </summary>
public class FontModel : ScriptableObject
{
	public List<GameObject> fontObjList;
}
