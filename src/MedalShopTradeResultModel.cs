/*
 * Trade result: the added unit's details, an info text and user data.
 */
using UnityEngine;

public class MedalShopTradeResultModel : ScriptableObject
{
	public UnitSimpleModel addUnitDetail;
	public string info;
	public UserDataModel userData;
}
