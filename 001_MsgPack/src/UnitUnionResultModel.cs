using UnityEngine;

public class UnitUnionResultModel : ScriptableObject
{

}
