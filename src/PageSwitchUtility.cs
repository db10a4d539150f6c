/*
 * Static helpers for moving into and out of the battle scene and for trimming page history.
 * Returning from battle reads battleType from BattleSelectedModel to choose the target page in
 * main_scene. It queues the needed pretasks on a CommonPretaskProxy, which SwitchScene receives
 * along with a loading effect.
 */
using UnityEngine;

/// <summary>
/// ページ切り替えユーティリティ
/// </summary>
public class PageSwitchUtility : MonoBehaviour
{

    /// <summary>
    /// バトルシーンに移行
    /// </summary>
    public static void GotoBattleScene()
    {
        // Enters the battle page with a loading effect, and BattlePreTask is passed in as the
        // pre-task.
        PageSwitchManager.Instance.SwitchScene("battle_scene", "battle_page", PageSwitchManager.Effect.Loading, 
                                                        new BattlePreTask());
    }

    /// <summary>
    /// バトルシーンから戻る
    /// </summary>
    public static void ReturnFromBattleScene()
    {
        // Pretasks are added to the proxy before SwitchScene is called; each case adds its own.
        var preTasks = new CommonPretaskProxy();
        var battleInfo = BattleSelectedModel.Get();
        switch(battleInfo.battleType)
        {
            case BattleType.QUEST:
                // A quest returns to quest selection using the area and quest IDs stored in the
                // model, and the home pretask is queued as well.
                preTasks.AddPreTask(new QuestSelectionPagePretask(battleInfo.areaId, true, battleInfo.questId));
                preTasks.AddPreTask(new HomePagePretask(true));
                PageSwitchManager.Instance.SwitchScene("main_scene", "quest_selection_page", PageSwitchManager.Effect.Loading, preTasks);
                break;
            case BattleType.BOSS:
                Debug.LogError("Boss戦リザルト通信未実装");
                break;
            // Event and extra-event battles use the same page and the same pretask.
            case BattleType.EVENT:
                preTasks.AddPreTask(new EventQuestDetailPagePretask());
                PageSwitchManager.Instance.SwitchScene("main_scene", "events/event_quest_detail_page", PageSwitchManager.Effect.Loading, preTasks);
                break;
            case BattleType.EXTRA_EVENT:
                preTasks.AddPreTask(new EventQuestDetailPagePretask());
                PageSwitchManager.Instance.SwitchScene("main_scene", "events/event_quest_detail_page", PageSwitchManager.Effect.Loading, preTasks);
                break;
            case BattleType.TRIAL:
                var t = BattleSelectedModel.Get();
                string page = "area_page";
                // A trial returns to the area page using the field and world IDs from the model.
                preTasks.AddPreTask(new AreaPagePretask(battleInfo.fieldId, battleInfo.worldId, true));
                preTasks.AddPreTask(new HomePagePretask(true));
                PageSwitchManager.Instance.SwitchScene("main_scene", page, PageSwitchManager.Effect.Loading, preTasks);
                break;

            case BattleType.BEAST:
                preTasks.AddPreTask(new EventQuestTopPagePretask());
                PageSwitchManager.Instance.SwitchScene("main_scene", "events/event_quest_top_page", PageSwitchManager.Effect.Loading, preTasks);
                break;

            // An unlisted battle type only logs an error; no scene switch takes place.
            default:
                Debug.LogError("サポートしてないバトルタイプ！");
                break;
        }
    }

    /// <summary>
    /// 現在のPageHistoryスタックから、指定したページのスタックのみを全部破棄する
    /// </summary>
    /// <param name="clearPage"></param>
    public static void ClearTheHistoryRecursively(string clearPage)
    {
        // Pops entries while the top of the history equals clearPage and stops at the first entry
        // that differs, so only the run at the top is removed; for example, B, B above A leaves A
        // on top, and the recursion goes one level deep per popped entry.
        string temp = PageRoot.PeekHistory();
        if(temp == clearPage)
        {
            PageRoot.PopHistory();
            ClearTheHistoryRecursively(clearPage);
        }
    }
}
