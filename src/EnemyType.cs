/// <summary>
/// Enemy categories from Normal (0) to EventBoss (3); BOSS is an alias of Boss and shares value 1.
/// </summary>
public enum EnemyType
{
	Normal,
	Boss,
	GaintBoss,
	EventBoss,
	BOSS = Boss
}
