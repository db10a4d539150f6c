/*
 * Holds one success grade. Type starts at 1, so the field's default 0 matches no named grade.
 */
using UnityEngine;

public class SuccessFactorModel : ScriptableObject
{

	public Type eType;

	public enum Type
	{
		SUCCESS = 1,
		SUPER_SUCCESS,
		ULTRA_SUCCESS
	}
}
