using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the evolution material page for the base unit in UnitSelectedModel: its evolution detail
/// (materials, the unit before and after), its dot character, the user and the user's units.
/// </summary>
public class EnvolutionMaterialCardSelectionPagePretask : ConnectionTask
{
	public EnvolutionMaterialCardSelectionPagePretask()
	{
	}

	public override void OnStartConnection()
	{
		AddTextureList("atlas", new List<string> { "evolution_page.png", "unit_base.png", "Unit_Page.png", "Item_Img.png" }, false);
		AddTextureList("party_edit_page", new List<string> { "bg_party.jpg" }, false);

		GetDataFromServer<UserRequest, UserDataModel>(null);
		GetData<UnitGetUnitListRequest, UnitListModel>(null);

		// The detail belongs to the chosen unit, so the stored one is always replaced.
		Singleton<DataBase>.Instance.DeleteModel<UnitEvolutionDetailModel>();
		UnitSelectedModel selected = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
		if (selected != null && selected.unitModel != null) {
			AddApiRequest(MsgPackDataAPI.CreateConnection<UnitEvolutionDetailRes>(
				"/unit/get_evolution_detail?unit_data_id=" + selected.unitModel.unitDataId, OnReceiveEvolutionDetail));
		}
	}

	private void OnReceiveEvolutionDetail(UnitEvolutionDetailRes res)
	{
		if (!res.header.IsSuccess()) {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			return;
		}
		Singleton<DataBase>.Instance.SetModel<UnitEvolutionDetailModel>(res.evolution);
		var icons = new List<string> { res.evolution.unitData.unitMst.img + ".png", res.evolution.unitDataAfterEvolution.unitMst.img + ".png" };
		AddTextureList("unit/icon", icons, false);
		AddAssetbundleList("lightcharacter", new List<string> { res.evolution.unitData.unitMst.assetName }, true, false);
	}
}
