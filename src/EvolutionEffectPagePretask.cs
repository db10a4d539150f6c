/*
 * Queues only the item image atlas for the evolution effect page and sends no server request.
 */
using System.Collections.Generic;
using UnityEngine;

public class EvolutionEffectPagePretask : ConnectionTask {

	public EvolutionEffectPagePretask() {}

	public override void OnStartConnection()
	{
		var atlasList = new List<string> {
			"Item_Img.png",
		};
		AddTextureList("atlas", atlasList);
	}
}
