/// <summary>
/// Selects one of three boss death animations: Normal (0), Erase (1) or Gray (2).
/// </summary>
public enum BossDieAnimationType
{
	Normal,
	Erase,
	Gray
}
