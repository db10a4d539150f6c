/*
 * Serializable boost item entry holding ids, limits, image, note, count and effect flags.
 */
using UnityEngine;

public class BoostItemInfoData : ScriptableObject
{
	public int boostItemMstId;
	public int effectLimitDate;
	public int effectTarget;
	public string img;
	public long limitTimeCount;
	public string note;
	public int num;
	public int possessionLimit;
	public bool useSimilarEffect;
	public string name;
}
