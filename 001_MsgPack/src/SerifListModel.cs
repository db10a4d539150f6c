using UnityEngine;

public class SerifListModel : ScriptableObject
{
	public SerifDetailModel[] serifList;
}
