/*
 * Registers two fixed atlas textures; it sends no API request and stores no model.
 */
using System.Collections.Generic;

public class LoginBonusListPagePretask : ConnectionTask {

    public LoginBonusListPagePretask() {
    }

    public override void OnStartConnection() {
        List<string> textureNames = new List<string>();
        textureNames.Add("login_bonus_parts.png");
        textureNames.Add("Item_Img.png");

        AddTextureList("atlas", textureNames, false);
    }
}
