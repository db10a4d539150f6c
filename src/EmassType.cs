/// <summary>
/// Three states where CANT is -1, so CAN is 0 and CLEARD is 1.
/// </summary>
public enum EmassType
{
	CANT = -1,
	CAN,
	CLEARD
}
