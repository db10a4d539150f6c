/*
 * Shows the clear or completion reward step. Start fills the title and a formatted message from
 * the battle effect and battle data models, builds a single item icon, and then reopens input on
 * the popup and default layers. IsSkip decides whether the step appears at all. OnClick, which
 * Awake also wires to the OK button, moves to the next step.
 */
using UnityEngine;

/// <summary>
/// リザルトのクエスト攻略報酬表示ステップコントローラー
/// </summary>
public class QuestResultRewardController : QuestResultStepController
{
    /// <summary>
    /// ボタン親IconRoot.
    /// </summary>
    public GameObject itemIconRoot;

	public GameObject itemIconPrefab;
	public GameObject OKButton;

    /// <summary>
    /// ダイアログのタイトルラベル.
    /// </summary>
    public UILabel titleLabel;

    /// <summary>
    /// ダイアログのメッセージラベル.
    /// </summary>
    public UILabel messageLabel;

    /// <summary>
    /// 初期化処理.
    /// </summary>
    private void Awake()
    {
        this.RegistUIButton(this.OKButton, "OnClick");
    }

    /// <summary>
    /// 初期化処理：Start関数.
    /// </summary>
    private void Start()
    {
        BattleEffectModel battleEffectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
        BattleDataModel battleDataModel = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();

        string message;
        if (battleEffectModel.rewardKind == MsgPackSchema.RewardKind.QuestClear)
        {
            this.titleLabel.text = "クエストクリア報酬獲得";
            // Placeholders: {0} is a newline, {1} is the quest name and {2} is the item name, as
            // filled in by the Format call below.
            message = "{1}クリア！{0}{2}{0}を獲得";
        }
        else
        {
            this.titleLabel.text = "コンプリート報酬獲得";
            message = "{1}の{0}全てのアイテムを獲得したため{0}{2}{0}を獲得";
        }

        string itemName;
        // Unit, character, boost, coin and stone rewards show the name followed by × and the
        // reward's itemId. Every other category shows the name alone.
        switch (battleEffectModel.clearCompReward.itemType)
        {
            case MsgPackSchema.ItemCategory.UNIT:
            case MsgPackSchema.ItemCategory.CHARACTER:
            case MsgPackSchema.ItemCategory.BOOST:
            case MsgPackSchema.ItemCategory.COIN:
            case MsgPackSchema.ItemCategory.STONE:
                itemName = string.Format("{0} × {1}", battleEffectModel.clearCompReward.name, battleEffectModel.clearCompReward.itemId);
                break;
            default:
                itemName = battleEffectModel.clearCompReward.name;
                break;
        }

        this.messageLabel.text = string.Format(message, System.Environment.NewLine, battleDataModel.questName, itemName);

        // アイテムのアイコンを生成
        GameObjectUtility.ClearChildren(this.itemIconRoot.gameObject);
        // Earlier icons are cleared first, so the root ends up holding only this one icon.
        GameObject instence = GameObjectUtility.AddChild(this.itemIconRoot.gameObject, this.itemIconPrefab);
        ItemIconController itemIconController = instence.GetComponent<ItemIconController>();
        itemIconController.CategoryId = battleEffectModel.clearCompReward.itemType;
        itemIconController.ObjectId	  = battleEffectModel.clearCompReward.itemId;
        itemIconController.CardImg = battleEffectModel.clearCompReward.unitImg;
        itemIconController.Init();

        // Input is opened here because this step has no loading phase to wait for.
        resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
    }

    /// <summary>
    /// スキップ可能判定
    /// </summary>
    /// <returns></returns>
    public override bool IsSkip()
    {
        // For the three listed quest ids, quick skip is turned off and the reward checks below
        // decide the result. Every other quest returns true before reaching them.
        BattleSelectedModel battleSelectedModel = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
        // チュートリアル用のクエストは抜ける
        if (battleSelectedModel.questId == 90003 || battleSelectedModel.questId == 90004 || battleSelectedModel.questId == 90005)
        {
            resultPageController.SendMessage("SetQuickSkipState", false, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            return true;
        }

        // The step is shown only when a reward exists and has a kind, a category and a non-zero
        // item id. If any of these is missing, the method returns true.
        BattleEffectModel battleEffectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
        if (battleEffectModel.clearCompReward == null)
        {
            return true;
        }

        if (battleEffectModel.rewardKind == MsgPackSchema.RewardKind.None)
        {
            return true;
        }

        if (battleEffectModel.clearCompReward.itemType == MsgPackSchema.ItemCategory.NONE)
        {
            return true;
        }

        if (battleEffectModel.clearCompReward.itemId == 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// クリック処理
    /// </summary>
    public override void OnClick()
    {
        this.GoNext();
    }
}
