using System.Collections.Generic;

/// <summary>
/// Loads the unit list page (union base and material choice): the user, the user's units with
/// their icons and, for the union modes, the union table.
/// </summary>
public class UnitListPretask : ConnectionTask
{
	public UnitListPretask()
	{
	}

	public override void OnStartConnection()
	{
		AddTextureList("atlas", new List<string> { "unit_base.png", "Unit_Page.png", "unit_sort.png" }, false);
		AddTextureList("party_edit_page", new List<string> { "bg_party.jpg" }, false);

		GetDataFromServer<UserRequest, UserDataModel>(null);
		// A list marked stale (needGetApi) is fetched again.
		UnitListModel unitList = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		if (unitList != null && unitList.needGetApi) {
			Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
		}
		GetData<UnitGetUnitListRequest, UnitListModel>(OnReceiveUnitList);
		// The union modes show each unit's union limit from the union table.
		if (UnitListProperties.NeedUnionMst) GetData<UnitGetUnitUnionMstRequest, UnitUnionMstModel>(null);
	}

	private void OnReceiveUnitList(UnitListModel model)
	{
		var icons = new List<string>();
		foreach (UnitSimpleModel unit in model.unitList) icons.Add(unit.unitMst.img + ".png");
		AddTextureList("unit/icon", icons, false);
	}
}
