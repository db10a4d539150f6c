/*
 * Maps numeric item category IDs, plus an object ID for the two materia categories, to display
 * names and icon sprite names. Categories 3 to 7 have one fixed picture name each and a hard-coded
 * name in GetItemName. Materia and evolution materia names come from dictionaries that the static
 * constructor fills through initDic before the class is first used. Dictionary keys come in groups
 * of ten: the tens digit picks a family (an element, or a materia kind) and the units digit picks
 * the tier or variant. GetItemName reads only the two name dictionaries; the picture dictionaries
 * are public and this class does not read them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 各アイテムのIconデータ取得ユーティリティクラス
/// </summary>
public static class ItemIconUtility
{

    /// <summary>Unit</summary>
    public const int CATEGORY_UNIT = 1;
    /// <summary>Item</summary>
    public const int CATEGORY_ITEM = 2;
    /// <summary>課金石</summary>
    public const int CATEGORY_PURCASE_MONEY = 3;
    /// <summary>ゴールド（仮想通貨）</summary>
    public const int CATEGORY_VIRTUAL_MONEY = 4;
    /// <summary>ガチャポイント</summary>
    public const int CATEGORY_GACHA_POINT = 5;
    /// <summary>メダル</summary>
    public const int CATEGORY_MEDAL = 6;
    /// <summary>強化ポイント</summary>
    public const int CATEGORY_UNIT_GROWTH_POINT = 7;
    /// <summary>マテリア</summary>
    public const int CATEGORY_MATERIA = 8;
    /// <summary>進化マテリア</summary>
    public const int CATEGORY_EVO_MATERIA = 9;
    /// <summary>強化ポイントアイテム</summary>
    public const int CATEGORY_BOOST_ITEM = 12;
    /// <summary>アイテムなし</summary>
    public const int CATEGORY_NOITEM = 99;
    /// <summary>スキル</summary>
    public const int CATEGORY_SKILL = 90;

    /// <summary>
    /// One picture name for each of categories 3 to 7, where every item in the category looks the
    /// same; unit, item and both materia categories have no entry here.
    /// </summary>
    public static readonly string CATEGORY_PURCASE_MONEY_PIC = "item_summonblock";
    public static readonly string CATEGORY_VIRTUAL_MONEY_PIC = "item_gold";
    public static readonly string CATEGORY_GACHA_POINT_PIC = "item_summonpt";
    public static readonly string CATEGORY_MEDAL_PIC = "item_medal";
    public static readonly string CATEGORY_UNIT_GROWTH_POINT_PIC = "icon_powerup";

    /// <summary>
    /// Picture dictionaries keyed by object ID; initDic adds nothing to the item dictionary, so it
    /// starts empty.
    /// </summary>
    public static Dictionary<int, string> CATEGORY_ITEM_PIC = new Dictionary<int, string>();
    public static Dictionary<int, string> CATEGORY_MATERIA_PIC = new Dictionary<int, string>();
    public static Dictionary<int, string> CATEGORY_EVO_MATERIA_PIC = new Dictionary<int, string>();

    /// <summary>
    /// Name dictionaries use the same keys as the matching picture dictionaries, so one object ID
    /// finds both a name and an icon; Dictionary.Add throws on a duplicate key, so any new entry
    /// needs a key that is not already used.
    /// </summary>
    public static Dictionary<int, string> CATEGORY_MATERIA_NAME = new Dictionary<int, string>();
    public static Dictionary<int, string> CATEGORY_EVO_MATERIA_NAME = new Dictionary<int, string>();

    /// <summary>
    /// C# runs a static constructor once, before any static member is first used, and after the
    /// field initializers have created the empty dictionaries, so GetItemName never sees unfilled
    /// tables.
    /// </summary>
    static ItemIconUtility()
    {
        initDic();
    }

    /// <summary>
    /// Returns null for unit, item, boost item and any category with no case; ObjectId matters only
    /// for the two materia categories, and its default of 0 is not a key in either dictionary.
    /// </summary>
    public static string GetItemName(int CategoryId, int ObjectId = 0)
    {
        string ItemName = null;

        switch (CategoryId)
        {
            case CATEGORY_UNIT:
                break;

            case CATEGORY_ITEM:
                break;

            case CATEGORY_PURCASE_MONEY:
                ItemName = "召喚石";
                break;

            case CATEGORY_VIRTUAL_MONEY:
                ItemName = "ゴールド";
                break;

            case CATEGORY_GACHA_POINT:
                ItemName = "サモンポイント";
                break;

            case CATEGORY_MEDAL:
                ItemName = "メダル";
                break;

            case CATEGORY_UNIT_GROWTH_POINT:
                ItemName = "強化ポイント";
                break;

            case CATEGORY_MATERIA:
                // TryGetValue writes null into ItemName when the key is missing, so an unknown
                // materia ID, such as 5 or 37, returns null.
                CATEGORY_MATERIA_NAME.TryGetValue(ObjectId, out ItemName);
                break;

            case CATEGORY_EVO_MATERIA:
                ItemName = "進化の紋章・";

                string EvoItemName = null;
                CATEGORY_EVO_MATERIA_NAME.TryGetValue(ObjectId, out EvoItemName);

                // Appending a null string adds nothing, so an unknown ID returns just the prefix,
                // while ObjectId 12 returns the prefix followed by the character stored under key
                // 12.
                ItemName += EvoItemName;
                break;

            case CATEGORY_BOOST_ITEM:
                break;
        }

        return ItemName;
    }

    /// <summary>
    /// Called only from the static constructor; a second call would throw on its first Add, because
    /// the keys are already present.
    /// </summary>
    private static void initDic()
    {
        /***** 進化マテリア *****/
        CATEGORY_EVO_MATERIA_PIC.Add(1, "fire_1");
        // Evolution materia keys are 1-5, 11-15, 21-25, 31-35 and 41-45, one tens group per
        // element and tiers 1 to 5, so ObjectId 23 is the wind tier-3 picture.
        CATEGORY_EVO_MATERIA_PIC.Add(2, "fire_2");
        CATEGORY_EVO_MATERIA_PIC.Add(3, "fire_3");
        CATEGORY_EVO_MATERIA_PIC.Add(4, "fire_4");
        CATEGORY_EVO_MATERIA_PIC.Add(5, "fire_5");

        CATEGORY_EVO_MATERIA_PIC.Add(11, "water_1");
        CATEGORY_EVO_MATERIA_PIC.Add(12, "water_2");
        CATEGORY_EVO_MATERIA_PIC.Add(13, "water_3");
        CATEGORY_EVO_MATERIA_PIC.Add(14, "water_4");
        CATEGORY_EVO_MATERIA_PIC.Add(15, "water_5");

        CATEGORY_EVO_MATERIA_PIC.Add(21, "wind_1");
        CATEGORY_EVO_MATERIA_PIC.Add(22, "wind_2");
        CATEGORY_EVO_MATERIA_PIC.Add(23, "wind_3");
        CATEGORY_EVO_MATERIA_PIC.Add(24, "wind_4");
        CATEGORY_EVO_MATERIA_PIC.Add(25, "wind_5");

        CATEGORY_EVO_MATERIA_PIC.Add(31, "bright_1");
        CATEGORY_EVO_MATERIA_PIC.Add(32, "bright_2");
        CATEGORY_EVO_MATERIA_PIC.Add(33, "bright_3");
        CATEGORY_EVO_MATERIA_PIC.Add(34, "bright_4");
        CATEGORY_EVO_MATERIA_PIC.Add(35, "bright_5");

        CATEGORY_EVO_MATERIA_PIC.Add(41, "dark_1");
        CATEGORY_EVO_MATERIA_PIC.Add(42, "dark_2");
        CATEGORY_EVO_MATERIA_PIC.Add(43, "dark_3");
        CATEGORY_EVO_MATERIA_PIC.Add(44, "dark_4");
        CATEGORY_EVO_MATERIA_PIC.Add(45, "dark_5");

        // These names use the same 25 keys as the pictures above; GetItemName adds the stored
        // character after a fixed prefix.
        CATEGORY_EVO_MATERIA_NAME.Add(1, "火");
        CATEGORY_EVO_MATERIA_NAME.Add(2, "炎");
        CATEGORY_EVO_MATERIA_NAME.Add(3, "灼");
        CATEGORY_EVO_MATERIA_NAME.Add(4, "焔");
        CATEGORY_EVO_MATERIA_NAME.Add(5, "爆");

        CATEGORY_EVO_MATERIA_NAME.Add(11, "水");
        CATEGORY_EVO_MATERIA_NAME.Add(12, "冷");
        CATEGORY_EVO_MATERIA_NAME.Add(13, "氷");
        CATEGORY_EVO_MATERIA_NAME.Add(14, "零");
        CATEGORY_EVO_MATERIA_NAME.Add(15, "瀧");

        CATEGORY_EVO_MATERIA_NAME.Add(21, "風");
        CATEGORY_EVO_MATERIA_NAME.Add(22, "空");
        CATEGORY_EVO_MATERIA_NAME.Add(23, "雷");
        CATEGORY_EVO_MATERIA_NAME.Add(24, "嵐");
        CATEGORY_EVO_MATERIA_NAME.Add(25, "閃");

        CATEGORY_EVO_MATERIA_NAME.Add(31, "光");
        CATEGORY_EVO_MATERIA_NAME.Add(32, "輝");
        CATEGORY_EVO_MATERIA_NAME.Add(33, "聖");
        CATEGORY_EVO_MATERIA_NAME.Add(34, "天");
        CATEGORY_EVO_MATERIA_NAME.Add(35, "煌");

        CATEGORY_EVO_MATERIA_NAME.Add(41, "闇");
        CATEGORY_EVO_MATERIA_NAME.Add(42, "影");
        CATEGORY_EVO_MATERIA_NAME.Add(43, "邪");
        CATEGORY_EVO_MATERIA_NAME.Add(44, "獄");
        CATEGORY_EVO_MATERIA_NAME.Add(45, "冥");

        /***** マテリア *****/
        CATEGORY_MATERIA_PIC.Add(1, "rise_attack_up1");
        // Materia keys are 1-4 attack, 11-14 defence, 21-24 recovery, 31-36 six single-level
        // status kinds, and 41-44 limit; numbers in the gaps, such as 15 or 40, have no entry.
        CATEGORY_MATERIA_PIC.Add(2, "rise_attack_up2");
        CATEGORY_MATERIA_PIC.Add(3, "rise_attack_up3");
        CATEGORY_MATERIA_PIC.Add(4, "rise_attack_up4");

        CATEGORY_MATERIA_PIC.Add(11, "rise_defence_up1");
        CATEGORY_MATERIA_PIC.Add(12, "rise_defence_up2");
        CATEGORY_MATERIA_PIC.Add(13, "rise_defence_up3");
        CATEGORY_MATERIA_PIC.Add(14, "rise_defence_up4");

        CATEGORY_MATERIA_PIC.Add(21, "rise_recover_up1");
        CATEGORY_MATERIA_PIC.Add(22, "rise_recover_up2");
        CATEGORY_MATERIA_PIC.Add(23, "rise_recover_up3");
        CATEGORY_MATERIA_PIC.Add(24, "rise_recover_up4");

        CATEGORY_MATERIA_PIC.Add(31, "rise_poison_up");
        CATEGORY_MATERIA_PIC.Add(32, "rise_palsy_up");
        CATEGORY_MATERIA_PIC.Add(33, "rise_curse_up");
        CATEGORY_MATERIA_PIC.Add(34, "rise_rock_up");
        CATEGORY_MATERIA_PIC.Add(35, "rise_blind_up");
        CATEGORY_MATERIA_PIC.Add(36, "rise_silent_up");

        CATEGORY_MATERIA_PIC.Add(41, "limit1");
        CATEGORY_MATERIA_PIC.Add(42, "limit2");
        CATEGORY_MATERIA_PIC.Add(43, "limit3");
        CATEGORY_MATERIA_PIC.Add(44, "limit4");

        // Name keys match the picture keys one for one, so both tables hold the same 22 IDs.
        CATEGORY_MATERIA_NAME.Add(1, "アタックマテリアLv１");
        CATEGORY_MATERIA_NAME.Add(2, "アタックマテリアLv２");
        CATEGORY_MATERIA_NAME.Add(3, "アタックマテリアLv３");
        CATEGORY_MATERIA_NAME.Add(4, "アタックマテリアLv４");

        CATEGORY_MATERIA_NAME.Add(11, "ディフェンスマテリアLv１");
        CATEGORY_MATERIA_NAME.Add(12, "ディフェンスマテリアLv２");
        CATEGORY_MATERIA_NAME.Add(13, "ディフェンスマテリアLv３");
        CATEGORY_MATERIA_NAME.Add(14, "ディフェンスマテリアLv４");
        // The HP names sit at 21 to 24, matching the pictures.
        CATEGORY_MATERIA_NAME.Add(21, "HPマテリアLv１");

        CATEGORY_MATERIA_NAME.Add(22, "HPマテリアLv２");
        CATEGORY_MATERIA_NAME.Add(23, "HPマテリアLv３");
        CATEGORY_MATERIA_NAME.Add(24, "HPマテリアLv４");

        CATEGORY_MATERIA_NAME.Add(31, "ポイズンマテリア");
        CATEGORY_MATERIA_NAME.Add(32, "パラライズマテリア");
        CATEGORY_MATERIA_NAME.Add(33, "カーズマテリア");
        CATEGORY_MATERIA_NAME.Add(34, "ブレイクマテリア");
        CATEGORY_MATERIA_NAME.Add(35, "ブラインドマテリア");
        CATEGORY_MATERIA_NAME.Add(36, "サイレントマテリア");

        CATEGORY_MATERIA_NAME.Add(41, "リミットマテリアLv１");
        CATEGORY_MATERIA_NAME.Add(42, "リミットマテリアLv２");
        CATEGORY_MATERIA_NAME.Add(43, "リミットマテリアLv３");
        CATEGORY_MATERIA_NAME.Add(44, "リミットマテリアLv４");
    }


}
