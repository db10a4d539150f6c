using System.Collections.Generic;

/// <summary>
/// Loads the unit sale page: the user and the user's units with their icons.
/// </summary>
public class UnitSalePretask : ConnectionTask
{
	public UnitSalePretask()
	{
	}

	public override void OnStartConnection()
	{
		AddTextureList("atlas", new List<string> { "unit_base.png", "Unit_Page.png", "unit_sort.png", "popup_page_parts.png" }, false);
		AddTextureList("party_edit_page", new List<string> { "bg_party.jpg" }, false);

		GetDataFromServer<UserRequest, UserDataModel>(null);
		// A list marked stale (needGetApi) is fetched again.
		UnitListModel unitList = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		if (unitList != null && unitList.needGetApi) {
			Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
		}
		GetData<UnitGetUnitListRequest, UnitListModel>(OnReceiveUnitList);
	}

	private void OnReceiveUnitList(UnitListModel model)
	{
		var icons = new List<string>();
		foreach (UnitSimpleModel unit in model.unitList) icons.Add(unit.unitMst.img + ".png");
		AddTextureList("unit/icon", icons, false);
	}
}
