/*
 * Returns a new connection pretask for a page name. Area and quest selection take their IDs from
 * BattleSelectedModel in the database singleton. A name with no case returns null.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 対象画面モデルチェック及びPretask生成ユーティリティクラス
/// </summary>
public class PretaskUtility : MonoBehaviour
{

    static Dictionary<string, int> pretaskPages;


    /// <summary>
    /// 対象ページのネットワーク通信タスク生成
    /// </summary>
    /// <returns>通信タスクインスタンス</returns>
    /// <param name="page_name">ページ名</param>
    public static ConnectionTask getPagePretask( string page_name )
    {
        // The model is fetched on every call, including for page names that do not use it.
        var batleModel = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
        switch (page_name)
        {
            case "home_page":
                return new HomePagePretask(true);
            case "friend_list_page":
                return new FriendListPagePretask();
            case "unit_top_page":
                return new UnitTopPretask(false, 0);
            case "events/event_quest_top_page":
                return new EventQuestTopPagePretask();
            case "summon_top_page":
                return new SummonTopPagePretask(null, false);
            case "area_page":
                // The flag passed here is false, while ReturnFromBattleScene passes true for the
                // area, quest and home pretasks.
                return new AreaPagePretask(batleModel.fieldId, batleModel.worldId, false);
            case "quest_selection_page":
                int questId = batleModel.questId;
                return new QuestSelectionPagePretask(batleModel.areaId, false, questId);
            case "events/event_quest_detail_page":
                return new EventQuestDetailPagePretask();
            case "shop_top_page":
                return new ShopTopPagePretask();
            case "menu_serial_code_page":
                return new MenuSerialCodePagePretask();
            case "menu_invitation_page":
                return new MenuInvitationPagePretask();
            case "mission_top_page":
                return new MissionTopPagePretask();
            case "competition_top_page":
                return new CompetitionTopPagePretask();
        }

        // Callers must handle null for any page name not listed above.
        return null;
    }
}
