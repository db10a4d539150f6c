/*
 * UI helpers: strip a unit GameObject down to a display-only model, show time elapsed since a
 * timestamp as a Japanese "ago" string or as a whole number of days, and copy text through the
 * native plugin.
 */
using UnityEngine;

/// <summary>
/// UI表示系統ユーティリティクラス
/// </summary>
public class UIControllerUtility
{
    public UIControllerUtility()
    {
    }

    /// <summary>
    /// UI演出に使用するユニットオブジェクトを，必要最低限のものにする．
    /// </summary>
    /// <param name="UnitRoot"></param>
    /// <returns></returns>
    public static GameObject SimplifyUnitObject(GameObject UnitRoot, bool needVoice = false)
    {

        //BattleUnit の削除
        var battleUnit = UnitRoot.GetComponent<BattleUnit>();
        // Changes and returns the same object it is given; Unity's Destroy takes effect at the end
        // of the frame, so removed components still exist until then.
        if (battleUnit != null)
        {
            GameObject.Destroy(battleUnit);
        }

        //当たり判定の削除
        if (UnitRoot.collider2D != null)
        {
            GameObject.Destroy(UnitRoot.collider2D);
        }

        //GameObjectValue2D の削除
        var gameObjectValue2D = UnitRoot.GetComponent<GameObjectValues2D>();
        if (gameObjectValue2D != null)
        {
            GameObject.Destroy(gameObjectValue2D);
        }

        //AIモジュールの削除
        var units = UnitRoot.GetComponents<UnitAIBase>();
        if (units != null)
        {
            for (int i = 0, max = units.Length; i < max; i++) { GameObject.Destroy(units[i]); }
        }

        //戦闘モードスイッチの削除
        var modes = UnitRoot.GetComponents<UnitModeSwitcher>();
        if (modes != null)
        {
            for (int i = 0, max = modes.Length; i < max; i++) { GameObject.Destroy(modes[i]); }
        }

        // The Colliders and Effects children are deactivated, Sounds is destroyed, and Voices is
        // destroyed unless needVoice is true.
        var component = UnitRoot.transform.FindChild("Colliders");
        if (component != null)
        {
            component.gameObject.SetActive(false);
        }
        component = UnitRoot.transform.FindChild("Components");
        component = UnitRoot.transform.FindChild("Effects");
        if (component != null)
        {
            component.gameObject.SetActive(false);
        }
        component = UnitRoot.transform.FindChild("Sounds");
        if (component != null)
        {
            GameObject.Destroy(component.gameObject);
        }

        component = UnitRoot.transform.FindChild("Voices");
        if (component != null && !needVoice)
        {
            GameObject.Destroy(component.gameObject);
        }

        //画像のディレイ演出削除
        component = UnitRoot.transform.FindChild("Sprite");
        if (component != null)
        {
            var imgLagEffect = component.GetComponent<ImageLagEffect>();
            GameObject.Destroy(imgLagEffect);
        }

        //rigidbody2D を固定
        if (UnitRoot.rigidbody2D != null)
        {
            // A kinematic body is not moved by physics, so the unit stays where the UI places it.
            UnitRoot.rigidbody2D.isKinematic = true;
        }

        return UnitRoot;
    }


    /// <summary>
    /// ～時間前に変換
    /// </summary>
    public static string DiffTimeToString(string timeString)
    {
        // Parse throws on text it cannot read; the largest unit whose total is over 1 is used and
        // truncated, so 90 minutes (TotalHours 1.5) gives 1 hour, while exactly 24 hours is not
        // over one day and gives 24 hours.
        string time = "30 minutes ago";
        System.DateTime writeTime = System.DateTime.Parse(timeString);

        System.TimeSpan tmpTime = System.DateTime.Now.Subtract(writeTime);
        double days = tmpTime.TotalDays;
        double hours = tmpTime.TotalHours;
        double minu = tmpTime.TotalMinutes;
        double sec = tmpTime.TotalSeconds;

        if (days > 1)
        {
            time = (int)days + "日前";
        }
        else if (hours > 1)
        {
            time = (int)hours + "時間前";
        }
        else if (minu > 1)
        {
            time = (int)minu + "分前";
        }
        else if (sec > 1)
        {
            time = (int)sec + "秒前";
        }
        else
        {
            // Reached for elapsed time of one second or less, including a timestamp in the future,
            // where every total is negative.
            time = "一秒前";
        }

        return time;
    }

    /// <summary>
    /// ～時間前に変換
    /// </summary>
    public static int DiffTimeToStringForDay(string timeString)
    {
        int retDay = 1;

        // Empty text returns 1; null text is not equal to Empty and goes on to Parse.
        if (timeString == string.Empty)
        {
            return retDay;
        }

        System.DateTime writeTime = System.DateTime.Parse(timeString);

        System.TimeSpan tmpTime = System.DateTime.Now.Subtract(writeTime);
        double day_sec = tmpTime.TotalDays;

        // Rounds elapsed days up: 0.2 gives 1, 1.01 gives 2 and exactly 2.0 gives 2, while a
        // timestamp up to one day in the future gives 0.
        retDay = (int)System.Math.Ceiling(day_sec);

        return retDay;
    }

    /// <summary>
    /// 文字列をコピー
    /// </summary>
    /// <param name="tex"></param>
    public static void CopyToClipBoard(string tex)
    {
        // The text is passed to the native plugin unchanged.
        NativePlugin.NativeInterfacePlugin.SetClipBoard(tex);
    }

}
