/*
 * Shows an item icon chosen by CategoryId once Init is called after the public fields are set; a
 * CategoryId of 0 leaves everything unchanged. The unit, material and boost categories draw a
 * texture. That texture is taken from TextureListModel when already loaded; otherwise it is
 * hidden, queued on BackgroundLoader and shown by the matching callback when the download ends.
 * The other handled categories set a sprite name, and GetSprite shows whether the item was
 * obtained.
 */
using UnityEngine;

/// <summary>
/// アイテムアイコンコントローラ
/// </summary>
public class ItemIconController : UIControllerBase
{
    /// <summary>
    /// Chooses the icon kind in Init, where 0 means Init does nothing.
    /// </summary>
    public int CategoryId;

    /// <summary>
    /// Read only for CategoryId 9, as the key for the evolution material sprite.
    /// </summary>
    public int ObjectId;

    /// <summary>
    /// Only the value 1 shows GetSprite; any other value hides it.
    /// </summary>
    public int isGet;
    
    /// <summary>
    /// Base file name; Init adds ".png" for unit icons and ".jpg" for material and boost items.
    /// </summary>
    public string CardImg;

    public UITexture ItemTexture;
    
    public UISprite ItemSprite;
    
    public UISprite GetSprite;
    
    
    void OnEnable()
    {
        SetAtlasTexture();
    }
    
    public void Init()
    {
        string spriteName = null;
        TextureModel t = null;
        if (CategoryId != 0) {
            switch (CategoryId) {
            //ユニット
            case 1:
                ItemTexture.enabled = true;
                ItemSprite.enabled = false;
                t = TextureListModel.GetTextureModel("unit/icon", CardImg + ".png");
                // A loaded texture is used at once; otherwise the texture stays hidden until
                // OnUnitTextureDLFinished swaps it in.
                if( t != null && t.Texture != null ) {
                    ItemTexture.mainTexture = t.Texture;
                } else {
                    // 先にパーティ編成での画像を読んでしまったときはDLに行かない
                    ItemTexture.enabled = false;
                    // DLで取得したテクスチャを切り替える
                    BackgroundLoader.AddTexture("unit/icon", CardImg + ".png", true);
                    BackgroundLoader.StartLoad(OnUnitTextureDLFinished);
                }
                break;
            //アクセサリー
            case 2:
                ItemTexture.enabled = false;
                ItemSprite.enabled = true;
                // Accessories get an empty sprite name.
                ItemSprite.spriteName = string.Empty;
                break;
            //課金
            case 3:
                ItemTexture.enabled = false;
                ItemSprite.enabled = true;
                ItemSprite.spriteName = ItemIconUtility.CATEGORY_PURCASE_MONEY_PIC;                
                break;
            //無課金
            case 4:
                ItemTexture.enabled = false;
                ItemSprite.enabled = true;
                ItemSprite.spriteName = ItemIconUtility.CATEGORY_VIRTUAL_MONEY_PIC;                
                break;
            //召喚
            case 5:
                ItemTexture.enabled = false;
                ItemSprite.enabled = true;
                ItemSprite.spriteName = ItemIconUtility.CATEGORY_GACHA_POINT_PIC;                
                break;
            //メダル
            case 6:
                ItemTexture.enabled = false;
                ItemSprite.enabled = true;
                ItemSprite.spriteName = ItemIconUtility.CATEGORY_MEDAL_PIC;
                break;
            //進化点
            case 7:
                ItemTexture.enabled = false;
                ItemSprite.enabled = true;
                ItemSprite.spriteName = ItemIconUtility.CATEGORY_UNIT_GROWTH_POINT_PIC;
                break;
            //強化素材
            case 8:
                ItemTexture.enabled = true;
                ItemSprite.enabled = false;
                // Materials follow the unit pattern but read from item/material with a ".jpg" name
                // and finish in OnMaterialTextureDLFinished.
                t = TextureListModel.GetTextureModel("item/material", CardImg + ".jpg");
                if( t != null && t.Texture != null ) {
                    ItemTexture.mainTexture = t.Texture;
                } else {
                    // 先にパーティ編成での画像を読んでしまったときはDLに行かない
                    ItemTexture.enabled = false;
                    // DLで取得したテクスチャを切り替える
                    BackgroundLoader.AddTexture("item/material", CardImg + ".jpg", true);
                    BackgroundLoader.StartLoad(OnMaterialTextureDLFinished);
                }
                break;
            // ブーストアイテム
            case 12:
                ItemTexture.enabled = true;
                ItemSprite.enabled = false;
                // Boost items do the same from item/boost and finish in
                // OnBoostItemTextureDLFinished.
                t = TextureListModel.GetTextureModel("item/boost", CardImg + ".jpg");
                if( t != null && t.Texture != null ) {
                    ItemTexture.mainTexture = t.Texture;
                } else {
                    // 先にパーティ編成での画像を読んでしまったときはDLに行かない
                    ItemTexture.enabled = false;
                    // DLで取得したテクスチャを切り替える
                    BackgroundLoader.AddTexture("item/boost", CardImg + ".jpg", true);
                    BackgroundLoader.StartLoad(OnBoostItemTextureDLFinished);
                }
                break;
            //進化素材
            case 9:
                ItemTexture.enabled = false;
                ItemSprite.enabled = true;
                // An ObjectId missing from the table leaves spriteName null, because TryGetValue
                // sets the out value to its default.
                ItemIconUtility.CATEGORY_EVO_MATERIA_PIC.TryGetValue(ObjectId, out spriteName);
                ItemSprite.spriteName = spriteName;                
                break;
            //NoItem
            case 99:
                // Cases 99 and 90 change only the sprite name and keep whichever of texture and
                // sprite was enabled before.
                ItemSprite.spriteName = "icon_noitem";
                break;
            //スキルレベルのみ
            case 90:
                ItemSprite.spriteName = "item_skill";
                break;
            // Unknown categories change nothing but still reach the isGet check below.
            default:
                break;
            }
            //取得済
            if (isGet == 1){
                GetSprite.enabled = true;
            } else {
                GetSprite.enabled = false;
            }
        }
    }
    
    void OnUnitTextureDLFinished()
    {
        // After the download, the texture is read again from TextureListModel with the same folder
        // and name that Init queued, and only then enabled.
        TextureModel t = TextureListModel.GetTextureModel("unit/icon", CardImg + ".png");
        ItemTexture.mainTexture = t.Texture;
        ItemTexture.enabled = true;
    }

    void OnMaterialTextureDLFinished()
    {
        // Same step for materials, using the ".jpg" name in item/material.
        TextureModel t = TextureListModel.GetTextureModel("item/material", CardImg + ".jpg");
        ItemTexture.mainTexture = t.Texture;
        ItemTexture.enabled = true;
    }

    void OnBoostItemTextureDLFinished()
    {
        // Same step for boost items, using the ".jpg" name in item/boost.
        TextureModel t = TextureListModel.GetTextureModel("item/boost", CardImg + ".jpg");
        ItemTexture.mainTexture = t.Texture;
        ItemTexture.enabled = true;
    }
}
