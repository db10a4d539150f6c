/*
 * Holds a single errorCode integer with no interpretation in the code.
 */
using UnityEngine;

public class LoginFailurModel : ScriptableObject
{
	public int errorCode;
}
