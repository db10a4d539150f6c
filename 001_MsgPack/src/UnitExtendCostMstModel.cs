using UnityEngine;

public class UnitExtendCostMstModel : ScriptableObject
{

}
