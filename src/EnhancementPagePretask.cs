using System.Collections.Generic;

/// <summary>
/// Loads the enhancement pages (base card choice and enhancement): the user, the user's units with
/// their icons, the level table and the union master data.
/// </summary>
public class EnhancementPagePretask : ConnectionTask
{
	public EnhancementPagePretask()
	{
	}

	public override void OnStartConnection()
	{
		AddTextureList("atlas", new List<string> { "enhancement_page.png", "unit_base.png", "Unit_Page.png", "unit_sort.png" }, false);
		AddTextureList("party_edit_page", new List<string> { "bg_party.jpg" }, false);

		GetDataFromServer<UserRequest, UserDataModel>(null);
		// A list marked stale (needGetApi, e.g. after an enhancement) is fetched again.
		UnitListModel unitList = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		if (unitList != null && unitList.needGetApi) {
			Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
		}
		GetData<UnitGetUnitListRequest, UnitListModel>(OnReceiveUnitList);
		GetData<UnitGetUnitLevelMstRequest, LevelMstListModel>(null);
		GetData<UnitGetUnitUnionMstRequest, UnitUnionMstModel>(null);
	}

	private void OnReceiveUnitList(UnitListModel model)
	{
		var icons = new List<string>();
		foreach (UnitSimpleModel unit in model.unitList) icons.Add(unit.unitMst.img + ".png");
		AddTextureList("unit/icon", icons, false);
	}
}
