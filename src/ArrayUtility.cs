/// <summary>
/// Array helpers; IsNullOrEmpty treats a null array and a zero-length one alike.
/// </summary>
public static class ArrayUtility
{
	public static bool IsNullOrEmpty<T>(T[] array)
	{
		return array == null || array.Length == 0;
	}
}
