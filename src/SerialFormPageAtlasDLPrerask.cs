/*
 * Queues the two atlas textures the serial input form needs, without any API request.
 */
using System.Collections.Generic;

public class SerialFormPageAtlasDLPrerask : ConnectionTask {
	public SerialFormPageAtlasDLPrerask () {
	}

	public override void OnStartConnection () {
		List<string> itemList = new List<string>();
		itemList.Add ("unit_sort.png");
		itemList.Add ("popup_page_parts.png");
		AddTextureList ("atlas", itemList, false);
	}
}
