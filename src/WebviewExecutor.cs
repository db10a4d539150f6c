/*
 * Receives messages from the web view as URL-escaped JSON, reads an action name and a data object,
 * and forwards the data by SendMessage to the page controller for that action. Any exception while
 * parsing or dispatching is caught and logged, so none leaves ExecuteMsg.
 */
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

/**
 * WebviewからUnityへの通知ロジック
 */
public class WebviewExecutor : MonoBehaviour {

    private static Dictionary<string, int> actionLog;

    /**
     * Webviewからの通知を処理する
     * 
     * @param msg メッセージ
     */
    public static void ExecuteMsg(string msg) {
        try {
            // The message is URL-unescaped before parsing, e.g. %7B becomes {.
            JSONObject json = JSONObject.Parse(WWW.UnEscapeURL(msg));
            string action = json.GetString("action");
            JSONObject data = json.GetObject("data");

            Debug.Log(action.ToString());
            Debug.Log(data.ToString());

            if (string.IsNullOrEmpty(action)) {
                return;
            }
            // Looked up once because four actions target the summon page; if it is absent those
            // actions do nothing.
            SummonTopPageController summonTopPageController = FindObjectOfType<SummonTopPageController>();
            switch (action) {
                case "SummonStart":         // 選択召喚
                case "SummonMedalExchangeStart":    // メダル交換召喚
                    if (summonTopPageController != null) {
                        // With DontRequireReceiver, a controller lacking the named method ignores
                        // the message instead of raising an error.
                        summonTopPageController.gameObject.SendMessage("ExecuteSummonStart", data, SendMessageOptions.DontRequireReceiver);
                    }
                    break;
                case "MedalTradeStart":     // メダル交換
                    if (summonTopPageController != null) {
                        summonTopPageController.gameObject.SendMessage("ExecuteMedalTradeStart", data, SendMessageOptions.DontRequireReceiver);
                    }
                    break;
                case "RedirectPage":    // 画面遷移
                    HomePageController homePageController = FindObjectOfType<HomePageController>();
                    if (homePageController != null) {
                        homePageController.gameObject.SendMessage("RedirectPage", data, SendMessageOptions.DontRequireReceiver);
                    }
                    break;
                case "CompetitionRedirectPage":    // コロシアム画面遷移
                    CompetitionTopPageController competitionTopPageController = FindObjectOfType<CompetitionTopPageController>();
                    if (competitionTopPageController != null) {
                        competitionTopPageController.gameObject.SendMessage("CompetitionRedirectPage", data, SendMessageOptions.DontRequireReceiver);
                    }
                    break;
                case "StartLoading":        // 読み途中
                    if (summonTopPageController != null) {
                        summonTopPageController.gameObject.SendMessage("WebviewStartLoading", data, SendMessageOptions.DontRequireReceiver);
                    }
                    break;
                case "FinishLoading":       // 読み終わり
                    if (summonTopPageController != null) {
                        summonTopPageController.gameObject.SendMessage("WebviewFinishLoading", data, SendMessageOptions.DontRequireReceiver);
                    }
                    break;
                // Recognized but does nothing, like any unknown action.
                case "SomeActionStart":
                    break;
            }
        } catch (System.Exception exception) {
            Debug.LogError(exception);
        }
    }
}
