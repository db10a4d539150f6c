/// <summary>
/// Body of /battle/battle_result.
/// </summary>
public class BattleResultReq
{
	public BattleResultModel battleResult;

	public BattleResultReq(BattleResultModel battleResult)
	{
		this.battleResult = battleResult;
	}
}
