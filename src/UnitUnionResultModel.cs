using UnityEngine;

public class UnitUnionResultModel : ScriptableObject
{

	public UnitSimpleModel afterBaseUnitData;
	public SuccessFactorModel successFactor;
	public DividedSkillValueModel dividedSkillValue;

	public static UnitUnionResultModel Get()
	{
		return Singleton<DataBase>.Instance.GetModel<UnitUnionResultModel>();
	}

	/// <summary>
	/// What a limit break of the united unit costs.
	/// </summary>
	public static SellPriceModel GetLimitBreakPrice()
	{
		return Get().afterBaseUnitData.unitMst.limitBreakInfo.price;
	}
}
