using UnityEngine;

public class BattleResultReq : ScriptableObject
{
	public BattleResultModel battleResult;
}
