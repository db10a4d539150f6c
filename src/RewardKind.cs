/// <summary>
/// BattleEffectModel.rewardKind: none, or the reward for clearing every quest (otherwise the one for
/// getting every drop).
/// </summary>
public static class RewardKind
{
	public const int None = BattleEffectModel.rewardKindNone;
	public const int Quest = BattleEffectModel.rewardKindClear;
}
