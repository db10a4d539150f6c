/*
 * Holds an array of boost item entries as a ScriptableObject.
 */
using UnityEngine;

public class BoostItemInfoDataModel : ScriptableObject
{
	public BoostItemInfoData[] boostItemInfoData;
}
