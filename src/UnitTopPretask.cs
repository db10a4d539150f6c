using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the unit top (list) page: the user's units and their icons, or the summon results, and
/// the user's materia when a material is being used.
/// </summary>
public class UnitTopPretask : ConnectionTask
{
	/// <summary>
	/// Normal lists the units; Select lists them to pick one for a party.
	/// </summary>
	public enum Mode
	{
		Normal,
		Select
	}

	public Mode ListMode { get; set; }

	private int pageSettings;

	/// <summary>
	/// isSummon lists the last summon's units (summon settings); otherwise the page works its mode
	/// out from its history. sendType is the page's UnitTopPageController.sendType.
	/// </summary>
	public UnitTopPretask(bool isSummon, int sendType = UnitTopPageController.SEND_TYPE_DEFAULT)
		: this(isSummon ? UnitTopPageController.SUMMON_SETTINGS : UnitTopPageController.DEFAULT_SETTINGS, sendType)
	{
	}

	/// <summary>
	/// Opens the page in the given mode (a UnitTopPageController *_SETTINGS value, e.g. materia).
	/// </summary>
	public UnitTopPretask(int pageSettings) : this(pageSettings, UnitTopPageController.SEND_TYPE_DEFAULT)
	{
	}

	// As ItemListPagePretask does, the page's static settings are set when the task is made.
	private UnitTopPretask(int pageSettings, int sendType)
	{
		this.pageSettings = pageSettings;
		UnitTopPageController.PageSettings = pageSettings;
		UnitTopPageController.sendType = sendType;
		ListMode = Mode.Normal;
	}

	public override void OnStartConnection()
	{
		// A unit picked for a party slot: the page lists the units in its unit select settings.
		if (ListMode == Mode.Select) UnitTopPageController.PageSettings = UnitTopPageController.UNIT_SELECT_SETTINGS;
		AddTextureList("atlas", new List<string> { "unit_base.png", "Unit_Page.png", "unit_sort.png", "Item_Img.png", "Unit_Detail_Page.png" }, false);
		AddTextureList("party_edit_page", new List<string> { "bg_party.jpg" }, false);

		GetDataFromServer<UserRequest, UserDataModel>(null);

		if (pageSettings == UnitTopPageController.SUMMON_SETTINGS) {
			SummonResultModel summonResult = Singleton<DataBase>.Instance.GetModel<SummonResultModel>();
			if (summonResult != null) {
				var icons = new List<string>();
				foreach (UnitMstModel unit in summonResult.summonResultUnitList) icons.Add(unit.img + ".png");
				AddTextureList("unit/icon", icons, false);
			}
			return;
		}

		// A list marked stale (needGetApi) is fetched again.
		UnitListModel unitList = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		if (unitList != null && unitList.needGetApi) {
			Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
		}
		GetData<UnitGetUnitListRequest, UnitListModel>(OnReceiveUnitList);

		if (pageSettings == UnitTopPageController.MATERIA_SETTINGS) {
			MaterialSelectedModel material = Singleton<DataBase>.Instance.GetModel<MaterialSelectedModel>();
			if (material != null && material.selectedMaterialData != null) {
				AddTextureList("item/material", new List<string> { material.selectedMaterialData.img + ".jpg" }, false);
			}
			AddApiRequest(MsgPackDataAPI.CreateConnection<MateriaRes>("/user/get_user_materia_data", OnReceiveMateria));
		}
	}

	private void OnReceiveUnitList(UnitListModel model)
	{
		var icons = new List<string>();
		var materias = new HashSet<string>();
		foreach (UnitSimpleModel unit in model.unitList) {
			icons.Add(unit.unitMst.img + ".png");
			// A material choice compares with the stone each unit already holds.
			if (pageSettings == UnitTopPageController.MATERIA_SETTINGS && unit.materia > 0 && unit.materiaMst != null)
				materias.Add(unit.materiaMst.img + ".jpg");
		}
		AddTextureList("unit/icon", icons, false);
		AddTextureList("item/material", new List<string>(materias), false);
	}

	private void OnReceiveMateria(MateriaRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<UserMateriaDataModel>(res.userMateriaData);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
