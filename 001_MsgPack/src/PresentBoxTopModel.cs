using UnityEngine;

public class PresentBoxTopModel : ScriptableObject
{
	public PresentDeleteInfoModel presentDeleteInfo;
	public PresentDataModel[] presentList;
	public int unitCount;
	public UserDataModel user;
}
