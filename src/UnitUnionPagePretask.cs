using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the union page for the unit chosen on the unit list (UnitListProperties.SelectedModel):
/// the user, the union master data and the unit's images; a union confirmed there (DoUnion) is run first.
/// </summary>
public class UnitUnionPagePretask : ConnectionTask
{
	public UnitUnionPagePretask()
	{
	}

	public override void OnStartConnection()
	{
		AddTextureList("atlas", new List<string> { "unit_base.png", "Unit_Page.png", "Unit_Detail_Page.png" }, false);
		AddTextureList("party_edit_page", new List<string> { "bg_party.jpg" }, false);

		UnitSimpleModel unit = UnitListProperties.SelectedModel;
		// The union confirmed on the unit list (DoUnion) runs first, so the user read after it shows its cost.
		if (UnitListProperties.DoUnion && unit != null) {
			UnitListProperties.DoUnion = false;
			var ids = new List<string>();
			foreach (UnitSimpleModel material in UnitListProperties.SelectList) ids.Add(material.unitDataId.ToString());
			AddApiRequest(MsgPackDataAPI.CreateConnection<UnitUnionRes>("/unit/union?base_unit_data_id=" + unit.unitDataId + "&material_unit_data_ids=" + string.Join(",", ids.ToArray()), OnReceiveUnion));
		}
		GetDataFromServer<UserRequest, UserDataModel>(null);
		GetData<UnitGetUnitUnionMstRequest, UnitUnionMstModel>(null);

		if (unit != null && unit.unitMst != null) {
			AddTextureList("unit/icon", new List<string> { unit.unitMst.img + ".png" }, false);
			AddTextureList("unit/full", new List<string> { unit.unitMst.img + ".png" }, false);
		}
	}

	// The result plays on the page (playAnimation) against the unit before it (BeforeSelectedModel);
	// the materials are gone, so the stored unit list is stale.
	private void OnReceiveUnion(UnitUnionRes res)
	{
		if (!res.header.IsSuccess()) {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			return;
		}
		Singleton<DataBase>.Instance.SetModel<UnitUnionResultModel>(res.union);
		UnitListProperties.SelectedModel = res.union.afterBaseUnitData;
		UnitUnionPageController.playAnimation = true;
		UnitListProperties.clearSelectList();
		UnitListModel unitList = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		if (unitList != null) unitList.needGetApi = true;
	}
}
