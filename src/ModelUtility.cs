/*
 * When one of four page types is cleaned up, this deletes the cached SummonFieldSummaryModel array
 * from the database singleton.
 */
using System.Collections.Generic;


static public class ModelUtility
{



    static Dictionary<string, int> cleanUpPages;
    /// <summary>
    /// 指定したページのmodelを解放する
    /// Memo: CleanUpAllの代わり
    /// </summary>
    /// <param name="page"></param>
    static public void CleanUp(PageRoot page)
    {
        // Matches on the runtime class name, so renaming one of these page classes drops it from
        // the switch without any compile error.
        switch (page.GetType().Name)
        {
            case "BattleMainPage":
            case "EnhancementPage":
            case "SummonEffectPage":
            case "EvolutionEffectPage":

                Singleton<DataBase>.Instance.DeleteModel<SummonFieldSummaryModel[]>();

                break;
            default:
                break;
        }
    }
}
