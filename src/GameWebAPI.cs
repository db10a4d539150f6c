/// <summary>
/// Category codes of the web API's item icons (present categoryId).
/// </summary>
public static class GameWebAPI
{
	public static class ItemIconSet
	{
		// The categories whose name comes with the item itself (ItemIconUtility.GetItemName gives none).
		public enum CategoryType
		{
			CHARA = 1,
			GUILD_ACT_ITEM = 2,
			ROSTER_UNIT = 10,
			GUILD_TROUPE_EMBLEM = 11,
			GUILD_PASSPORT = 12
		}
	}
}
