/*
 * Fills one entry of the friend select list from a PartnerDataModel when Init is called; with no
 * model set, Init does nothing. It marks the entry as friend or guest, writes the user and leader
 * unit labels and swaps in original and corrected stats when the leader is corrected. It then
 * rebuilds the unit icon under the "Unit" child, with its display mode taken from a stored
 * preference. Each collider child of "Unit" is wired to OnFriendSelectButtonClicked on the scene
 * object named FriendSelectPageController.
 */
using UnityEngine;

/// <summary>
/// フレンド選択ページ要素コントローラーベース
/// </summary>
public class FriendSelectBaseController : UIControllerBase
{
    /// <summary>
    /// フレンドの場合の背景スプライト
    /// </summary>
    public UISprite FriendBackground;
    
    /// <summary>
    /// フレンドアイコン画像
    /// </summary>
    public UISprite IconFriend;

    /// <summary>
    /// ゲストアイコン画像
    /// </summary>
    public UISprite IconGuest;

    /// <summary>
    /// HP補正済みアイコン画像
    /// </summary>
    public UISprite IconArrowHP;

    /// <summary>
    /// ATK補正済みアイコン画像
    /// </summary>
    public UISprite IconArrowATK;

    /// <summary>
    /// DEF補正済みアイコン画像
    /// </summary>
    public UISprite IconArrowDEF;

    /// <summary>
    /// 発動中パートナースキル画像
    /// </summary>
    public UISprite IconPartnerSkill;

    /// <summary>
    /// ユーザー名ラベル
    /// </summary>
    public UILabel UserNameLabel;
    
    /// <summary>
    /// 召喚pt数ラベル
    /// </summary>
    public UILabel SummonPtLabel;

    /// <summary>
    /// 最終ログイン
    /// </summary>
    public UILabel LastLoginLabel;

    /// <summary>
    /// ステータスコンテナ
    /// </summary>
    public GameObject StatusContainer;

    /// <summary>
    /// リーダースキルコンテナ
    /// </summary>
    public GameObject SkillContainer;

    /// <summary>
    /// HPステータスラベル
    /// </summary>
    public UILabel HPNum;

    /// <summary>
    /// ATKステータスラベル
    /// </summary>
    public UILabel ATKNum;

    /// <summary>
    /// DEFステータスラベル
    /// </summary>
    public UILabel DEFNum;

    /// <summary>
    /// 補正済みHPステータスラベル
    /// </summary>
    public UILabel HPNumCorrected;

    /// <summary>
    /// 補正済みATKステータスラベル
    /// </summary>
    public UILabel ATKNumCorrected;

    /// <summary>
    /// 補正済みDEFステータスラベル
    /// </summary>
    public UILabel DEFNumCorrected;

    /// <summary>
    /// スキル名ラベル
    /// </summary>
    public UILabel SkillName;

    /// <summary>
    /// スキル詳細ラベル
    /// </summary>
    public UILabel SkillDetail;

    /// <summary>
    /// フレンドスキル詳細ラベル
    /// </summary>
    public UILabel FriendSkillDetail;

    /// <summary>
    /// ユーザーレベルラベル
    /// </summary>
    public UILabel UserLv;

    /// <summary>
    /// ステータス部召喚ポイント
    /// </summary>
    public UILabel StatusSummonPt;

    /// <summary>
    /// スキル部召喚ポイント
    /// </summary>
    public UILabel SkillSummonPt;
    
    /// <summary>
    /// ユニットベースオブジェクト
    /// </summary>
    public GameObject UnitBase;

    /// <summary>
    /// ユニットスキルポップアップウィンドウ
    /// </summary>
    public GameObject UnitSkillPopupWindowControllerObj;

    /// <summary>
    /// フレンドの場合の背景イメージ名
    /// </summary>
    public string FriendBackgroundName;

    /// <summary>
    /// ゲストの場合の背景イメージ名
    /// </summary>
    public string GuestBackgroundName;
    
    /// <summary>
    /// model_情報モデル
    /// </summary>
    public PartnerDataModel model;
    
    /// <summary>
    /// フレンド選択コントローラー
    /// </summary>
    GameObject friendSelectPageController;

    public void Init()
    {
        if (model != null) {
            if (model.isFriend) {
                // For friends the icon object is activated if needed and the sprite enabled; for
                // guests only the sprite is disabled and the skill texts turn gray.
                if (!IconFriend.gameObject.activeSelf) {
                    IconFriend.gameObject.SetActive(true);
                }
                IconFriend.enabled = true;
            } else {
                IconFriend.enabled = false;
                SkillName.color = Color.gray;
                SkillDetail.color = Color.gray;
            }

            string diffTimeStr = UIControllerUtility.DiffTimeToString(model.userData.updateDate);
            LastLoginLabel.text = diffTimeStr;

            // Concatenating with string.Empty turns the value into text, and a null name gives an
            // empty string.
            UserNameLabel.text = model.userData.name + string.Empty;

            UserLv.text = model.userData.level.ToString();

            SummonPtLabel.text = model.takeBattleGachaPoint + string.Empty;

            HPNum.text = model.leaderUnit.hp + string.Empty;

            ATKNum.text = model.leaderUnit.attack + string.Empty;

            DEFNum.text = model.leaderUnit.defense + string.Empty;

            // Null skill texts become empty strings; otherwise ReplaceNewLine is applied with
            // string.Empty.
            SkillName.text = model.leaderUnit.leaderSkillName == null ? string.Empty : UILabelUtility.ReplaceNewLine(model.leaderUnit.leaderSkillName, string.Empty);

            SkillDetail.text = model.leaderUnit.leaderSkillStatement == null ? string.Empty : UILabelUtility.ReplaceNewLine(model.leaderUnit.leaderSkillStatement, string.Empty);

            // フレンドスキル詳細の設定
            if (FriendSkillDetail != null) {
                // Friends see the leader skill text, while guests get a notice wrapped in NGUI's
                // [ffd11b]…[-] colour tags.
                if (model.isFriend) {
                    FriendSkillDetail.text = SkillDetail.text;
                } else {
                    FriendSkillDetail.text = "[ffd11b]フレンドでないため発動しません[-]";
                }
            }

			// The caption label is optional, and entries without StatusContainer/Label_ATK are
			// left as they are.
			Transform t = transform.FindChild("StatusContainer/Label_ATK");
			if (t != null) {
				// 回復力　回復ユニットだけ表示を変える
				t.gameObject.GetComponent<UILabel>().text = model.leaderUnit.battleType == 4  ? "回復力" : "攻撃力";
			}

            // Both summon point labels show the same value with a leading plus sign, so 5 becomes
            // "+5".
            StatusSummonPt.text = "+" + model.takeBattleGachaPoint;
            SkillSummonPt.text = "+" + model.takeBattleGachaPoint;

            // For a corrected leader, the plain labels get the origin values and the Corrected
            // labels get the current ones in red. For example, hp 1200 with originHp 1000 shows
            // "1000" and "[ff0000]1200[-]". This branch is the only place the arrow icons are
            // turned on.
            if (model.leaderUnit.isCorrected) {
                IconArrowHP.enabled = true;
                IconArrowATK.enabled = true;
                IconArrowDEF.enabled = true;

                HPNumCorrected.text = "[ff0000]" + model.leaderUnit.hp + "[-]";
                ATKNumCorrected.text = "[ff0000]" + model.leaderUnit.attack + "[-]";
                DEFNumCorrected.text = "[ff0000]" + model.leaderUnit.defense + "[-]";
                HPNum.text = model.leaderUnit.originHp.ToString();
                ATKNum.text = model.leaderUnit.originAttack.ToString();
                DEFNum.text = model.leaderUnit.originDefense.ToString();
            }

            if (UnitBase != null) {
                // Old icon children are queued for Destroy, which takes effect at the end of the
                // frame, before a fresh UnitBase copy is added.
                if (transform.FindChild("Unit").gameObject != null) {
                    foreach (Transform oldChild in transform.FindChild("Unit")) {
                        Destroy(oldChild.gameObject);
                    }
                }
                GameObject c = NGUITools.AddChild(transform.FindChild("Unit").gameObject, UnitBase);
                // The copy and all its children are moved to the 2D popup layer.
                LayerManager.ChangeLayerRecursively(c.transform, Config.LAYER_2DPOPUP);
                UnitBaseController unitController = c.GetComponent<UnitBaseController>();
                if (unitController != null)
                {
                    // レベル指定もあるかもしれないので
                    if (model.leaderUnit.originUnitLevel > 0)
                    {
                        // A positive originUnitLevel is written into the model's leader unit
                        // before the icon reads it.
                        model.leaderUnit.unitLevel = model.leaderUnit.originUnitLevel;
                    }

                    //リーダーのinfoだけセットしている
                    unitController.PartyModel = model.leaderUnit;

                    // レアリティ横の表示切替
                    int showTypes = PlayerPrefs.GetInt("friend_select_page_preference", -1);
                    // -1 is the default when the preference key is absent, which keeps the icon's
                    // own showType; any stored value indexes FriendSelectPageController.showTypes.
                    if (showTypes != -1)
                    {
                        unitController.showType = FriendSelectPageController.showTypes[showTypes];
                    }
                    unitController.Init();
                    LongPressTrigger longpress = c.GetComponent<LongPressTrigger>();
                    // The UnitBase copy must carry a LongPressTrigger, as the result is used
                    // without a null check.
                    longpress.enabled = false;
                }

                Transform child = base.gameObject.transform.FindChild("Unit");
                // フレンド選択画面ユニットボタンのイベントを登録
                foreach (Transform unitChild in child) {
                    if (unitChild.gameObject.GetComponent<BoxCollider>() != null) {
                        // The target is found by name once and cached. Unity's bool test on a
                        // GameObject is false once it is destroyed, so a destroyed target is
                        // looked up again.
                        if (!friendSelectPageController) {
                            friendSelectPageController = GameObject.Find("FriendSelectPageController");
                        }
                        // Each child with a BoxCollider sends OnFriendSelectButtonClicked to that
                        // scene object on click.
                        RegistUIButton(unitChild.gameObject, friendSelectPageController, "OnFriendSelectButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "dummy");
                    }
                }
                // The icon is activated only after it is initialised and wired.
                c.SetActive(true);
			}
            
        }
    }

}
