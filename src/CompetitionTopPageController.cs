using System;
using System.Text;
using Boomlagoon.JSON;

#if UNITY_IPHONE
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
#else
using UnityEngine;
#endif

public class CompetitionTopPageController : UIControllerBase {

#region definition

	public const int GATE_KEY_MAX = 4;

#endregion
#region editor

    public GameObject NGUICamera;
    public GameObject BackButton;
    public GameObject InfomationButton;
    public Color DisableColor;
    public GameObject ItemBasePrefab;

    public UserStatusContents UserStatus;
    public GateKeyContents GateKey;
    public ConfirmContents Confirm;
    public HelpContents Help;
    public ClassContents Class;
    public TopContents Top;
    public CareerContents Career;
    public RankContents Rank;
    public RewardContents Reward;

    // inner class

    [System.Serializable]
    public class UserStatusContents {
        public UILabel RankLabel;
        public UISlider RankSlider;
        public UILabel RankDetailLabel;
        public UILabel ApLabel;
        public UISlider ApSlider;
    }
    [System.Serializable]
    public class GateKeyContents {
        public UISprite Key01;
        public UISprite Key02;
        public UISprite Key03;
        public UISprite Key04;
        public GameObject TimeCount;
        public GameObject ChargeButton;
    }
    [System.Serializable]
    public class ConfirmContents {
        public GameObject Window;
        public UILabel TileLabel;
        public UILabel BodyLabel;
        public GameObject CenterReturnButton;
        public GameObject LeftReturnButton;
        public GameObject RightOkButton;
        public GameObject ShopButton;
    }
    [System.Serializable]
    public class HelpContents{
        public GameObject Window;
        public GameObject OpenButton;
        public GameObject CloseButton;
    }
    [System.Serializable]
    public class ClassContents {
        public GameObject Window;
        public UILabel CurrentClassLabel;
        public UILabel NextClassLabel;
        public UILabel ConditionsLabel;
        public GameObject CloseButton;
    }
    [System.Serializable]
    public class TopContents {
        public GameObject Contents;
        public GameObject StartButton;
        public UISprite StartButtonSplite;
        public UIGradientLabel StartButtonLabel;
        public GameObject RankingContents;
        public UIGrid RankingGrid;
        public GameObject RakingBasePrefab;
        public GameObject DuringRankingContents;
        public GameObject CareerButton;
        public GameObject RunkButton;
        public UISprite RankButtonSprite;
        public GameObject ClassButton;
        public UISprite ClassButtonSprite;
        public GameObject PopupWindow;
        public UILabel PopupTitleLabel;
        public UILabel PopupMessageLabel;
        public GameObject PopupEscapeButton;
        public AchievementRewardContents AchievementReward;
        public EventRewardContents EventReward;
        public UnsummarizedContents Unsummarized;
        [System.Serializable]
        public class AchievementRewardContents {
            public GameObject Contents;
            public GameObject Button;
            public GameObject ItemBox;
            public UILabel RewardText;
            public UILabel RemainingDistance;
        }
        [System.Serializable]
        public class EventRewardContents {
            public GameObject Contents;
            public GameObject Button;
            public UITexture titleLogo;
            public UILabel date;
            public UILabel distance;
            public UILabel totalDistance;
            public UILabel rank;
        }
        [System.Serializable]
        public class UnsummarizedContents {
            public GameObject Contents;
            public UILabel message;
            public GameObject buttonMore;
        }
    }
    [System.Serializable]
    public class CareerContents {
        public GameObject Contents;
        public UILabel UserName;
        public UILabel UserRank;
        public GameObject UnitBase;
        public UILabel HighestReachingDistance;
        public UILabel SubdueNum;
        public UILabel BestComboNum;
        public UILabel ParticipationNum;
        public UILabel FeverNum;
    }
    [System.Serializable]
    public class RankContents {
        public GameObject Contents;
        public UIGrid RankingGrid;
        public GameObject RakingBasePrefab;
    }
    [System.Serializable]
    public class RewardContents {
        public GameObject Contents;
        public AchievementRewardContents AchievementReward;
        public RankRewardContents RankReward;
        public EventRewardContents EventReward;
        [System.Serializable]
        public class AchievementRewardContents {
            public GameObject Contents;
            public GameObject Button;
            public UIGrid RewardGrid;
            public GameObject RewardBasePrefab;
        }
        [System.Serializable]
        public class RankRewardContents {
            public GameObject Contents;
            public GameObject Button;
            public UIGrid RewardGrid;
            public GameObject RewardBasePrefab;
        }
        [System.Serializable]
        public class EventRewardContents {
            public GameObject Contents;
            public GameObject Button;
            public UIGrid RewardGrid;
            public GameObject RewardBasePrefab;
        }
    }

#endregion
#region private members

    private enum ContentsType : int {
        Top = 0,
        Career,
        Rank,
        Reward,
    }

    private enum RewardContentsType : int {
        Achievement = 0,
        Rank,
        Event
    }

    private CompetitionTopModel competitionTop;

	private NetUIController NetUIControllerObject;

#endregion
#region public method

#region initialize

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake () {

        if (BackButton != null) {
            BackButton.SetActive(false);
        }
        if (InfomationButton != null) {
            RegistUIButton(InfomationButton, "OnInfomationButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (GateKey.ChargeButton != null) {
            RegistUIButton(GateKey.ChargeButton, "OnGateKeyChargeButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Confirm.RightOkButton != null) {
            RegistUIButton(Confirm.RightOkButton, "OnConfirmRightOkButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Confirm.LeftReturnButton != null) {
            RegistUIButton(Confirm.LeftReturnButton, "OnConfirmLeftReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Confirm.CenterReturnButton != null) {
            RegistUIButton(Confirm.CenterReturnButton, "OnConfirmCenterReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Confirm.ShopButton != null) {
            RegistUIButton(Confirm.ShopButton, "OnShopButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Help.OpenButton != null) {
            RegistUIButton(Help.OpenButton, "OnHelpOpenButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Help.CloseButton != null) {
            RegistUIButton(Help.CloseButton, "OnHelpCloseButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Top.CareerButton != null) {
            RegistUIButton(Top.CareerButton, "OnTopCareerButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Top.RunkButton != null) {
            RegistUIButton(Top.RunkButton, "OnTopRunkButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Top.ClassButton != null) {
            RegistUIButton(Top.ClassButton, "OnTopClassButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Top.EventReward.Button != null) {
            RegistUIButton(Top.EventReward.Button, "OnTopEventRewardButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Top.AchievementReward.Button != null) {
            RegistUIButton(Top.AchievementReward.Button, "OnTopAchievementRewardButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Top.Unsummarized.buttonMore != null) {
            RegistUIButton(Top.Unsummarized.buttonMore, "OnTopAchievementRewardButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Class.CloseButton != null) {
            RegistUIButton(Class.CloseButton, "OnClassCloseButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Reward.AchievementReward.Button != null) {
            RegistUIButton(Reward.AchievementReward.Button, "OnRewardAchievementButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Reward.RankReward.Button != null) {
            RegistUIButton(Reward.RankReward.Button, "OnRewardRankButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (Reward.EventReward.Button != null) {
            RegistUIButton(Reward.EventReward.Button, "OnRewardEventButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start () {
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update () {
	}

    void OnEnable() {
        // BGM連携
        var bgmClip = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "bgm_home");
        if(bgmClip == null){
            Debug.LogError("BGMリソース存在しない！");
            return;
        }
        SoundManager.Instance.PlayBGM(bgmClip, true);

        OnErrorModel errorModel = Singleton<DataBase>.Instance.GetModel<OnErrorModel> ();
        if (errorModel != null && errorModel.category == OnErrorModel.ErrorCategory.API_ERROR && errorModel.header.status == 2) {
            Top.PopupTitleLabel.text = "エラー";
            Top.PopupMessageLabel.text = errorModel.header.errorMessage;
            RegistUIButton(Top.PopupEscapeButton, "OnPopupEscapeButtonClicked", UIButtonMessage.Trigger.OnClick);
            Top.PopupEscapeButton.SetActive(true);
            Top.PopupWindow.SetActive(true);
            Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>();
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            return;
        }
        Init();
        SetAtlasTexture();
    }

	/// <summary>
	/// Init this instance.
	/// </summary>
    private void Init () {

        competitionTop = Singleton<DataBase>.Instance.GetModel<CompetitionTopModel> ();

        if (NetUIControllerObject == null) {
            NetUIControllerObject = FindObjectOfType<NetUIController>();
        }

        // ユーザーステータスの生成
        CreateUserStatus ();

        CreateTopContents ();
        CreateCareerContents ();
        CreateRankContents ();
        CreateRewardContents ();

        InitBattleStartButton ();
        ViewContents (ContentsType.Top);
        ViewRewardContents (RewardContentsType.Achievement);

        if (competitionTop.isEvent) {
            // イベントのランキングが登録されていない時

            if (!competitionTop.isEntry) {
                Top.RankButtonSprite.color = Color.gray;
                Top.RunkButton.GetComponent<UIButton>().isEnabled = false;
                Top.ClassButtonSprite.color = Color.gray;
                Top.ClassButton.GetComponent<UIButton>().isEnabled = false;
                Top.StartButtonSplite.color = Color.gray;
                Top.StartButton.GetComponent<UIButton>().isEnabled = false;
                Top.StartButtonLabel.text = "準備中";
            } else if (!competitionTop.isCompetitionOpen) {
                Top.StartButtonSplite.color = Color.gray;
                Top.StartButton.GetComponent<UIButton>().isEnabled = false;
                Top.StartButtonLabel.text = "準備中";
            }
        }
        else if (!competitionTop.isCompetitionOpen || !competitionTop.isEntry) {
            CloseMode ();
        }

        // ヘルプ表示
        if (competitionTop.isFirst) { OnHelpOpenButtonClicked(); }
    }

    // 終了時にスクロールビューを固まらせるので、isEnabledだけでは不可
    private void InitBattleStartButton() {
        if (Top.StartButton != null) {
            if(competitionTop.userData.gateKey > 0)
            {
                RegistUIButton (Top.StartButton, "OnTopStartButtonClicked", UIButtonMessage.Trigger.OnClick);
                Top.StartButton.GetComponent<UIButton>().isEnabled = true;
                Top.StartButtonSplite.color = Color.white;
            }
            else
            {
                UnregistUIButton(Top.StartButton);
                Top.StartButton.GetComponent<UIButton>().isEnabled = false;
                Top.StartButtonSplite.color = Color.gray;
            }
        }
    }

	/// <summary>
	/// Close mode.
	/// </summary>
    private void CloseMode() {
        Top.StartButtonSplite.color = Color.gray;
        Top.StartButton.GetComponent<UIButton>().isEnabled = false;
        Top.StartButtonLabel.text = "準備中";
        Top.RankButtonSprite.color = Color.gray;
        Top.RunkButton.GetComponent<UIButton>().isEnabled = false;
        Top.ClassButtonSprite.color = Color.gray;
        Top.ClassButton.GetComponent<UIButton>().isEnabled = false;

        Top.RankingContents.SetActive(false);
        Top.DuringRankingContents.SetActive(true);

        Top.RankingContents.SetActive(false);
        Top.AchievementReward.Contents.SetActive(false);
        Top.EventReward.Contents.SetActive(false);

        Top.Unsummarized.message.text = "ランキングへのエントリー準備を実施しております。\n\n集計されるまでしばらくお待ち下さい。";
        Top.Unsummarized.buttonMore.SetActive(false);
        Top.Unsummarized.Contents.SetActive(true);
    }

    /// <summary>
    /// ユーザーステータスの生成
    /// </summary>
    private void CreateUserStatus () {

        UserDataModel user = competitionTop.userData;

        // ゲームレベルの生成
        if (user != null) {
            UserStatus.ApLabel.text = string.Format ("体力:[ffd11b]{0}[-]/{1}",
                                                     user.stamina,
                                                     user.staminaMax);
            UserStatus.RankLabel.text = string.Format ("Rank:[ffd11b]{0}[-]",
                                                       user.level);
            UserStatus.ApSlider.value = (float)user.stamina / (float)user.staminaMax;
            UserStatus.RankSlider.value = (float)(user.exp - user.playerParameterMst.accumExp) / (float)user.playerParameterMst.nextExp;
            UserStatus.RankDetailLabel.text = string.Format ("{0}/{1}",
                                                             user.exp - user.playerParameterMst.accumExp,
                                                             user.playerParameterMst.nextExp);
        }
        // ゲートキー補充時間
        string btfMsg = "あと[ffd11b]{0}[-]分で補充";
        if (competitionTop.userData.gateKey == GATE_KEY_MAX) {
            btfMsg = "全回復";
        }
        GateKey.TimeCount.GetComponent<UILabel>().text = string.Format (btfMsg, competitionTop.gateKeyRecoverMinute.ToString ());

        // ゲートキーの生成
        GateKey.ChargeButton.GetComponent<UISprite> ().color = DisableColor;
        GateKey.ChargeButton.GetComponent<BoxCollider> ().enabled = false;
        switch (user.gateKey) {
            case 0:
                GateKey.Key01.color = DisableColor;
                GateKey.Key02.color = DisableColor;
                GateKey.Key03.color = DisableColor;
                GateKey.Key04.color = DisableColor;
                GateKey.ChargeButton.GetComponent<UISprite> ().color = Color.white;
                GateKey.ChargeButton.GetComponent<BoxCollider> ().enabled = true;
                break;
            case 1:
                GateKey.Key01.color = Color.white;
                GateKey.Key02.color = DisableColor;
                GateKey.Key03.color = DisableColor;
                GateKey.Key04.color = DisableColor;
                break;
            case 2:
                GateKey.Key01.color = Color.white;
                GateKey.Key02.color = Color.white;
                GateKey.Key03.color = DisableColor;
                GateKey.Key04.color = DisableColor;
                break;
            case 3:
                GateKey.Key01.color = Color.white;
                GateKey.Key02.color = Color.white;
                GateKey.Key03.color = Color.white;
                GateKey.Key04.color = DisableColor;
                break;
            case 4:
                GateKey.Key01.color = Color.white;
                GateKey.Key02.color = Color.white;
                GateKey.Key03.color = Color.white;
                GateKey.Key04.color = Color.white;
                break;
        }
    }

    private void CreateTopContents() {
        var cluster = competitionTop.cluster;
        var ranking = competitionTop.rankingData;

        // クラス情報の生成
        Class.CurrentClassLabel.text = cluster.competitionClusterName;
        Class.NextClassLabel.text = cluster.nextCompetitionClusterName;
        Class.ConditionsLabel.text = UILabelUtility.ReplaceNewLine (cluster.competitionClusterCondition, "nl");

        if (competitionTop.isEvent) {
            // イベント報酬

            Top.EventReward.Contents.SetActive(true);
        } else {
            // 達成報酬

            Top.AchievementReward.Contents.SetActive(true);
        }

        // インフォメーション
        if (competitionTop.eventInfo) {
            InfomationButton.SetActive(true);
        } else {
            InfomationButton.SetActive(false);
        }

        if (!competitionTop.isEvent) {
            if (!competitionTop.nextDistanceReward) {
                Top.AchievementReward.Contents.SetActive(false);
                Top.Unsummarized.message.text = "獲得できる報酬は\n\n全て獲得されました。\n\n次回のランキングまで\n\nしばらくお待ちください。";
                Top.Unsummarized.Contents.SetActive(true);
                Top.Unsummarized.buttonMore.SetActive(true);
            } else {
                Top.Unsummarized.buttonMore.SetActive(false);
                GameObject obj = NGUITools.AddChild(Top.AchievementReward.ItemBox, ItemBasePrefab);
                var item = obj.GetComponent<ItemIconController>();
                item.CategoryId = competitionTop.nextDistanceReward.dataType;
                item.ObjectId = competitionTop.nextDistanceReward.dataId;
                item.CardImg = competitionTop.nextDistanceReward.unitImg;
                item.Init();
                if (competitionTop.nextDistanceReward.quantity > 0) {
                    Top.AchievementReward.RewardText.text = string.Format("{0}×[ffd800]{1}[-]", competitionTop.nextDistanceReward.name, competitionTop.nextDistanceReward.quantity);
                } else {
                    Top.AchievementReward.RewardText.text = string.Format("{0}×[ffd800]{1}[-]", competitionTop.nextDistanceReward.name,  1);
                }
                Top.AchievementReward.RemainingDistance.text = string.Format("[ffd800]{0}[-]m", competitionTop.nextDistanceReward.distance);
            }
        } else {
            TextureModel textureModel = TextureListModel.GetTextureModel("banner", competitionTop.competitionQuestMst.eventTitleLogo);
            if (textureModel != null) {
                Top.EventReward.titleLogo.mainTexture = textureModel.Texture;
            }

            if (competitionTop.competitionQuestMst != null) {
                Top.EventReward.date.text = string.Format ("{0} ~ {1}",
                                                           competitionTop.competitionQuestMst.dispEventStartDate,
                                                           competitionTop.competitionQuestMst.dispEventEndDate);
            }
            if (competitionTop.eventRankingData != null) {
                Top.EventReward.rank.text = string.Format ("[ffd800]{0}[-]位", competitionTop.eventRankingData.rank);
                Top.EventReward.distance.text = string.Format ("[ffd800]{0}[-]m", competitionTop.eventRankingData.distance);
                Top.EventReward.totalDistance.text = string.Format ("[ffd800]{0}[-]m", competitionTop.eventRankingData.totalDistance);
            }
        }

        // ランキング
        if (ranking.Length > 0) {
            Top.RankingContents.SetActive (true);
            Top.DuringRankingContents.SetActive (false);

            foreach (CompetitionRankModel rank in ranking) {
                // オブジェクトの生成
                string prefix = "RankingBox";
                if (rank.rank == 0) { prefix = "zRankingBox"; }
                GameObject obj = GameObjectUtility.AddChild (
                                            prefix + rank.rank.ToString ("00"),
                                            Top.RankingGrid.gameObject,
                                            Top.RakingBasePrefab);
                
                // ユーザーベース
                GameObject unitBase = obj.transform.FindChild ("UnitBase").gameObject;
                UnitBaseController unitBaseController = unitBase.GetComponent<UnitBaseController> ();
                if (unitBaseController != null) {
                    unitBaseController.PartyModel = rank.leaderUnit;
                    unitBaseController.Init ();
                }

                // ユーザー名
                GameObject userName = obj.transform.FindChild ("UserName_Label").gameObject;
                UILabel userNameLabel = userName.GetComponent<UILabel> ();
                userNameLabel.text = rank.userData.name;

                // 順位
                GameObject rankLabel = obj.transform.FindChild ("bg_Rank/Rank_Label").gameObject;
                UILabel rankNumberLabel = rankLabel.GetComponent<UILabel> ();
                if (rank.rank > 0) {
                    rankNumberLabel.text = string.Format ("{0} 位", rank.rank);
                } else {
                    rankNumberLabel.text = string.Format ("- 位");
                }

                // 到達距離
                GameObject range = obj.transform.FindChild ("Range_Label").gameObject;
                UILabel rangeLabel = range.GetComponent<UILabel> ();
                rangeLabel.text = string.Format ("到達距離：[ffd800]{0}[-]m", rank.distance);

                // 累計距離
                GameObject totalRange = obj.transform.FindChild ("Total_Range_Label").gameObject;
                UILabel totalRangeLabel = totalRange.GetComponent <UILabel> ();
                totalRangeLabel.text = string.Format ("週間累計：[ffd800]{0}[-]m", rank.totalDistance);

                // 自分の順位アイコンを表示
                GameObject myRankIconObject = obj.transform.FindChild ("Rank_Icon").gameObject;

                if (rank.userData.uid == competitionTop.userData.uid) {
                    myRankIconObject.SetActive(true);
                }

                obj.SetActive (true);
            }
            Top.RankingGrid.Reposition ();
        } else {
            Top.RankingContents.SetActive (false);
            Top.DuringRankingContents.SetActive (true);
        }
    }

    private void CreateCareerContents() {
        UserDataModel user = competitionTop.userData;
        CompetitionRecordModel record = competitionTop.record;


        Career.UserName.text = user.name;
        Career.UserRank.text = string.Format ("ランク　[ffd11b]{0}[-]", user.level);
        var unitScript = Career.UnitBase.GetComponent<UnitBaseController> ();
        if (unitScript != null) {
            unitScript.PartyModel = competitionTop.leaderUnit;
            unitScript.Init ();
        }

        Career.HighestReachingDistance.text = string.Format ("[ffd11b]{0}[-] m", record.distance);
        Career.SubdueNum.text = string.Format ("[ffd11b]{0}[-] 体", record.enemySubjugation);
        Career.BestComboNum.text = string.Format ("[ffd11b]{0}[-] 回", record.combo);
        Career.ParticipationNum.text = string.Format ("[ffd11b]{0}[-] 回", record.playCount);
        Career.FeverNum.text = string.Format ("[ffd11b]{0}[-] 回", record.fever);
    }


    /// <summary>
    /// ランキングの生成
    /// </summary>
    private void CreateRankContents() {
        CompetitionRankModel[] ranking = competitionTop.rankingData;

        foreach (CompetitionRankModel rank in ranking) {
            string prefix = "RankingBox";
            if (rank.rank == 0) { prefix = "zRankingBox"; }
            GameObject obj = GameObjectUtility.AddChild (
                prefix + rank.rank.ToString ("00"),
                Rank.RankingGrid.gameObject,
                Rank.RakingBasePrefab);
            GameObject unitBase = obj.transform.FindChild ("UnitBase").gameObject;
            UnitBaseController unitBaseController = unitBase.GetComponent<UnitBaseController> ();
            if (unitBaseController != null) {
                unitBaseController.PartyModel = rank.leaderUnit;
                unitBaseController.Init ();
            }
            GameObject userName = obj.transform.FindChild ("User_Name").gameObject;
            UILabel userNameLabel = userName.GetComponent<UILabel> ();
            userNameLabel.text = rank.userData.name;

            GameObject range = obj.transform.FindChild ("Range_Label").gameObject;
            UILabel rangeLabel = range.GetComponent<UILabel> ();
            rangeLabel.text = string.Format ("到達距離:[ffd11b]{0}[-]m", rank.distance);

            GameObject totalRange = obj.transform.FindChild ("Total_Range_Label").gameObject;
            UILabel totalRangeLabel = totalRange.GetComponent<UILabel> ();
            totalRangeLabel.text = string.Format ("週間累計:[ffd11b]{0}[-]m", rank.totalDistance);

            if (rank.userData.uid == competitionTop.userData.uid) {
                GameObject mainRankIcon = obj.transform.FindChild ("MainRank_Icon").gameObject;
                GameObject bgGroup = obj.transform.FindChild ("BgGroup").gameObject;
                mainRankIcon.SetActive (true);
                bgGroup.SetActive (true);
            }

            GameObject rankingIcon = obj.transform.FindChild ("RinkingIcon").gameObject;
            UISprite rankingIconSprite = rankingIcon.GetComponent<UISprite> ();

            GameObject rankingNum = obj.transform.FindChild ("RinkingIcon/Num").gameObject;
            UILabel rankingNumLabel = rankingNum.GetComponent<UILabel> ();
            if (rank.rank > 0) {
                rankingNumLabel.text = rank.rank.ToString();
            } else {
                rankingNumLabel.text = "-";
            }

            switch (rank.rank) {
                case 1:
                    rankingIconSprite.spriteName = "img_rank01";
                    rankingNum.SetActive (false);
                    break;
                case 2:
                    rankingIconSprite.spriteName = "img_rank02";
                    rankingNum.SetActive (false);
                    break;
                case 3:
                    rankingIconSprite.spriteName = "img_rank03";
                    rankingNum.SetActive (false);
                    break;
                default:
                    rankingIconSprite.spriteName = "rank_4";
                    rankingNum.SetActive (true);
                    break;
            }
            obj.SetActive (true);
        }
        Rank.RankingGrid.Reposition ();
    }

    /// <summary>
    /// ランキング報酬の生成
    /// </summary>
    private void CreateRewardContents() {

        var distancesRewards = competitionTop.distanceReward;

        // 距離報酬の描画
        foreach (CompetitionDistanceRewardModel reward in distancesRewards) {
            string prefix = "RewardBox" + reward.distance.ToString ("00000000");
            GameObject obj = GameObjectUtility.AddChild (
                prefix,
                Reward.AchievementReward.RewardGrid.gameObject,
                Reward.AchievementReward.RewardBasePrefab);

            GameObject distanceLabel = obj.transform.FindChild ("Distance_Label").gameObject;
            UILabel distanceNumLabel = distanceLabel.GetComponent<UILabel> ();
            distanceNumLabel.text = string.Format ("[ffd11b]{0}[-]m", reward.distance);

            GameObject itemLabel = obj.transform.FindChild ("Item_Label").gameObject;
            UILabel itemNumLabel = itemLabel.GetComponent<UILabel> ();
            if (reward.quantity > 0) {
                itemNumLabel.text = string.Format ("{0}×[ffd800]{1}[-]", reward.name, reward.quantity);
            } else {
                itemNumLabel.text = string.Format ("{0}×[ffd800]{1}[-]", reward.name, 1);
            }

            // 既に獲得済みかどうか
            if (reward.isGet) {
                GameObject getSpriteObject = obj.transform.FindChild ("Get_Sprite").gameObject;
                getSpriteObject.SetActive (true);
            }

            GameObject itemBox = obj.transform.FindChild ("ItemBox").gameObject;

            GameObject itemIcon = NGUITools.AddChild(itemBox, ItemBasePrefab);
            var item = itemIcon.GetComponent<ItemIconController>();
            item.CategoryId = reward.dataType;
            item.ObjectId = reward.dataId;
            item.CardImg = reward.unitImg;

            item.Init();

            obj.SetActive (true);
        }
        Reward.AchievementReward.RewardGrid.Reposition ();

        // ランキング報酬の描画
        var rankingRewards = competitionTop.rankingReward;
        foreach (CompetitionRankingRewardModel reward in rankingRewards) {
            string prefix = "RewardBox" + reward.rank.ToString ("00000000");
            GameObject obj = GameObjectUtility.AddChild (
                prefix,
                Reward.RankReward.RewardGrid.gameObject,
                Reward.RankReward.RewardBasePrefab);

            GameObject itemLabel = obj.transform.FindChild ("Item_Label").gameObject;
            UILabel itemNameLabel = itemLabel.GetComponent<UILabel> ();
            itemNameLabel.text = reward.name;
            if (reward.quantity > 0) {
                itemNameLabel.text = string.Format ("{0}×[ffd800]{1}[-]", reward.name, reward.quantity);
            } else {
                itemNameLabel.text = string.Format ("{0}×[ffd800]{1}[-]", reward.name, 1);
            }

            GameObject itemBox = obj.transform.FindChild ("ItemBox").gameObject;

            GameObject itemIcon = NGUITools.AddChild(itemBox, ItemBasePrefab);
            var item = itemIcon.GetComponent<ItemIconController>();
            item.CategoryId = reward.dataType;
            item.ObjectId = reward.dataId;
            item.CardImg = reward.unitImg;

            item.Init();

            GameObject rankingIcon = obj.transform.FindChild ("RinkingIcon").gameObject;
            UISprite rankingIconSprite = rankingIcon.GetComponent<UISprite> ();

            GameObject rankingNum = obj.transform.FindChild ("RinkingIcon/Num").gameObject;
            UILabel rankingNumLabel = rankingNum.GetComponent<UILabel> ();
            rankingNumLabel.text = reward.rank.ToString();
            switch (reward.rank) {
                case 1:
                    rankingIconSprite.spriteName = "img_rank01";
                    rankingNum.SetActive (false);
                    break;
                case 2:
                    rankingIconSprite.spriteName = "img_rank02";
                    rankingNum.SetActive (false);
                    break;
                case 3:
                    rankingIconSprite.spriteName = "img_rank03";
                    rankingNum.SetActive (false);
                    break;
                default:
                    rankingIconSprite.spriteName = "rank_4";
                    rankingNum.SetActive (true);
                    break;
            }
            obj.SetActive (true);
        }
        Reward.RankReward.RewardGrid.Reposition ();

        // イベント報酬
        var eventRankingRewards = competitionTop.eventRankingReward;
        foreach (CompetitionRankingRewardModel reward in eventRankingRewards) {
            string prefix = "RewardBox" + reward.rank.ToString ("00000000");
            GameObject obj = GameObjectUtility.AddChild (
                prefix,
                Reward.EventReward.RewardGrid.gameObject,
                Reward.EventReward.RewardBasePrefab);

            GameObject itemLabel = obj.transform.FindChild ("Item_Label").gameObject;
            UILabel itemNameLabel = itemLabel.GetComponent<UILabel> ();
            itemNameLabel.text = reward.name;

            GameObject itemBox = obj.transform.FindChild ("ItemBox").gameObject;

            GameObject itemIcon = NGUITools.AddChild(itemBox, ItemBasePrefab);
            var item = itemIcon.GetComponent<ItemIconController>();
            item.CategoryId = reward.dataType;
            item.ObjectId = reward.dataId;
            item.CardImg = reward.unitImg;

            item.Init();

            GameObject rankingIcon = obj.transform.FindChild ("RinkingIcon").gameObject;
            UISprite rankingIconSprite = rankingIcon.GetComponent<UISprite> ();

            switch (reward.rankIconKey) {
                case 1:
                    rankingIconSprite.spriteName = "icon_rank_01";
                    break;
                case 2:
                    rankingIconSprite.spriteName = "icon_rank_02";
                    break;
                case 3:
                    rankingIconSprite.spriteName = "icon_rank_03";
                    break;
                case 4:
                    rankingIconSprite.spriteName = "icon_rank_04";
                    break;
                case 5:
                    rankingIconSprite.spriteName = "icon_rank_05";
                    break;
                case 6:
                    rankingIconSprite.spriteName = "icon_rank_06";
                    break;
                case 7:
                    rankingIconSprite.spriteName = "icon_rank_07";
                    break;
                case 8:
                    rankingIconSprite.spriteName = "icon_rank_08";
                    break;
                case 9:
                    rankingIconSprite.spriteName = "icon_rank_09";
                    break;
                case 10:
                    rankingIconSprite.spriteName = "icon_rank_10";
                    break;
                default:
                    rankingIconSprite.spriteName = string.Empty;
                    break;
            }

            obj.SetActive (true);
        }
        Reward.EventReward.RewardGrid.Reposition ();
    }

    private void ViewRewardContents(RewardContentsType type) {

        // クラス情報を全部offにする
        GameObject achievementButtonLabel = Reward.AchievementReward.Button.transform.FindChild ("Background/Label").gameObject;
        GameObject achievementButtonSprite = Reward.AchievementReward.Button.transform.FindChild ("Background").gameObject;
        Reward.AchievementReward.Button.GetComponent<UIButton> ().defaultColor = DisableColor;
        achievementButtonLabel.GetComponent<UIGradientLabel> ().color = DisableColor;
        Reward.AchievementReward.Contents.SetActive (false);

        GameObject rankButtonLabel = Reward.RankReward.Button.transform.FindChild ("Background/Label").gameObject;
        GameObject rankButtonSprite = Reward.RankReward.Button.transform.FindChild ("Background").gameObject;
        Reward.RankReward.Button.GetComponent<UIButton> ().defaultColor = DisableColor;
        rankButtonLabel.GetComponent<UIGradientLabel> ().color = DisableColor;
        Reward.RankReward.Contents.SetActive (false);

        GameObject eventButtonLabel = Reward.EventReward.Button.transform.FindChild ("Background/Label").gameObject;
        GameObject eventButtonSprite = Reward.EventReward.Button.transform.FindChild ("Background").gameObject;
        Reward.EventReward.Button.GetComponent<UIButton> ().defaultColor = DisableColor;
        eventButtonLabel.GetComponent<UIGradientLabel> ().color = DisableColor;
        Reward.EventReward.Contents.SetActive (false);

        if (competitionTop.isEvent) {
            Reward.EventReward.Button.SetActive (true);
        }
        else {
            Reward.EventReward.Button.SetActive (false);
        }

        // タイプに合わせたクラス情報をONにする
        switch (type) {
            case RewardContentsType.Achievement:
                // ボタンのスプライト変更
                Reward.AchievementReward.Contents.SetActive (true);
                Reward.AchievementReward.Button.GetComponent<UIButton> ().defaultColor = Color.white;
                achievementButtonLabel.GetComponent<UIGradientLabel> ().color = Color.white;
                achievementButtonSprite.GetComponent<UISprite> ().color = Color.white;
                if (achievementButtonSprite.GetComponent<TweenColor>() != null)
                {
                    achievementButtonSprite.GetComponent<TweenColor>().to = Color.white;
                }
                rankButtonSprite.GetComponent<UISprite> ().color = DisableColor;
                eventButtonSprite.GetComponent<UISprite> ().color = DisableColor;
                break;
            case RewardContentsType.Rank:
                {
                    Reward.RankReward.Contents.SetActive (true);
                    Reward.RankReward.Button.GetComponent<UIButton> ().defaultColor = Color.white;
                    rankButtonLabel.GetComponent<UIGradientLabel> ().color = Color.white;
                    rankButtonSprite.GetComponent<UISprite> ().color = Color.white;
                    rankButtonSprite.GetComponent<TweenColor> ().to = Color.white;
                    achievementButtonSprite.GetComponent<UISprite> ().color = DisableColor;
                    eventButtonSprite.GetComponent<UISprite> ().color = DisableColor;
                    break;
                }
            case RewardContentsType.Event:
                {
                    Reward.EventReward.Contents.SetActive (true);
                    Reward.EventReward.Button.GetComponent<UIButton> ().defaultColor = Color.white;
                    eventButtonLabel.GetComponent<UIGradientLabel> ().color = Color.white;
                    eventButtonSprite.GetComponent<UISprite> ().color = Color.white;
                    eventButtonSprite.GetComponent<TweenColor> ().to = Color.white;
                    achievementButtonSprite.GetComponent<UISprite> ().color = DisableColor;
                    rankButtonSprite.GetComponent<UISprite> ().color = DisableColor;
                    break;
                }
        }
    }

    /// <summary>
    /// 達成報酬ボタンが押されたときの処理
    /// </summary>
    private void OnRewardAchievementButtonClicked() {
        ViewRewardContents (RewardContentsType.Achievement);
    }

    /// <summary>
    /// ランキング報酬ボタンが押されたときの処理
    /// </summary>
    private void OnRewardRankButtonClicked() {
        ViewRewardContents (RewardContentsType.Rank);
    }

    /// <summary>
    /// イベント報酬ボタンが押されたときの処理
    /// </summary>
    private void OnRewardEventButtonClicked() {
        ViewRewardContents (RewardContentsType.Event);
    }

    private void ViewContents(ContentsType type){
        // 各コンテンツを全部offにする
        Top.Contents.SetActive (false);
        InfomationButton.SetActive (false);
        Career.Contents.SetActive (false);
        Rank.Contents.SetActive (false);
        Reward.Contents.SetActive (false);

        // タイプに合わせたコンテンツをONにする
        switch (type) {
            case ContentsType.Top:
                {
                    Top.Contents.SetActive (true);
                    if(competitionTop.eventInfo)
                    {
                        InfomationButton.SetActive(true);
                    }
                    break;
                }
            case ContentsType.Career:
                Career.Contents.SetActive (true);
                break;
            case ContentsType.Rank:
                Rank.Contents.SetActive (true);
                break;
            case ContentsType.Reward:
                Reward.Contents.SetActive (true);
                break;
        }
    }

    /// <summary>
    /// クリックされた時の処理
    /// </summary>
    private void OnBackButtonClicked () {
        if (BackButton != null) {
            BackButton.SetActive (false);
            UnregistUIButton(BackButton);
        }
        if (Top.Contents.activeSelf) {
            Singleton<PageSwitchManager>.Instance.SwitchPage ("home_page",
                                                              PageSwitchManager.Effect.Loading,
                                                              PageSwitchManager.LoadType.Clean,
                                                              new HomePagePretask (true));
        } else {
            ViewContents (ContentsType.Top);
        }
    }

    /// <summary>
    /// クリックされた時の処理
    /// </summary>
    private void OnHelpOpenButtonClicked () {
        Help.Window.SetActive (true);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// クリックされた時の処理
    /// </summary>
    private void OnHelpCloseButtonClicked () {
        Help.Window.SetActive (false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// ゲートキー補充ボタンが押された時の処理
    /// </summary>
    private void OnGateKeyChargeButtonClicked () {
        var user = competitionTop.userData;

        // 確認ウィンドウを表示
        Confirm.Window.SetActive (true);
        Confirm.TileLabel.text = "ゲートキー補充";
        if (user.coin > 0) {
            Confirm.BodyLabel.text = string.Format (
                "召喚石1個を使用すると、" + System.Environment.NewLine + 
                "ゲートキーを全て補充できます。" + System.Environment.NewLine + 
                "ゲートキーを補充しますか？" + System.Environment.NewLine + 
                "（所持召喚石：[dd4400]{1}[-]個）", System.Environment.NewLine, user.coin);
            Confirm.RightOkButton.SetActive(true);
        }
        else {
            Confirm.BodyLabel.text = string.Format (
                "召喚石がありません。" + System.Environment.NewLine + 
                 "ゲートキーの回復には召喚石が必要です。" , System.Environment.NewLine);
            Confirm.ShopButton.SetActive(true);
        }
        Confirm.LeftReturnButton.SetActive(true);

        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// 確認ウィンドウのOKボタンが押された時の処理
    /// </summary>
    private void OnConfirmRightOkButtonClicked () {
        // ゲートキー補充のWEBAPIリクエスト
        Confirm.Window.SetActive(false);
        Confirm.LeftReturnButton.SetActive(false);
        Confirm.RightOkButton.SetActive(false);
        Confirm.CenterReturnButton.SetActive(false);

        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<EmptyRes>("/competition/charge_gate_key", OnGateKeyCharged);
        Singleton<BasicConnectionUtility>.Instance.StartConnection(api);
    }

    private void OnGateKeyCharged(EmptyRes res) {
        Confirm.Window.SetActive(true);
        if(res.header.status == 6){
            Confirm.TileLabel.text = "ゲートキー補充";
            Confirm.BodyLabel.text = res.header.errorMessage;
            competitionTop.userData.gateKey = GATE_KEY_MAX;
            competitionTop.userData.coin--;
            Singleton<DataBase>.Instance.SetModel<CompetitionTopModel> (competitionTop);
            if (competitionTop.isCompetitionOpen && competitionTop.isEntry) { InitBattleStartButton(); }
            CreateUserStatus();
        }
        else {
            Confirm.TileLabel.text = "ゲートキー補充";
            Confirm.BodyLabel.text = res.header.errorMessage;
        }
        Confirm.CenterReturnButton.SetActive(true);
    }

    /// <summary>
    /// 確認ウィンドウのキャンセルボタンが押された時の処理
    /// </summary>
    private void OnConfirmLeftReturnButtonClicked () {
        Confirm.Window.SetActive (false);
        Confirm.LeftReturnButton.SetActive(false);
        Confirm.RightOkButton.SetActive(false);
        Confirm.CenterReturnButton.SetActive(false);

        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// 確認ウィンドウのOKボタンが押された時の処理
    /// </summary>
    private void OnConfirmCenterReturnButtonClicked () {
        Confirm.Window.SetActive (false);
        Confirm.LeftReturnButton.SetActive(false);
        Confirm.RightOkButton.SetActive(false);
        Confirm.CenterReturnButton.SetActive(false);

        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// トップ画面にあるタイムアタック開始ボタンが押された時の処理
    /// </summary>
    private void OnTopStartButtonClicked () {
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);

        Singleton<PageSwitchManager>.Instance.SwitchPage ("friend_select_page",
                                                          PageSwitchManager.Effect.None,
                                                          PageSwitchManager.LoadType.Additional,
                                                          new FriendSelectPretask(false));
    }

    /// <summary>
    /// トップ画面にある戦歴ボタンが押された時の処理
    /// </summary>
    private void OnTopCareerButtonClicked () {
        if (BackButton != null) {
            BackButton.SetActive (true);
            RegistUIButton(BackButton, "OnBackButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        ViewContents (ContentsType.Career);
    }

    /// <summary>
    /// トップ画面にあるランキングボタンが押された時の処理
    /// </summary>
    private void OnTopRunkButtonClicked () {
        if (BackButton != null) {
            BackButton.SetActive (true);
            RegistUIButton(BackButton, "OnBackButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        ViewContents (ContentsType.Rank);
    }

    /// <summary>
    /// トップ画面にあるイベント報酬ボタンが押された時の処理
    /// </summary>
    private void OnTopEventRewardButtonClicked () {
        if (BackButton != null) {
            BackButton.SetActive (true);
            RegistUIButton(BackButton, "OnBackButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        ViewContents (ContentsType.Reward);
    }

    /// <summary>
    /// トップ画面にある達成報酬ボタンが押された時の処理
    /// </summary>
    private void OnTopAchievementRewardButtonClicked () {
        if (BackButton != null) {
            BackButton.SetActive (true);
            RegistUIButton(BackButton, "OnBackButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        ViewContents (ContentsType.Reward);
        ViewRewardContents (RewardContentsType.Achievement);
    }

    /// <summary>
    /// トップ画面にある開催クラスボタンが押された時の処理
    /// </summary>
    private void OnTopClassButtonClicked () {
        Class.Window.SetActive (true);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
    }

    // ボタンが押された時の処理
    void OnClassCloseButtonClicked () {
        Class.Window.SetActive (false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
    }

    // ボタンが押された時の処理
    void OnInfomationButtonClicked () {

		if (NetUIControllerObject != null) {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DCOMMON;
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE);
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            GameObject NetUIObject = NetUIControllerObject.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
            WebviewUIController webviewUIController = NetUIObject.GetComponent<WebviewUIController>();
            webviewUIController.SetFrameActive(true);
            webviewUIController.CloseCallback = () =>
            {

                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
                FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU);
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
            };
            webviewUIController.SetTitleLabel(competitionTop.eventInfo.title);
            WebviewLoader webview = webviewUIController.GetComponent<WebviewLoader>();
            webview.SetMargins(12, 68, 18, 20);
            WebviewLoader.LoadURL(APIConfig.WEB_SERVER_URL + competitionTop.eventInfo.link);
        }
    }

    private void OnShopButtonClicked() {
        Singleton<PageSwitchManager>.Instance.SwitchPage ("shop_top_page",
                                                          PageSwitchManager.Effect.Loading,
                                                          PageSwitchManager.LoadType.Clean,
                                                          new ShopTopPagePretask());
    }

    void OnPopupEscapeButtonClicked() {
        Top.PopupWindow.SetActive(false);
        Top.PopupEscapeButton.SetActive(false);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        Init();
    }

#endregion
#endregion

	public void CompetitionRedirectPage(JSONObject data){

		//リダイレクト入れるために遷移先を中継する必要がある際、
		string jumpToPage = data.GetString("page");

		if (NetUIControllerObject != null) {
            GameObject NetUIObject = NetUIControllerObject.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
            WebviewUIController webviewUIController = NetUIObject.GetComponent<WebviewUIController>();
            webviewUIController.SetFrameActive(false);

            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU);
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        }

		// イベント詳細の場合、switchPage の phase は 2 より1へ戻ってしまうので、returnする
        if (jumpToPage == "events/event_quest_detail_page") {
			return;
		}

        //一応Pretask取得取得を機構として用意
        ConnectionTask pretask = PretaskUtility.getPagePretask(jumpToPage);
        if (pretask != null) {
            Singleton<PageSwitchManager>.Instance.SwitchPage (jumpToPage,
                                                              PageSwitchManager.Effect.Loading,
                                                              PageSwitchManager.LoadType.Clean,
                                                              pretask);
        }else{
            UIControllerBaseWithBanners.UIControllerExtensions.SwitchToSummonPage(this, jumpToPage);
        }
    }
}
