/// <summary>
/// Two-valued type with AREA at zero and MASS at one.
/// </summary>
public enum ElatestType
{
	AREA,
	MASS
}
