/*
 * Holds a limit ring master id and its status code.
 */
using UnityEngine;

public class UserLimitRingModel : ScriptableObject
{
	public int limitRingMstId;
	public int status;
}
