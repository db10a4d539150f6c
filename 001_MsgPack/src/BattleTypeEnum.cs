/// <summary>
/// unitMst.battleType; 4 is the healer, whose attack shows as healing power.
/// </summary>
public enum BattleTypeEnum
{
	SUPPORTER = 4
}
