using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the unit detail page for the unit stored in UnitSelectedModel (an owned unit, a summoned
/// unit or a collection entry): its full image and dot character, its materia image, its stories,
/// the level table and the user.
/// </summary>
public class UnitDetailPretask : ConnectionTask
{
	/// <summary>
	/// isSendSummon opens the page in its summon-result layout; like the other pretasks, this sets
	/// the page's static setting when the task is made.
	/// </summary>
	public UnitDetailPretask(bool isSendSummon = false)
	{
		UnitDetailPageController.IsSendSummon = isSendSummon;
	}

	/// <summary>
	/// The same flag given as a number (0: not from summon), as the collection passes it.
	/// </summary>
	public UnitDetailPretask(int sendSummon) : this(sendSummon != 0)
	{
	}

	public override void OnStartConnection()
	{
		AddTextureList("atlas", new List<string> { "Unit_Detail_Page.png", "unit_base.png", "Unit_Page.png", "Item_Img.png" }, false);
		AddTextureList("party_edit_page", new List<string> { "bg_party.jpg" }, false);

		var images = new List<string>();
		var characters = new List<string>();
		int unitMstId = 0;
		UnitSelectedModel selected = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
		if (selected != null) {
			if (selected.collectionModel != null) {
				CollectionDetailModel collection = selected.collectionModel;
				foreach (UnitDetailModel detail in new[] { collection.unitDetail, collection.evolutionUnitDetail1, collection.evolutionUnitDetail2, collection.evolutionUnitDetail3, collection.evolutionUnitDetail4 }) {
					if (detail == null || string.IsNullOrEmpty(detail.img)) continue;
					images.Add(detail.img + ".png");
					characters.Add(detail.assetName);
				}
				unitMstId = collection.unitDetail.unitMstId;
			} else if (selected.unitModel != null && selected.unitModel.unitMst != null) {
				UnitSimpleModel unit = selected.unitModel;
				images.Add(unit.unitMst.img + ".png");
				characters.Add(unit.unitMst.assetName);
				if (unit.materia > 0 && unit.materiaMst != null) {
					AddTextureList("item/material", new List<string> { unit.materiaMst.img + ".jpg" }, false);
				}
				unitMstId = unit.unitMst.unitMstId;
			} else if (selected.unitMstModel != null) {
				images.Add(selected.unitMstModel.img + ".png");
				characters.Add(selected.unitMstModel.assetName);
				unitMstId = selected.unitMstModel.unitMstId;
			}
		}
		AddTextureList("unit/full", images, false);
		AddAssetbundleList("lightcharacter", characters, true, false);

		// The stories belong to the shown unit, so the stored ones are always replaced.
		Singleton<DataBase>.Instance.DeleteModel<UnitStoryMstModel[]>();
		if (unitMstId > 0) {
			AddApiRequest(MsgPackDataAPI.CreateConnection<UnitStoryListRes>("/unit/get_unit_story_list?unit_mst_id=" + unitMstId, OnReceiveUnitStoryList));
		}

		GetData<UnitGetUnitLevelMstRequest, LevelMstListModel>(null);
		GetData<UnitGetUnitUnionMstRequest, UnitUnionMstModel>(null);
		GetData<UserRequest, UserDataModel>(null);
	}

	private void OnReceiveUnitStoryList(UnitStoryListRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<UnitStoryMstModel[]>(res.unitStoryList);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
