/// <summary>
/// Field effect kinds from Normal (0) to GravityForce (6); None and BlackHole are aliases of Normal
/// and GravityForce.
/// </summary>
public enum FieldType
{
	Normal,
	Ice,
	Poison,
	Wind,
	Lava,
	HolyLight,
	GravityForce,
	None = Normal,
	BlackHole = GravityForce
}
