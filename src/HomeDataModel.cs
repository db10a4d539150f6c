/*
 * Home screen values: dialogue image and text, counts, rank and stamina cap.
 */
using UnityEngine;

public class HomeDataModel : ScriptableObject
{
	public string homeSerifCharaImg;
	public string homeSerifText;
	public int infoNewNum;
	public int presentNumOnCircle;
	public int rank;
	public int staminaMax;
}
