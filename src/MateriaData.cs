/*
 * One materia record with master id, type, rank, count, image and texts.
 */
using UnityEngine;

public class MateriaData : ScriptableObject
{
	public int capableRank;
	public string description;
	public string img;
	public int materiaMstId;
	public int num;
	public int type;
	public string name;
}
