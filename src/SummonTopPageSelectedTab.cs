/// <summary>
/// Tabs of the summon top page, eventSummon through medalShop as 0 to 3.
/// </summary>
public enum SummonTopPageSelectedTab
{
	eventSummon,
	areaSummon,
	normalSummon,
	medalShop
}
