/// <summary>
/// Integer codes of the wire schema, compared with the int fields of the models.
/// </summary>
public static class MsgPackSchema
{
	// BattleEffectModel.rewardKind
	public static class RewardKind
	{
		public const int None = BattleEffectModel.rewardKindNone;
		public const int QuestClear = BattleEffectModel.rewardKindClear;
	}

	// itemType of rewards; 3 to 7 are the kinds shown with a count.
	public static class ItemCategory
	{
		public const int NONE = 0;
		public const int STONE = 3;
		public const int COIN = 4;
		public const int CHARACTER = 5;
		public const int UNIT = 6;
		public const int BOOST = 7;
	}
}
