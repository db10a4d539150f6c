using System.Collections.Generic;

/// <summary>
/// Loads the union page for the unit chosen on the unit list (UnitListProperties.SelectedModel):
/// the user, the union master data and the unit's images.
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

		GetDataFromServer<UserRequest, UserDataModel>(null);
		GetData<UnitGetUnitUnionMstRequest, UnitUnionMstModel>(null);

		UnitSimpleModel unit = UnitListProperties.SelectedModel;
		if (unit != null && unit.unitMst != null) {
			AddTextureList("unit/icon", new List<string> { unit.unitMst.img + ".png" }, false);
			AddTextureList("unit/full", new List<string> { unit.unitMst.img + ".png" }, false);
		}
	}
}
