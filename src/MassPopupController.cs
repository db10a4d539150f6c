/*
 * Drives an area screen's popups: a battle confirmation with stage name, stamina cost, difficulty
 * and drop icons; a reward popup; and a stamina window. The reward popup first plays a treasure
 * animation, and the item panel appears only after the background is tapped. The stamina window
 * offers recovery with a summon stone, a move to the shop, or a low-maximum notice. The battle and
 * reward popups narrow the area and footer cameras' event masks to Config.LAYER_NONE, and the
 * closing handlers restore LAYER_DEFAULT and LAYER_FRONT2D, so each open needs a matching close.
 * Recovery goes through a server call whose reply updates stored stamina, the area page display
 * and the local notification.
 */
using UnityEngine;
using System;

/// <summary>
/// Mass用のコントローラ
/// </summary>
public class MassPopupController : UIControllerBase {
	// 各種ボタンの当たり判定を受け取るカメラ
	public UICamera AreaCamera;
	public UICamera FooterCamera;
	
	/// 戦闘用の設定
	public GameObject battlePopup;					// 戦闘確認ポップアップルート
	public UILabel questNameLabel;					// 戦闘ステージ名
	public UIGrid getItems;							// 戦闘後ドロップアイテム表示用グリッド
	public UILabel apLabel;							// 消費AP
	public UILabel enemyLevelLabel;					// 戦闘難易度
	public GameObject yesButton;                    // はいボタン
	public GameObject noButton;						// いいえボタン
	
	/// イベント用の設定
	public GameObject eventPopup;					// イベントポップアップルート
	public GameObject treasureGetAnim;				// 宝箱取得アニメーション
	public GameObject treasureGetAnimBg;			// 宝箱取得アニメーションのBG
	public UILabel itemNameLabel;					// 取得アイテム名
	public UILabel itemCountLabel;					// 個数
	public GameObject itemRoot;						// アイテム名＆個数を配置するとグリッドの根
	public GameObject okButton;						// OKボタン
	public GameObject toPresentBoxButton;			// プレゼントボックスへボタン

	public GameObject itemIcon;	                    // 報酬表示のアイテムアイコン

    // 召喚石購入ウィンドウ
    public GameObject EnergyWindow;
    public UILabel EnergyTitleLabel;
    public UILabel EnergyLabel;
    public GameObject EnergyYesButton;
    public GameObject EnergyNoButton;
    public GameObject EnergyOKButton;
    public GameObject YesToShopButton;
    public GameObject NoToShopButton;
    public GameObject MaxEnergyOKButton;

    /// <summary>
    /// Fetched only in ShowBuyEnergyWindow, so the Yes handler and the recovery reply depend on
    /// that window having been opened first.
    /// </summary>
    private UserDataModel userData;
    
	/// <summary>
	/// The area page controller.
	/// マスポップアップを表示する時のmassNoを設定する
	/// </summary>
    public AreaPageController areaPageController;

	void Awake()
	{
        // Each binding is skipped when its button isn't assigned; the strings name the handler
        // methods below.
        if (EnergyYesButton != null)
        {
            RegistUIButton(EnergyYesButton, "OnEnergyYesButtonClicked");	
        }

        if (EnergyNoButton != null)
        {
            RegistUIButton(EnergyNoButton, "OnEnergyNoButtonClicked");
        }

        if (EnergyOKButton != null)
        {
            RegistUIButton(EnergyOKButton, "OnEnergyOKButtonClicked");
        }

        if (YesToShopButton != null)
        {
            RegistUIButton(YesToShopButton, "OnYesToShopButtonClicked");
        }

        if (NoToShopButton != null)
        {
            RegistUIButton(NoToShopButton, "OnNoToShopButtonClicked");
        }

        if (treasureGetAnimBg != null)
        {
            RegistUIButton(treasureGetAnimBg, "OnTreasureGetAnimBgClicked");
        }

        if(MaxEnergyOKButton != null)
        {
            RegistUIButton(MaxEnergyOKButton, "onMaxEnergyOKButtonClicked");
        }
	}
	
	void Start()
	{
		battlePopup.SetActive(false);	
		eventPopup.SetActive(false);
		treasureGetAnim.SetActive(false);
        EnergyWindow.SetActive(false);

        SetAtlasTexture();
	}
	
	// バトルポップアップ版
	public void ShowBattlePopup(MassBattlePopupModel model)
	{
		questNameLabel.text = model.massBattleName;
		apLabel.text = model.useStamina.ToString();
		enemyLevelLabel.text = model.difficulty.ToString();
		
		// ドロップアイテムリストをクリアする
		GameObjectUtility.ClearChildren(getItems.gameObject);
		
		// Old drop icons are cleared first so repeated calls don't stack them. One icon is added
		// per drop, and repositionNow makes the grid lay them out again.
		foreach (MassDropItemModel dropItem in model.dropItem)
		{
			GameObject itemIconObj = GameObjectUtility.AddChild(getItems.gameObject, itemIcon);
			ItemIconController itemIconController = itemIconObj.GetComponent<ItemIconController>();
			itemIconController.CategoryId = dropItem.itemType;
			itemIconController.ObjectId = dropItem.itemId;
			itemIconController.CardImg = dropItem.unitImg;
			itemIconController.Init();
		}
		getItems.repositionNow = true;

        // 選択を有効化
        AreaCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        FooterCamera.eventReceiverMask = 1 << Config.LAYER_NONE;

        battlePopup.SetActive(true);

        // The Yes button's collider is re-enabled every time the popup opens.
        yesButton.GetComponent<Collider>().enabled = true;
    }

    // バトルポップアップをけす
    public void HideBattlePopup(bool changeLayer)
    {
        // With changeLayer false the popup hides but the camera masks stay as ShowBattlePopup set
        // them.
        if (changeLayer)
        {
            // 選択を無効化
            AreaCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
            FooterCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;
        }

        battlePopup.SetActive(false);
    }

	// イベントポップアップ版
	public void ShowEventPopup(MassRewardModel model)
	{
		// いったん前回取得アイテムをクリアする
		GameObjectUtility.ClearChildren(itemRoot);
		
		// 取得したアイテムを追加する
		GameObject itemIconObj = NGUITools.AddChild(itemRoot, itemIcon);
		ItemIconController itemIconController = itemIconObj.GetComponent<ItemIconController>();
		itemIconController.CategoryId = model.rewardType;
		itemIconController.ObjectId = model.rewardId;
		itemIconController.CardImg = model.unitImg;
		itemIconController.Init();

		//取得アイテム名を表示する
		itemNameLabel.text = ItemIconUtility.GetItemName(model.rewardType, model.rewardId);

		// 取得アイテム数を表示する
		if(model.rewardType == 1 || model.rewardType == 2 || model.rewardType == 8 || model.rewardType == 9)
		{
			//個数は1固定とする
			itemCountLabel.text = "×1";
		}
		else
		{
			//個数はレスポンスから取得する
			itemCountLabel.text = "×" + model.rewardId;
		}
		
		// 選択を有効化
        AreaCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        FooterCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		
		// 宝箱取得アニメーションを有効化
		treasureGetAnim.SetActive(true);
	}
	
	// イベントポップアップをけす
	public void HideEventPopup()
	{
		// 選択を無効化
        AreaCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;
		
		// Hides only eventPopup; treasureGetAnim is hidden by the background tap handler, not
		// here.
		eventPopup.SetActive(false);
	}

    public void ShowBuyEnergyWindow()
    {
        // The user model is read fresh each time the window opens, and the message shows its
        // current coin count.
        userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        EnergyTitleLabel.text = "体力が不足しています";
        EnergyLabel.text = ("召喚石を1個使用して"+ System.Environment.NewLine + "体力を全回復できます。"+ System.Environment.NewLine +"召喚石所持数：[ff0000]" + userData.coin + "[-]個");
        EnergyYesButton.SetActive(true);
        EnergyNoButton.SetActive(true);
        EnergyOKButton.SetActive(false);
        YesToShopButton.SetActive(false);
        NoToShopButton.SetActive(false);
        MaxEnergyOKButton.SetActive(false);
        EnergyWindow.SetActive(true);
    }

    public void ShowMaxStaminaNotEnough()
    {
        EnergyTitleLabel.text = "最大体力が不足しています";
        EnergyLabel.text = ("最大体力が足りません。" + System.Environment.NewLine + "最大体力はユーザーランクを"+System.Environment.NewLine+"上げることで上昇します。");
        EnergyYesButton.SetActive(false);
        EnergyNoButton.SetActive(false);
        EnergyOKButton.SetActive(false);
        YesToShopButton.SetActive(false);
        NoToShopButton.SetActive(false);
        MaxEnergyOKButton.SetActive(true);
        EnergyWindow.SetActive(true);
    }

    public void OnEnergyYesButtonClicked()
    {
        // With at least one coin, the recovery request is sent and OnReceiveStaminaRec handles the
        // reply. With zero or fewer, the same window switches to the shop prompt.
        if (userData.coin > 0)
        {
            var api = MsgPackDataAPI.CreateConnection<StaminaRecRsltRes>("/shop/recovery_stamina", OnReceiveStaminaRec);
            Singleton<APIManager>.Instance.StartConnection(api);
        }
        else
        {
            EnergyTitleLabel.text = "召喚石購入";
            EnergyLabel.text = ("召喚石を所持していません。" + System.Environment.NewLine + "購入画面へ移動しますか？");
            EnergyYesButton.SetActive(false);
            EnergyNoButton.SetActive(false);
            EnergyOKButton.SetActive(false);
            YesToShopButton.SetActive(true);
            NoToShopButton.SetActive(true);
            MaxEnergyOKButton.SetActive(false);
            EnergyWindow.SetActive(true);
        }
    }

    /// <summary>
    /// The No, OK, No-to-shop and max-stamina OK handlers all close the window and restore the same
    /// two camera masks.
    /// </summary>
    public void OnEnergyNoButtonClicked()
    {
        // 選択を無効化
        AreaCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;

        EnergyWindow.SetActive(false);
    }

    public void OnEnergyOKButtonClicked()
    {
        EnergyWindow.SetActive(false);

        // 選択を無効化
        AreaCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;
    }

    public void OnYesToShopButtonClicked()
    {
        // The window closes and the masks are restored before switching to the shop page with a
        // loading effect and a clean load.
        EnergyWindow.SetActive(false);

        // 選択を無効化
        AreaCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;

        // 商店へ遷移する
        Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", 
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Clean, 
			new ShopTopPagePretask());
    }

    public void OnNoToShopButtonClicked()
    {
        EnergyWindow.SetActive(false);

        // 選択を無効化
        AreaCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;
    }

    // 体力最大量システム関連処理
    public void OnReceiveStaminaRec(StaminaRecRsltRes res)
    {
        if (res.header.IsSuccess())
        {
            // 体力をデータベースに書き込む
            userData.stamina = res.staminaRecRslt.afterStamina;

            // 表示されている体力を更新する
            AreaPageController areaPage = FindObjectOfType<AreaPageController>();
            // The area page is found by type and refreshed only if present. The slider is stamina
            // over staminaMax, e.g. 30 of 60 gives 0.5.
            if (areaPage != null)
            {
                areaPage.ShowUserStatus();
                areaPage.APLabel.text = "体力:[ffd11b]" + userData.stamina + "[-]/" + userData.staminaMax;
                areaPage.APSlider.value = (float)userData.stamina / (float)userData.staminaMax;
                areaPage.UpdateUserStatus();
            }

            EnergyTitleLabel.text = "体力回復";
            EnergyLabel.text = "体力を全回復しました。";

            // 体力が回復したので、通知を更新、知らせる必要があるなら通知をセットしたり、削除したりする
            if (res.staminaRecRslt != null && res.staminaRecRslt.staminaMax > res.staminaRecRslt.afterStamina)
            {
                // A notification is scheduled for the missing amount, e.g. max 60 after 45 gives
                // 15; when stamina is full or the result is absent, it is removed.
                LocalNotificationUtility.SetStaminaNotification(res.staminaRecRslt.staminaMax - res.staminaRecRslt.afterStamina);
            }
            else
            {
                LocalNotificationUtility.RemoveStaminaNotification();
            }
        }
        else
        {
            // On failure, the server's message replaces the body text and the title is left as it
            // was.
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
            EnergyLabel.text = res.header.errorMessage;
        }

        // ボタンの表示を切り替える
        EnergyYesButton.SetActive(false);
        EnergyNoButton.SetActive(false);
        EnergyOKButton.SetActive(true);
        YesToShopButton.SetActive(false);
        NoToShopButton.SetActive(false);
        MaxEnergyOKButton.SetActive(false);
    }

    //宝箱取得アニメーションのタップイベント
	public void OnTreasureGetAnimBgClicked()
	{
		//宝箱取得アニメーションを削除
		treasureGetAnim.SetActive(false);

		//取得アイテムを表示
		eventPopup.SetActive(true);
	}

    /// <summary>
    /// Closes the max-stamina notice and restores the camera masks like the other close handlers.
    /// </summary>
    public void onMaxEnergyOKButtonClicked()
    {
        EnergyWindow.SetActive(false);

        AreaCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;
    }

}
