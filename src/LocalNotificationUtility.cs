/*
 * Schedules one local notification for the moment stamina should be full. The code adds the
 * remaining recovery time to the current Unix time, builds a one-element JSON notification list
 * and hands it to the native plugin. RemoveStaminaNotification cancels by the same id string that
 * CreateJson writes.
 */
using System;
using Boomlagoon.JSON;
using NativePlugin;

/// <summary>
/// スタミナ通知ユーティリティクラス
/// </summary>
public class LocalNotificationUtility
{
    /// <summary>
    /// Holds the last JSON built; it is only written and logged here.
    /// </summary>
    private static string json_data;

    public LocalNotificationUtility()
    {

    }

    //1回復でPOWをUPする
    private static int STAMINA_RECOVERY_VAL = 1;
    //何秒毎に回復が起こるか
    private static int STAMINA_RECOVERY_INTERVAL_SEC = 300;

    /// <summary>
    /// stamina is treated as the amount still to recover; for example 10 gives 10 / 1 * 300 = 3000
    /// seconds after now.
    /// </summary>
    public static void SetStaminaNotification(int stamina)
    {
        DateTime origTime = new DateTime(1970, 01, 01, 00, 00, 00);
        int diffTime = (int)(DateTime.UtcNow - origTime).TotalSeconds;
        diffTime += (stamina / STAMINA_RECOVERY_VAL) * STAMINA_RECOVERY_INTERVAL_SEC;

        json_data = CreateJson(diffTime);
        UnityEngine.Debug.Log(json_data);
        NativeInterfacePlugin.SetLocalNotification(json_data);
    }

    private static string CreateJson(int timestamp)
    {
        // Converts the timestamp back to local time; the repeat field is
        // minute|hour|day|month|weekday, and the "d" format writes the weekday as a number, with
        // Sunday as 0.
        DateTime rowTarget = new DateTime(1970, 01, 01, 00, 00, 00).ToLocalTime().AddSeconds(timestamp);
        JSONObject json = new JSONObject();
        JSONObject jsonNotification = new JSONObject();
        JSONArray ary = new JSONArray();
        jsonNotification["id"] = "cross_hp_max";
        jsonNotification["repeat"] = rowTarget.Minute + "|" + rowTarget.Hour + "|" + rowTarget.Day + "|" + rowTarget.Month + "|" + rowTarget.DayOfWeek.ToString("d");
        jsonNotification["start"] = (int)(DateTime.Now.AddHours(-9) - new DateTime(1970, 01, 01, 00, 00, 00)).TotalSeconds;
        // The window ends one recovery interval after the target time.
        jsonNotification["end"] = timestamp + STAMINA_RECOVERY_INTERVAL_SEC;
        jsonNotification["title"] = "クロスサマナー";
        jsonNotification["body"] = "体力が全回復したよ！さぁ冒険へ出発しよう！！";
        ary.Add(jsonNotification);
        json["notifications"] = ary;
        return json.ToString();
    }

    public static void RemoveStaminaNotification()
    {
        NativeInterfacePlugin.RemoveLocalNotification("cross_hp_max");
    }
}
