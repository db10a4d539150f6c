public class GlobalConst
{
	// Field ids as the server numbers them, from 1.
	public enum FieldID
	{
		KINGDOM_OF_DARKNESS = 1,
		ELEMENT_BIRTHPLACE,
		RISING_SUN_CONTINENT,
		HELLS_OF_ELEMENT
	}
}
