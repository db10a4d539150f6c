/*
 * Fills the login bonus sheet each time the page is enabled, reading the LoginBonusResultModel
 * from the DataBase singleton. It blocks back input and moves the page to the 2D popup layer. For
 * every bonus in loginBonusList, it fills the matching slot found by scene path with the reward
 * count, day sprite, reward-type sprite and stamp visibility. It then fills the next-bonus panel.
 * A missing result, today's bonus, list or next bonus ends the method early and leaves the later
 * parts as they were. The touch button only logs.
 */
using System;
using UnityEngine;

/// <summary>
/// ログインボーナス登場演出のコントローラ
/// </summary>
public class LoginBonusDetailPageController : UIControllerBase
{
    /********************************************************
	 * Public変数
	 ********************************************************/
    /// <summary>
    /// 全ページ
    /// </summary>
    public GameObject Page;

    /// <summary>
    /// 周ラベル
    /// </summary>
    public UILabel SheetNumLabel;

    /// <summary>
    /// タッチボタン
    /// </summary>
    public GameObject TouchScreenButton;

    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        if (this.TouchScreenButton != null)
        {
            RegistUIButton(this.TouchScreenButton, "OnTouchScreenButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
    }

    /// <summary>
    /// Start
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// OnEnable
    /// </summary>
    void OnEnable()
    {
        // バックボタンを無効にする
        LayerManager.DisableBackInput();
        LayerManager.ChangeLayerRecursively(this.Page.transform, Config.LAYER_2DPOPUP);

        LoginBonusResultModel resultModel = Singleton<DataBase>.Instance.GetModel<LoginBonusResultModel>();
        if (resultModel == null)
        {
            return;
        }
        // Today's bonus is needed for the sheet label and for the stamp comparison below, so
        // without it nothing is filled.
        if (resultModel.loginBonusToday == null)
        {
            return;
        }

        //周表記
        if (this.SheetNumLabel != null)
        {
            // Shows the sheet number with a lap suffix, e.g. sheet 2 gives "2周目".
            SheetNumLabel.text = resultModel.loginBonusToday.sheet.ToString() + "周目";
        }

        //ボーナス一覧を取得
        LoginBonusMstModel[] bonusListModel = resultModel.loginBonusList;
        if (bonusListModel == null)
        {
            return;
        }
        foreach (LoginBonusMstModel loginBonusMstModel in bonusListModel)
        {
            int step = loginBonusMstModel.step;
            // Slots are located by step number: step 3 maps to Sprite_Item_Bg/Sprite_3_Item. Each
            // listed step therefore needs a matching active object in the scene, because
            // GameObject.Find returns null for inactive or missing ones.
            string prefix = "Sprite_" + step + "_Item";

            //獲得個数を表示
            GameObject itemNumObj = GameObject.Find("Sprite_Item_Bg/" + prefix + "/Label_Reward_Num");
            // The count is wrapped in NGUI color markup, e.g. 500 becomes "[FFD700]500[-]".
            itemNumObj.GetComponentInChildren<UILabel>().text = string.Format("[FFD700]{0}[-]", loginBonusMstModel.rewardNum.ToString());

            //日数を表示
            GameObject daysObj = GameObject.Find("Sprite_Item_Bg/" + prefix + "/Sprite_Days");
            daysObj.GetComponentInChildren<UISprite>().atlas.name = "login_bonus_parts";
            // The day sprite is named by the bare step number, so step 3 uses sprite "3".
            daysObj.GetComponentInChildren<UISprite>().spriteName = loginBonusMstModel.step.ToString();

            //種類(ストーン・ゴールド等)を表示
            GameObject typeObj = GameObject.Find("Sprite_Item_Bg/" + prefix);
            typeObj.GetComponentInChildren<UISprite>().atlas.name = "login_bonus_parts";
            typeObj.GetComponentInChildren<UISprite>().spriteName = getSpriteNameByRewardType(loginBonusMstModel.rewardType);

            // Steps up to and including today's are stamped. With today at step 3, steps 1 to 3
            // show both stamp objects and later steps hide them.
            if (loginBonusMstModel.step <= resultModel.loginBonusToday.step)
            {
                //スタンプを表示
                GameObject.Find("Sprite_Item_Bg/" + prefix + "/Sprite_Stamp").SetActive(true);
                GameObject.Find("Sprite_Item_Bg/" + prefix + "/Sprite_Stamp_back").SetActive(true);
            }
            else
            {
                GameObject.Find("Sprite_Item_Bg/" + prefix + "/Sprite_Stamp").SetActive(false);
                GameObject.Find("Sprite_Item_Bg/" + prefix + "/Sprite_Stamp_back").SetActive(false);
            }
        }

        //次に貰えるログインボーナスを表示
        LoginBonusMstModel loginBonusNext = resultModel.loginBonusNext;
        // Without a next bonus, the next-bonus panel keeps its prefab content.
        if (loginBonusNext == null)
        {
            return;
        }

        //獲得物を表示
        GameObject nextNameObj = GameObject.Find("Sprite_Next_Bonus/Label_Reward_Name");
        // The reward name and count go on two lines, e.g. a count of 10 ends the second line with
        // "×10".
        nextNameObj.GetComponentInChildren<UILabel>().text = string.Format("{0}{1}×{2}", loginBonusNext.rewardName, System.Environment.NewLine, loginBonusNext.rewardNum.ToString());

        //獲得個数を表示
        GameObject nextNumObj = GameObject.Find("Sprite_Next_Bonus/Label_Reward_Num");
        nextNumObj.GetComponentInChildren<UILabel>().text = string.Format("[FFD700]{0}[-]", loginBonusNext.rewardNum.ToString());

        //種類(ストーン・ゴールド等)を表示
        GameObject nextTypeObj = GameObject.Find("Sprite_Next_Bonus/Sprite_Bonus_Bg");
        nextTypeObj.GetComponentInChildren<UISprite>().atlas.name = "login_bonus_parts";
        nextTypeObj.GetComponentInChildren<UISprite>().spriteName = getSpriteNameByRewardType(loginBonusNext.rewardType);

        //日目を表示
        GameObject nextStepObj = GameObject.Find("Sprite_Next_Bonus/Sprite_Bonus_Step");
        nextStepObj.GetComponentInChildren<UISprite>().atlas.name = "login_bonus_parts";
        nextStepObj.GetComponentInChildren<UISprite>().spriteName = loginBonusNext.step.ToString();

    }

    /// <summary>
    /// 報酬タイプからスプライト名を取得
    /// </summary>
    /// <param name="rewardType"></param>
    /// <returns></returns>
    private string getSpriteNameByRewardType(int rewardType)
    {
        string spriteName = string.Empty;
        // Reward types 3 to 7 pick distinct frame sprites. Any other value, including 0 or
        // negatives, falls back to the gold sprite used for type 4.
        switch (rewardType)
        {
            case 3:
                return spriteName + "item_stone";
            case 4:
                return spriteName + "item_gold";
            case 5:
                return spriteName + "item_summon";
            case 6:
                return spriteName + "item_medal";
            case 7:
                return spriteName + "icon_powerup";
            default:
                return spriteName + "item_gold";
        }
    }

    /// <summary>
    /// A pointer down
    /// </summary>
    void OnTouchScreenButtonClicked()
    {
        // Only logs the click; this page takes no other action on touch.
        Debug.Log("OnTouchScreenButtonClicked");
    }

}
