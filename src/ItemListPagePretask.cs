/*
 * Prepares the item list page. The constructor sets the static PageSettings and SendType on
 * ItemListPageController, replacing the given values in two tutorial states. OnStartConnection
 * queues the atlases, the party background and four requests: boost items, evolution materials,
 * materia masters and user materia. Each callback stores its data on success or logs the server
 * error. The boost item and materia master callbacks also queue one .jpg image per entry that has
 * a non-null image name.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemListPagePretask : ConnectionTask {

	/// <summary>
	/// The tutorial checks run first and return early. IsFirstMaterial forces settings 1, and
	/// otherwise a false CanOpenMaterial forces settings 0, both with send type 0. Only outside
	/// both cases are the arguments used, so new ItemListPagePretask(2, 1) then sets 2 and 1. These
	/// statics change as soon as the task is constructed, not when the connection starts.
	/// </summary>
	public ItemListPagePretask(int pageSettings = 0, int sendType = 0) 
	{
		if (TutorialManager.IsFirstMaterial ())
		{
			ItemListPageController.PageSettings = 1;
			ItemListPageController.SendType = 0;
			return;
		}
		if (!TutorialManager.CanOpenMaterial ()) 
		{
			ItemListPageController.PageSettings = 0;
			ItemListPageController.SendType = 0;
			return;
		}
		ItemListPageController.PageSettings = pageSettings;
		ItemListPageController.SendType = sendType;
	}
	
	public override void OnStartConnection()
	{
		// atlas
		{
			var atlasList = new List<string> {
				"unit_base.png",
				"Item_Img.png",
				"item_list_parts.png",
				"unit_base.png",
			};
			AddTextureList("atlas", atlasList);
		}
        var partyEditPageImageList = new List<string>
        {
            "bg_party.jpg"
        };
        AddTextureList("party_edit_page", partyEditPageImageList);

		// boost item
		AddApiRequest(MsgPackDataAPI.CreateConnection<BoostItemInfoRes>(
			"/item_list/boost_item_info",
			OnReceiveBoostItemInfo));
		
		// evolution material
		AddApiRequest(MsgPackDataAPI.CreateConnection<EvolutionMaterialRes>(
			"/user/get_user_evolution_material_data",
			OnReceiveEvolutionMaterial));

		//materiaMst
		AddApiRequest(MsgPackDataAPI.CreateConnection<MateriaMstListRes>(
			"/materia/get_materia_mst_all",
			OnReceiveMateriaMstList));

		//userMateria
		AddApiRequest(MsgPackDataAPI.CreateConnection<MateriaRes>(
			"/user/get_user_materia_data",
			OnReceiveMateria));
	}
	
	// boost item
	void OnReceiveBoostItemInfo(BoostItemInfoRes res) {
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel(res.boostItemInfoData);
			
			// The response is stored as a whole, and its inner array supplies the image names.
			setBoostItemImgTexture (res.boostItemInfoData.boostItemInfoData);
		} else {
            Debug.LogWarning("server error: ["+res.header.status+"]"+res.header.errorMessage);
		}
	}
	
	// material
	void OnReceiveEvolutionMaterial(EvolutionMaterialRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel(res.userEvolutionMaterialData);
		} else {
            Debug.LogWarning("server error: ["+res.header.status+"]"+res.header.errorMessage);
		}
	}
	// materiaMst
	void OnReceiveMateriaMstList(MateriaMstListRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel(res.materiaMstList);
			
			setMateriaImgTexture (res.materiaMstList.materiaMstList);
		} else {
            Debug.LogWarning("server error: ["+res.header.status+"]"+res.header.errorMessage);
		}
	}
	
	// materia
	void OnReceiveMateria(MateriaRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel(res.userMateriaData);
		} else {
            Debug.LogWarning("server error: ["+res.header.status+"]"+res.header.errorMessage);
		}
	}
	
	void setBoostItemImgTexture (BoostItemInfoData[] model)
	{
		var imageList = new List<string> ();
		
		foreach(var boostItemInfo in model) {
			// null check
			if (boostItemInfo.img == null)
				continue;
			imageList.Add(boostItemInfo.img + ".jpg");
		}
		AddTextureList("item/boost", imageList, false);
	}
	
	/// <summary>
	/// Materia master images are queued under "item/material", the same folder the event quest page
	/// uses for material reward icons.
	/// </summary>
	void setMateriaImgTexture (MateriaData[] model)
	{
		var imageList = new List<string> ();
		
		foreach(var materiaInfo in model) {
			// null check
			if (materiaInfo.img == null)
				continue;
			imageList.Add(materiaInfo.img + ".jpg");
		}
		AddTextureList("item/material", imageList, false);
	}
}
