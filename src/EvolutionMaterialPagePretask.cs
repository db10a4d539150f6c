/*
 * Queues the atlases and party background for the evolution material page, plus one request for
 * the user's evolution materials. The callback stores the material data in the DataBase singleton
 * on success; otherwise it logs the server status and error message.
 */
using System.Collections.Generic;
using UnityEngine;

public class EvolutionMaterialPagePretask : ConnectionTask {

	public EvolutionMaterialPagePretask() {}

	public override void OnStartConnection()
	{
		var atlasList = new List<string> {
			"party_edit_page.png",
			"Material_Page.png",
			"party_common_parts.png",
			"Item_Img.png"
		};
		AddTextureList("atlas", atlasList);

        var partyEditPageImageList = new List<string>
        {
            "bg_party.jpg"
        };
        AddTextureList("party_edit_page", partyEditPageImageList);

		AddApiRequest(MsgPackDataAPI.CreateConnection<EvolutionMaterialRes>(
			"/user/get_user_evolution_material_data",
			OnReceiveEvolutionMaterial));

	}

	void OnReceiveEvolutionMaterial(EvolutionMaterialRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel(res.userEvolutionMaterialData);
		} else {
            Debug.LogWarning("server error: ["+res.header.status+"]"+res.header.errorMessage);
		}
	}
}
