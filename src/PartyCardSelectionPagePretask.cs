/*
 * Subclass of UnitTopPretask built with base(false, 0). Its start replaces the base start without
 * calling it: it sets both unload flags false and registers only the party background texture.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartyCardSelectionPagePretask : UnitTopPretask {

    //unitTop通過時でれないように
    public PartyCardSelectionPagePretask() : base(false, 0) {
    }

    public override void OnStartConnection() {
        SetUnloadAssetBundleAll(false);
        SetUnloadTextureAll(false, false);

        List<string> textureOtherNames = new List<string>();
        textureOtherNames.Add("bg_party.jpg");
        AddTextureList("party_edit_page", textureOtherNames, false);
    }
}
