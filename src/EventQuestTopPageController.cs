/*
 * Drives the event quest top page. The page has a user status header with stamina and rank, a
 * scrolled grid of daily, competition and joint quest banners, a help window, and one shared popup
 * used for server errors and for clear or completion rewards. Awake wires the buttons and may
 * create a top-right banner. Each OnEnable reads UserDataModel, turns a pending OnErrorModel into
 * the popup and deletes it, rebuilds the banners, shows any pending reward and seeds the stamina
 * timers. Update then ticks those timers so the stamina label and countdown refresh every half
 * second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------------------------------
// ページコントローラクラス
//------------------------------------------------------------------------
public class EventQuestTopPageController : UIControllerBase
{
	// UI
	public UICamera camera; 
	
	public GameObject HelpButton; 
	public GameObject HelpWindow; 
	public GameObject HelpCloseButton; 
	public UILabel RankLabel;
	public UISlider RankSlider;
	public UILabel APLabel;
	public UILabel LabelApTime;
	public UISlider APSlider;
	public UILabel LabelRankDetail;

	public GameObject ScrollPanel; 
	
	public GameObject Grid;
	public UIGrid UIGrid;
	/// <summary>
	/// These are the template objects for the three banner kinds. They may sit inside Grid, which
	/// is why DestroyBannerList skips them.
	/// </summary>
	public GameObject DailyBannerInfo;
	public GameObject CompetitionBannerInfo;
	public GameObject JointBannerInfo;
	public GameObject BannerButton;
	public GameObject BannerBase;
	
	// ポップアップ
	public GameObject CountionPopup; 
	public UILabel PopupTitleLabel; 
	public UILabel PopupMessLabel; 

	/// <summary>
	/// Each ErrorN container holds the buttons for one popup state. Set 1 offers recovery with a
	/// stone or cancel, set 2 only closes, set 3 offers the shop or cancel, and set 4 only
	/// acknowledges.
	/// </summary>
	public GameObject Error1BtnContainer; 
		public GameObject Error1OkBtn; 
		public GameObject Error1CancelBtn; 
	public GameObject Error2BtnContainer; 
		public GameObject Error2CancelBtn; 
	public GameObject Error3BtnContainer; 
		public GameObject Error3OkBtn; 
		public GameObject Error3CancelBtn; 
	public GameObject Error4BtnContainer; 
		public GameObject Error4OkBtn;

	
	public enum DailyQuestType
	{
		Mon = 1, 
		Tue = 2, 
		Wed = 3, 
		Thu = 4, 
		Fri = 5, 
		Sat = 6, 
		Sun = 7, 
		Other = 8, 
	}

	private UserDataModel userData = null;

	/// <summary>
	/// StaminaTimer limits how often the label refreshes to StaminaUpdateInterval.
	/// StaminaUpdateTimer counts seconds toward the next recovery and is compared with
	/// StaminaIntervalSecond.
	/// </summary>
	private float StaminaTimer; 
	private float StaminaUpdateTimer; 
	private float StaminaIntervalSecond; 
	private float StaminaUpdateInterval = 0.5f; 

	//------------------------------------------------------------------------
	// init
	//------------------------------------------------------------------------
	void Awake()                                    							// Use this for initialization
	{
		/* *** Help *** */
		
		// Helpボタン
		if( HelpButton != null ) 
		{
			RegistUIButton( HelpButton,"OnHelpButtonClicked", UIButtonMessage.Trigger.OnClick); 
		}
		
		// Helpの閉じるボタン
		if( HelpCloseButton != null ) 
		{
			RegistUIButton( HelpCloseButton,"OnHelpCloseButtonClicked", UIButtonMessage.Trigger.OnClick); 
		}


		// Unlike the help buttons, these are registered without null checks, so every popup button
		// must be assigned. Error3's OK goes to the shop, and Error4's OK only closes the popup.
		RegistUIButton(Error1OkBtn, "OnError1OkBtnClicked", UIButtonMessage.Trigger.OnClick); 
		RegistUIButton(Error3OkBtn, "OnError1ShopBtnClicked", UIButtonMessage.Trigger.OnClick); 
		RegistUIButton(Error1CancelBtn, "OnErrorCancelBtnClicked", UIButtonMessage.Trigger.OnClick); 
		RegistUIButton(Error2CancelBtn, "OnErrorCancelBtnClicked", UIButtonMessage.Trigger.OnClick); 
		RegistUIButton(Error3CancelBtn, "OnErrorCancelBtnClicked", UIButtonMessage.Trigger.OnClick); 
		RegistUIButton(Error4OkBtn, "OnErrorCancelBtnClicked", UIButtonMessage.Trigger.OnClick); 

		/* *** Banners *** */
        initBanner();
		if (BannerButton != null)
		{
			RegistUIButton(BannerButton, "OnBannerButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		
	}
	
	void Start()
	{
	}
	
	//------------------------------------------------------------------------
	// フレーム更新
	//------------------------------------------------------------------------
	void Update()                                   						// Update is called once per frame
	{
		// Both timers advance every frame. Only StaminaTimer is reset here; StaminaUpdateTimer
		// keeps counting until UpdateStamina applies a recovery.
		StaminaUpdateTimer	+= Time.deltaTime; 
		StaminaTimer 		+= Time.deltaTime; 
		
		// With the 0.5 second interval, at 60 fps the refresh runs about every 31st frame.
		if(StaminaTimer > StaminaUpdateInterval)
		{
			UpdateStamina(); 
			StaminaTimer = 0.0f; 
		}
	}
	
	//------------------------------------------------------------------------
	// init data
	//------------------------------------------------------------------------
	void OnEnable() 
	{
		// load atlas
		SetAtlasTexture(); 

		// Read before the error block because the popup messages show userData.coin.
		userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>(); 
		
		// エラー処理
		var errorModel = Singleton<DataBase>.Instance.GetModel<OnErrorModel>(); 
		// A stored OnErrorModel is turned into the popup and then deleted below, so each error is
		// shown once.
		if(errorModel != null)
		{
			// Status 1 (no paid stones) gets the recovery offer. Status 4 gets a notice that max
			// stamina is too low. Any other status shows the server's message with a close-only
			// button.
			if(errorModel.category == OnErrorModel.ErrorCategory.STAMINA)
			{
				if(errorModel.header.status == 1)	// 1, 有償石不足
				{
					Error1BtnContainer.SetActive(true); 
					PopupTitleLabel.text 	= "体力が不足しています"; 
					PopupMessLabel.text 	= string.Format("召喚石を1個使用して{0}体力を全回復できます。{1}召喚石所持数：[ff0000]{2}[-]個", 
												Environment.NewLine, Environment.NewLine, userData.coin); 
				}
				else if(errorModel.header.status == 4)	// 4, スタミナ回復量不足
				{
					Error4BtnContainer.SetActive(true); 
					PopupTitleLabel.text 	= "最大体力が不足しています"; 
					PopupMessLabel.text 	= string.Format("最大体力が足りません。{0}最大体力はユーザーランクを{1}上げることで上昇します。",
												Environment.NewLine, Environment.NewLine); 
				}
				else
				{
					Error2BtnContainer.SetActive(true); 
					PopupTitleLabel.text 	= "エラー"; 
					PopupMessLabel.text 	= errorModel.header.errorMessage; 
				}
			}
			 else if (errorModel.category == OnErrorModel.ErrorCategory.PVP || errorModel.category == OnErrorModel.ErrorCategory.SPQANDTF)
			{
				// For PVP and SPQANDTF, status 1 offers gate key recovery. There is no status 4
				// case here, so status 4 falls through to the generic message.
				if(errorModel.header.status == 1)	// 1, 有償石不足
				{
					Error1BtnContainer.SetActive(true); 
					PopupTitleLabel.text 	= "ゲートキーが不足しています"; 
					PopupMessLabel.text 	= string.Format("召喚石を1個使用して{0}ゲートキーを全回復できます。{1}召喚石所持数：[ff0000]{2}[-]個", 
												Environment.NewLine, Environment.NewLine, userData.coin); 
				 }
				 else
				 {
					 Error2BtnContainer.SetActive(true); 
					 PopupTitleLabel.text 	= "エラー"; 
					 PopupMessLabel.text 	= errorModel.header.errorMessage; 
				 }
			}
			
			// The popup opens whatever the category is. A category outside both branches leaves
			// the labels and button containers as they were.
			CountionPopup.SetActive(true); 

			Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>(); 

			// Limits UI input to the 2dPOPUP layer. 1 << layer index gives a single-bit mask
			// (layer 9 gives 512), so only popup widgets take clicks until cancel restores the
			// Default layer.
			camera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT); 
		}

	    // These run after the error block. CheckCompReward may reuse the same popup and overwrite
	    // any error text set above.
	    ShowUserStatus();
	    InitBannerInfo();
	    CheckCompReward();
	    // elapsedSecond seeds progress toward the next recovery. A user already 40 of 60 seconds
	    // in sees a countdown of 0:20.
	    StaminaIntervalSecond = userData.staminaRecoveryIntervalSec;
	    StaminaUpdateTimer = userData.elapsedSecond;
	}

	private void    initBanner()
	{

        // Only a banner of type 8 is placed here. If there is no such model, or no cached texture
        // for its image, no button is created and BannerButton keeps its inspector value.
        var bannerInfo =  Singleton<DataBase>.Instance.FindModel<BannerInfoModel>(
				(BannerInfoModel model) => (model.type == 8));
		if (bannerInfo == null)
		{
			return;
		}
        var texChache = TextureListModel.GetTextureModel("banner", bannerInfo.img);
        if (texChache == null)
            return;
		var AnchorRight = camera.transform.FindChild("Anchor_TopRight/Panel").gameObject;
		BannerButton = GameObjectUtility.AddChild(AnchorRight, BannerBase);
		// This is a fixed offset from the top-right anchor panel, in that panel's local units.
		BannerButton.transform.localPosition = new Vector3(-520.0f, -60.0f, 0.0f);
		BannerButton.transform.FindChild("Banner").gameObject.GetComponent<UITexture>().mainTexture = texChache.Texture;
        BannerButton.transform.FindChild("Banner").gameObject.GetComponent<UITexture>().alpha = 1.0f;
       
        // OnBannerButtonClicked later looks up the model from the clicked button through the same
        // extensions class.
        UIControllerBaseWithBanners.UIControllerExtensions.SetBannerButtonName(this, BannerButton, bannerInfo);
	}
	
	//------------------------------------------------------------------------
	// ステータスの表示
	//------------------------------------------------------------------------
	void UpdateStamina()
	{
		// Recovery and the countdown only run below the cap; at or above staminaMax the countdown
		// label is hidden.
		if(userData.stamina < userData.staminaMax)
		{
			LabelApTime.gameObject.SetActive(true);
			
			// Each time the timer passes StaminaIntervalSecond, staminaRecoveryVal is added once
			// and the timer restarts from zero.
			if(StaminaUpdateTimer > StaminaIntervalSecond)
			{
				userData.stamina 	+= userData.staminaRecoveryVal; 
				StaminaUpdateTimer 	 = 0.0f;
			}
			
			// 時間更新
			int updateSecond = (int)(StaminaIntervalSecond - StaminaUpdateTimer); 
			TimeSpan StaminaTS = new TimeSpan(0,0,updateSecond); 
			LabelApTime.text = string.Format("あと {0}:{1:D2}",  StaminaTS.Minutes, StaminaTS.Seconds); 
		}
		else
		{
			LabelApTime.gameObject.SetActive(false);
			
		}

		APLabel.text = string.Format("体力:[ffd11b]{0}[-]/{1}", userData.stamina, userData.staminaMax); 
		// Fill fraction of the bar; 45 of 60 stamina gives 0.75.
		APSlider.value = (float)userData.stamina / (float)userData.staminaMax; 
	}
	private void ShowUserStatus()
	{
		// With no UserDataModel, the header is left untouched.
		if(userData != null)
		{
			LabelApTime.gameObject.SetActive(false);
			APLabel.text =  string.Format("体力:[ffd11b]{0}[-]/{1}", userData.stamina,  userData.staminaMax); 
			RankLabel.text =  string.Format("Rank:[ffd11b]{0}[-]", userData.level); 
			
			APSlider.value = (float)userData.stamina / (float)userData.staminaMax; 
			// Shows progress within the current rank: exp minus the experience needed to reach
			// this rank, divided by the amount needed for the next one. With exp 1250, accumExp
			// 1000 and nextExp 500, this gives 0.5 and the label 250/500.
			RankSlider.value = (float)(userData.exp - userData.playerParameterMst.accumExp) / (float)userData.playerParameterMst.nextExp;
			
			LabelRankDetail.text = string.Format("{0}/{1}", (userData.exp - userData.playerParameterMst.accumExp), userData.playerParameterMst.nextExp); 
		}
	}
	
	//------------------------------------------------------------------------
	// クエストリストの表示描画
	//------------------------------------------------------------------------
	private void InitBannerInfo()
	{
		// Each quest kind is optional; a null array just adds no banners of that kind.
		DayQuestDataModel[] DayQuestData = Singleton<DataBase>.Instance.GetModel<DayQuestDataModel[]>();     	// クエストリスト
		CompetitionQuestDataModel[] CompetitionQuestData = Singleton<DataBase>.Instance.GetModel<CompetitionQuestDataModel[]>();     	// クエストリスト
		JointQuestDataModel[] JointQuestData = Singleton<DataBase>.Instance.GetModel<JointQuestDataModel[]>();     	// クエストリスト
		
		// Removes the banners from the previous enable before the new ones are added.
		DestroyBannerList();
		
		// デイリーバナー
		if (DayQuestData != null)
		{
			foreach(var day in DayQuestData)
			{
				GameObject DailyBanner = NGUITools.AddChild(Grid, DailyBannerInfo); 
				DailyQuestBannerInfoBaseController dailyController = DailyBanner.GetComponent<DailyQuestBannerInfoBaseController>(); 
				dailyController.model = day; 
				dailyController.Init(); 

				DailyBanner.SetActive(true); 
			}
		}
		
		// コンペバナー
		if (CompetitionQuestData != null)
		{
			foreach(var comp in CompetitionQuestData)
			{
				GameObject CompetitionBanner = NGUITools.AddChild(Grid, CompetitionBannerInfo);
				CompetitionQuestBannerInfoBaseController compController = CompetitionBanner.GetComponent<CompetitionQuestBannerInfoBaseController>(); 
				compController.model = comp; 
				compController.Init(); 

				CompetitionBanner.SetActive(true); 
			}
		}
		
		// ジョイントバナー
		if (JointQuestData != null)
		{
			foreach(var joint in JointQuestData)
			{
				GameObject JointBanner = NGUITools.AddChild(Grid, JointBannerInfo);
				JointQuestBannerInfoBaseController jointController = JointBanner.GetComponent<JointQuestBannerInfoBaseController>(); 
				jointController.model = joint; 
				jointController.Init(); 

				JointBanner.SetActive(true); 
			}
		}
	    this.UIGrid.repositionNow = true;
		// Starts a spring scroll to y 105 with strength 50 only when the panel has no SpringPanel
		// yet, so later enables do not start it again.
		if (ScrollPanel.GetComponent<SpringPanel>() == null)
		{
			SpringPanel.Begin(ScrollPanel, new Vector3(0.0f, 105.0f, 0.0f), 50.0f); 
		}
	}

	private void CheckCompReward()
	{
		BattleEffectModel battleEffectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>(); 
		BattleDataModel battleDataModel = Singleton<DataBase>.Instance.GetModel<BattleDataModel>(); 
		
		// Both models are required. Pending reward data is shown once and then cleared below.
		if(battleEffectModel == null || battleDataModel == null) return;
		
		// Rewards are shown only after NORMAL_QUEST, SP_QUEST or TOWER_QUEST battles.
		if ((BattleType)battleDataModel.battleType != 
			BattleType.NORMAL_QUEST && 
			(BattleType)battleDataModel.battleType != BattleType.SP_QUEST &&
			(BattleType)battleDataModel.battleType != BattleType.TOWER_QUEST)                                                      return;         // 対象クエストで無い
		if (battleEffectModel.clearCompReward == null)                                          return;     // 報酬無し
		if (battleEffectModel.rewardKind == 0)                                      return;     // 報酬無し
		if (battleEffectModel.clearCompReward.itemType == 0)                        return;     // 報酬アイテムタイプ無し
		if (battleEffectModel.clearCompReward.itemId == 0)                      return;     // 報酬アイテムID無し
		
		string message = "";
		
		// 演出情報生成
		if (battleEffectModel.rewardKind == 1)
		{
			PopupTitleLabel.text 	= "クリア報酬獲得"; 
			message = "{1}クリア！{0}{2}{0}を獲得しました。"; 
		}
		else {
			PopupTitleLabel.text 	= "コンプ報酬獲得"; 
			message = "{1}の{0}全てのアイテムを獲得した為{0}{2}{0}を獲得しました。"; 
		}

		string rewardItem; 
		switch(battleEffectModel.clearCompReward.itemType)
		{
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
				rewardItem = string.Format("{0} × {1}", battleEffectModel.clearCompReward.name, battleEffectModel.clearCompReward.itemId); 
				break; 
			default:
				rewardItem = battleEffectModel.clearCompReward.name; 
				break; 
		}
		
		PopupMessLabel.text 	= string.Format(message,
					Environment.NewLine, battleDataModel.questName, rewardItem); 
		
		// 表示したので削除する
		battleEffectModel.clearCompReward = null; 
		Singleton<DataBase>.Instance.SetModel<BattleEffectModel>(battleEffectModel); 

		
		// Forces the close-only button set. Unlike the error path, the camera input mask is not
		// changed here.
		Error1BtnContainer.SetActive(false); 
		Error2BtnContainer.SetActive(true); 
		CountionPopup.SetActive(true); 
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT); 
	}
	
	//------------------------------------------------------------------------
	// BannerList & Categoryのリソースを開放
	//------------------------------------------------------------------------
	private void DestroyBannerList()
	{
		// Template children are skipped so banners can still be cloned from them.
		foreach( Transform t in Grid.transform )
		{
			if(t.gameObject != DailyBannerInfo &&
				t.gameObject != CompetitionBannerInfo &&
				t.gameObject != JointBannerInfo)
			{
				UnityEngine.Object.Destroy( t.gameObject ); 
			}
        }
	}
	
	//------------------------------------------------------------------------
	// イベントハンドラ
	//------------------------------------------------------------------------
	public void OnBannerButtonClicked(GameObject sender)
	{
		BannerInfoModel model = UIControllerBaseWithBanners.UIControllerExtensions.GetBannerModelFromButton(this, sender);
		if (null == model)
		{
			return;
		}
	    string link = model.link;
	    // For the quest selection link, the banner's area, field, world and quest IDs are copied
	    // into BattleSelectedModel and IsBanner is set before the page switch.
	    if (link == "quest_selection_page")
	    {
	        // パラメータの設定
	        var battleSelectedModel = BattleSelectedModel.Get();
	        battleSelectedModel.areaId = model.areaId;
	        battleSelectedModel.fieldId = model.fieldId;
	        battleSelectedModel.worldId = model.worldId;
	        battleSelectedModel.questId = model.questId;
	        battleSelectedModel.IsBanner = true;
	    }
	    // Links that have a pretask load through the page switcher with a loading effect; links
	    // without one go to SwitchToSummonPage.
	    ConnectionTask pretask = PretaskUtility.getPagePretask(link);
	    if (pretask != null)
		{
	        Singleton<PageSwitchManager>.Instance.SwitchPage(link, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, pretask, null);
		} else {
			UIControllerBaseWithBanners.UIControllerExtensions.SwitchToSummonPage(this, link);
		}
	}

	public void OnHelpButtonClicked()
	{
		HelpWindow.SetActive(true); 
		HelpButton.SetActive(false); 
		
		// Widgets are collected after the window is activated, because GetComponentsInChildren
		// without arguments skips inactive children.
		UIWidget[] WidgetList = HelpWindow.GetComponentsInChildren<UIWidget>(); 
		StartCoroutine(UIWidgetFadein(WidgetList)); 
		
		// Setting the scroll panel to depth 0 while help is open, and back to 1 on close, changes
		// which panel draws on top.
		ScrollPanel.GetComponent<UIPanel>().depth = 0; 
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT); 
	} 
	
	public void OnHelpCloseButtonClicked()
	{
		HelpWindow.SetActive(false); 
		HelpButton.SetActive(true); 
		
		ScrollPanel.GetComponent<UIPanel>().depth = 1; 
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU); 
	} 
	
	/// <summary>
	/// Raises alpha on every widget in steps of 0.05, waiting between steps. WaitForSeconds cannot
	/// resume before the next frame, so the fade takes about twenty frames.
	/// </summary>
	private IEnumerator UIWidgetFadein(UIWidget[] UIWidgetList)
	{
		float addAlpha 	= 0.05f; 
		float waitTIme 	= 0.001f; 

		float alpha 	= 0.0f; 
		
		while(alpha <= 1.0f)
		{
			alpha = (1.0f < alpha + addAlpha) ? 1.0f : alpha; 
		
			foreach (UIWidget widget in UIWidgetList)
			{
				widget.alpha = alpha; 
			}
			
			yield return new WaitForSeconds(waitTIme); 

			alpha += addAlpha; 
		}
		yield return null; 
	}

	private void OnError1OkBtnClicked()
	{
		// Recovery needs at least one paid stone. With none, the popup switches to the Error3 set,
		// which offers the shop.
		if(userData.coin > 0)
		{
			var modelBSM = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>(); 
			string apiRequest = string.Empty; 
			// NORMAL_QUEST recovers stamina, while TOWER_QUEST and SP_QUEST charge gate keys. Any
			// other battle type leaves apiRequest empty, so nothing is sent.
			switch(modelBSM.battleType)
			{
				case BattleType.NORMAL_QUEST :
					apiRequest = "/shop/recovery_stamina"; 
					break; 
				case BattleType.TOWER_QUEST :
				case BattleType.SP_QUEST :
	                    apiRequest = "/competition/charge_gate_key";
				    break; 
			}
			
			if(apiRequest != string.Empty)
			{
			    var api = MsgPackDataAPI.CreateConnection<StaminaRecRsltRes>(apiRequest, OnReceiveStaminaRec); 
				Singleton<APIManager>.Instance.StartConnection(api); 
			}
		}
		else
		{
			Error1BtnContainer.SetActive(false); 
			Error3BtnContainer.SetActive(true); 
			PopupTitleLabel.text	= "召喚石購入"; 
			PopupMessLabel.text 	= string.Format("召喚石を所持していません。{0}購入画面へ移動しますか？", 
											Environment.NewLine); 
		}
	}
	
	/// <summary>
	/// Callback for the recovery request. It switches the popup to the close-only set and shows
	/// either the result or the server's error text.
	/// </summary>
	public void OnReceiveStaminaRec(StaminaRecRsltRes res)
	{
		Error1BtnContainer.SetActive(false); 
		Error2BtnContainer.SetActive(true); 
		PopupTitleLabel.text = "回復結果"; 
		
		if(res.header.IsSuccess())
		{
			// スタミナデータ
			userData.stamina = res.staminaRecRslt.afterStamina; 
			
			APLabel.text 	= string.Format("体力:[ffd11b]{0}[-]/{1}", userData.stamina, userData.staminaMax); 
			APSlider.value  = (float)userData.stamina / (float)userData.staminaMax; 
		
			//スタミナ回復
			PopupMessLabel.text 	= "体力を全回復しました。"; 

            // 通知設定しなおし
            if (res.staminaRecRslt != null && res.staminaRecRslt.staminaMax > res.staminaRecRslt.afterStamina)
            {
                LocalNotificationUtility.SetStaminaNotification(res.staminaRecRslt.staminaMax - res.staminaRecRslt.afterStamina);
            }
            else {
                LocalNotificationUtility.RemoveStaminaNotification();
            }
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage); 
			PopupMessLabel.text 	= res.header.errorMessage; 
		}
	}

	private void OnErrorCancelBtnClicked()
	{
		Error1BtnContainer.SetActive(false); 
		Error2BtnContainer.SetActive(false); 
		Error3BtnContainer.SetActive(false); 
		Error4BtnContainer.SetActive(false); 
		CountionPopup.SetActive(false); 
		
		// Restores normal input by letting the camera send events to the Default layer only.
		camera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU); 
	}

	void OnError1ShopBtnClicked()
	{
		// The shop page is opened with a clean load and a ShopTopPagePretask.
		Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ShopTopPagePretask(), null); 
	}
}
