/// <summary>
/// Unit sides: Player 0, Enemy 1, Competition 2; PLAYER and Hero share 0, and ENEMY shares 1.
/// </summary>
public enum UnitType
{
	Player,
	Enemy,
	Competition,
	PLAYER = Player,
	Hero = Player,
	ENEMY = Enemy
}
