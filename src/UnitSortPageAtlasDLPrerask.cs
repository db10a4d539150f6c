using System.Collections.Generic;

/// <summary>
/// Loads only the atlases the additive sort popup uses.
/// </summary>
public class UnitSortPageAtlasDLPrerask : ConnectionTask {
	public UnitSortPageAtlasDLPrerask () {
	}

	public override void OnStartConnection () {
		List<string> itemList = new List<string>();
		itemList.Add ("unit_sort.png");
		itemList.Add ("popup_page_parts.png");
		AddTextureList ("atlas", itemList, false);
	}
}
