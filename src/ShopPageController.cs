/*
 * Runs a shop page: it binds buttons in Awake, builds an inventory view and a product grid from
 * the ShopTopModel held in DataBase whenever the object is enabled, and registers purchase
 * callbacks with PurchaseManager. Tapping a product stores it in _selectedPurchase and opens one
 * of three confirmation popups; confirming passes its productId to PurchaseManager, whose success
 * and consume callbacks query /shop again and copy the reply into the labels, the rows and
 * UserDataModel. Stamina recovery and unit-capacity expansion use two small windows that each step
 * through PopupState, and only one of them can be open at a time. Any popup narrows the NGUI
 * camera's event mask and moves the footer to the default layer, and closing it restores both. An
 * age-verification panel records an age bracket, saves it locally and sends the range ID to the
 * server.
 */
using UnityEngine;
using System;
using System.Collections;

/*================================================================================
	クラス
================================================================================*/
public class ShopPageController : UIControllerBase
{
/*================================================================================
	定数・列挙子
================================================================================*/
	public enum PopupType
	{
		/// <summary>
		/// Read from ctrl.popupType after ctrl.UpdatePopUpType() in OnItemBaseClicked: Normal opens
		/// BuyItemWindow, Pack opens BuyItemPackWindow and Error opens BuyErrorWindow.
		/// </summary>
		Normal,
		Pack,
		Error,
	};

	/// <summary>
	/// Drives energyWindowState and unitWindowState: a buy button moves None to Open, the server
	/// reply moves Open to ProcessEnd, and Close (or No while still Open) moves back to None.
	/// </summary>
	public enum PopupState
	{
		None,
		Open,
		ExecProcess,
		ProcessEnd,
	};

/*================================================================================
	公開変数
================================================================================*/
	
	[SerializeField] public GameObject						HomeButton							= null;			// ホームボタン
	[SerializeField] public GameObject						ReturnButton						= null;			// 戻るボタン
	/// <summary>
	/// Each opens a web page in the NetUI webview overlay; see OnWarningButton_1_Clicked and
	/// OnWarningButton_2_Clicked.
	/// </summary>
	[SerializeField] public GameObject                      WarningButton_1						= null;
	[SerializeField] public GameObject						WarningButton_2						= null;
	/// <summary>
	/// Container shown by PopupWarningWindow; the Verification_1 to _3 panels inside it are
	/// switched on and off by the age buttons and by OnReceiveMonthlyPaid.
	/// </summary>
	[SerializeField] public GameObject						WarningWindow						= null;
	/// <summary>
	/// Stamina and unit-capacity windows; each shows Before label plus Yes/No while Open, and After
	/// label plus Close once the server has answered.
	/// </summary>
	[SerializeField] public GameObject						EnergyWindow						= null;
	[SerializeField] public GameObject						UnitWindow							= null;
	
	/// <summary>
	/// Its eventReceiverMask is narrowed to the popup layer or cleared while overlays or
	/// transitions run, and set back to the Default layer when they close.
	/// </summary>
	[SerializeField] public UICamera						NGUICamera							= null;				// NGUI用カメラ

	[SerializeField] public GameObject						Verification_1						= null;			// 年齢確認ページ２０００年以前
	[SerializeField] public GameObject						Verification_2						= null;			// 年齢確認ページ２０００年以後
	[SerializeField] public GameObject						Verification_3						= null;			// 年齢確認ページ２０００年以後
	/// <summary>
	/// Age buttons: Button20, Button19 and Button16 set UserAge to 20, 19 and 16 and UserRangeId to
	/// 3, 2 and 1.
	/// </summary>
	[SerializeField] public GameObject						Button20							= null;			// ボタン
	[SerializeField] public GameObject						Button19							= null;			// ボタン
	[SerializeField] public GameObject						Button16							= null;			// ボタン
	[SerializeField] public GameObject						ButtonPermit						= null;			// ボタン
	[SerializeField] public GameObject						ButtonNoPermit						= null;			// ボタン
	[SerializeField] public GameObject						OKButton							= null;
	[SerializeField] public GameObject						CancelButton						= null;
	
	[SerializeField] public GameObject						BuyEneryButton						= null;			// スタミナ
	[SerializeField] public GameObject						BuyUnitButton						= null;			// ユニット
	[SerializeField] public GameObject						EneryCloseButton					= null;
	[SerializeField] public GameObject						UnitCloseButton						= null;
	[SerializeField] public GameObject						EneryYesButton						= null;
	[SerializeField] public GameObject						UnitYesButton						= null;
	[SerializeField] public GameObject						EneryNoButton						= null;
	[SerializeField] public GameObject						UnitNoButton						= null;
	
	/// <summary>
	/// Swapped by OnReceiveStaminaRec and OnReceiveUnitExp: the Before label is hidden and the
	/// After label shows the result or the server error text.
	/// </summary>
	[SerializeField] public GameObject						EneryBeforeLabel					= null;
	[SerializeField] public GameObject						UnitBeforeLabel						= null;
	[SerializeField] public GameObject						EneryAfterLabel						= null;
	[SerializeField] public GameObject						UnitAfterLabel						= null;
	
	/// <summary>
	/// NGUI labels written with color markup, so text between [ffd11b] and [-] is tinted.
	/// </summary>
	[SerializeField] public UILabel							UnitLabel							= null;
	[SerializeField] public UILabel							APLabel								= null;
	[SerializeField] public UILabel							RankLabel							= null;
	[SerializeField] public UILabel							SummonStoneLabel					= null;
	
	[SerializeField] public UILabel							MonthlyPaidLabel					= null;
	
	/// <summary>
	/// Parent of the product rows; SubInit clears it and adds one ShopBasePrefab instance per
	/// productList entry.
	/// </summary>
	[SerializeField] public GameObject						Grid								= null;
	[SerializeField] public GameObject						ShopBasePrefab						= null;
	
	// 購入ポップアップ系
	[SerializeField] public BuyItemWindowContents			BuyItemWindow						= null;
	[SerializeField] public BuyItemPackWindowContents		BuyItemPackWindow					= null;
	[SerializeField] public BuyErrorWindowContents			BuyErrorWindow						= null;
	
	/// <summary>
	/// Set by OnItemBaseClicked, read by ProcessPurchaseItem to get the productId and by
	/// OnReceiveFinishConsume to lower a purchase limit.
	/// </summary>
	[SerializeField] public GameObject						_selectedPurchase					= null; // 現在の購入品
	
	[SerializeField] public GameObject						ItemNumDetail						= null;
	[SerializeField] public GameObject						ScrollBar							= null;
	[SerializeField] public UILabel							ItemNumDetailLabel					= null;
	
	/// <summary>
	/// ShopViewBase is a template row; ShopViewCreateObjects clones it into its own parent once per
	/// shopViewList entry and then the template itself is hidden.
	/// </summary>
	[SerializeField] public GameObject						ShopViewGrid						= null;
	[SerializeField] public GameObject						ShopViewBase						= null;
	
	/// <summary>
	/// If not assigned in the inspector, Start searches the scene for one.
	/// </summary>
	[SerializeField] public NetUIController					NetUICon							= null;				// 通信中アイコン

/*================================================================================
	非公開変数
================================================================================*/
	private bool _init;
	/// <summary>
	/// Re-read from DataBase in Init and OnReceiveShopTop; OnReceiveFinishConsume stores a new
	/// ShopTopModel in DataBase without reassigning this field.
	/// </summary>
	private ShopTopModel				model	    			= null;
	private UserDataModel				UserDataModel	    	= null;
	/// <summary>
	/// Until a Button20/19/16 handler sets it this holds DateTime's default value, so the day count
	/// in OnReceiveMonthlyPaid comes out very large.
	/// </summary>
	private System.DateTime				LastCheckAgeDate;								// 年齢確認最終確認日
	private int							UserAge					= 0;					// ユーザーの歳
	/// <summary>
	/// Sent to the server as the id query parameter by SaveAgeVerificationToServer.
	/// </summary>
	private int							UserRangeId				= 0;					// ユーザー年齢階層ID
	/// <summary>
	/// Appended to every "/shop?market=" request built in this class.
	/// </summary>
	private int							marketId				= 2;					// ----->>>> マーケットID

	/// <summary>
	/// Set only when a purchase succeeds and cleared by the next OnReceiveFinishConsume; the
	/// consume callbacks leave it false, so their refresh never touches purchase limits.
	/// </summary>
	private bool						isPurchaseSuccess		= false;				// 購入成功

	/// <summary>
	/// Notice popup shown by PopupWarningClosedBataWindow when model.shopEnable is false; its text
	/// is model.message.
	/// </summary>
	[SerializeField] public GameObject						PopupWornClosedBata					= null;			// ポップアップイベント開催にあたりセットインフォメーションの表示
	[SerializeField] public UILabel							WornCloseBetaLabel					= null;			// ポップアップイベント開催にあたりセットインフォメーションの表示
	[SerializeField] public GameObject						PopupWornClosedBataBackButton		= null;			// クローズドベータ告知ポップアップ	戻る
	
	/// <summary>
	/// Both states must be None before either window can open, which keeps the two windows mutually
	/// exclusive.
	/// </summary>
	private PopupState										energyWindowState			= PopupState.None;		// 回復ウィンドウの状態
	private PopupState										unitWindowState				= PopupState.None;		// 所持枠拡大ウィンドウの状態

/*================================================================================
	メソッド
================================================================================*/
	
	private void Awake()
	{
#pragma warning disable 0162
		// The home button is either greyed out and left unbound, or bound after a delay by
		// ButtonRegistration.
		if(HomeButton != null)
		{
			if (!TutorialManager.CanOpenHome())
			{
				// ホームに行けないので要素自体を押せなくする
				UnregistUIButton(HomeButton);
				HomeButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
			else
			// チュートリアル用：登録タイミングを遅らせる
				StartCoroutine(ButtonRegistration());
		}
		if(ReturnButton != null)
		{
			// Handlers are named by string, so renaming any On...Clicked method below also
			// requires changing the matching string here.
			RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (WarningButton_1 != null)
		{
		    RegistUIButton(WarningButton_1, "OnWarningButton_1_Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (WarningButton_2 != null)
		{
		    RegistUIButton(WarningButton_2, "OnWarningButton_2_Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (CancelButton != null)
		{
			RegistUIButton(CancelButton, "OnCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (OKButton != null)
		{
			RegistUIButton(OKButton, "OnOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (BuyEneryButton != null)
		{
			RegistUIButton(BuyEneryButton, "OnBuyEneryButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (BuyUnitButton != null)
		{
			RegistUIButton(BuyUnitButton, "OnBuyUnitButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (EneryCloseButton != null)
		{
			RegistUIButton(EneryCloseButton, "OnEneryCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (UnitCloseButton != null)
		{
			RegistUIButton(UnitCloseButton, "OnUnitCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (EneryYesButton != null)
		{
			RegistUIButton(EneryYesButton, "OnEneryYesButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (UnitYesButton != null)
		{
			RegistUIButton(UnitYesButton, "OnUnitYesButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (EneryNoButton != null)
		{
			RegistUIButton(EneryNoButton, "OnEneryNoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "cancel01");
		}
		if (UnitNoButton != null)
		{
			RegistUIButton(UnitNoButton, "OnUnitNoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "cancel01");
		}
		if (Button20 != null)
		{
			RegistUIButton(Button20, "OnButton20Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (Button19 != null)
		{
			RegistUIButton(Button19, "OnButton19Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (Button16 != null)
		{
			RegistUIButton(Button16, "OnButton16Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (ButtonPermit != null)
		{
			RegistUIButton(ButtonPermit, "OnButtonPermitClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (ButtonNoPermit != null)
		{
			RegistUIButton(ButtonNoPermit, "OnButtonNoPermitClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
	
		// クローズドベータ
		if (PopupWornClosedBataBackButton != null)
		{
			RegistUIButton(PopupWornClosedBataBackButton, "OnPopupWornClosedBataBackButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		
		// 購入ポップアップ系
		if (BuyItemWindow.YesButton != null)
		{
			RegistUIButton(BuyItemWindow.YesButton, "OnBuyButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if(BuyItemWindow.NoButton != null)
		{
			RegistUIButton(BuyItemWindow.NoButton, "OnPopupBuyItemNoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (BuyItemPackWindow.YesButton != null)
		{
			RegistUIButton(BuyItemPackWindow.YesButton, "OnBuyButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (BuyItemPackWindow.NoButton != null)
		{
			RegistUIButton(BuyItemPackWindow.NoButton, "OnPopupBuyItemNoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (BuyErrorWindow.OkButton != null)
		{
			RegistUIButton(BuyErrorWindow.OkButton, "OnPopupBuyItemNoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		
		marketId = 2;		// ----->>>> マーケットID
#pragma warning restore 0162
	}
	
	private void Start()
	{
		// Runs after Awake, so webview and loading-icon calls made later can use the found
		// controller.
		if(NetUICon == null)
		{
			NetUICon = FindObjectOfType<NetUIController>();
		}
	}

	private void OnEnable()
	{
		// OnDisable resets _init, so each re-enable rebuilds the view and grid and registers the
		// PurchaseManager callbacks again.
		if(!_init)
		{
			Init();
		}
	}
	
	private void OnDisable()
	{
		_init = false;
	}

	public void Init()
	{
		// Order matters: models are fetched before the labels, view rows and grid that read them,
		// and SubInit is last because it sets _init.
		SetAtlasTexture();
		
		model = Singleton<DataBase>.Instance.GetModel<ShopTopModel>();
		UserDataModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();

		// The header labels and the closed-beta check run only when a ShopTopModel exists; e.g.
		// stamina 45 of 60 renders "45/60" with 45 tinted.
		if(model != null)
		{
			UnitLabel.text = string.Format("[ffd11b]{0}[-]", model.maxUnit);
			
			RankLabel.text = string.Format("Rank: [ffd11b]{0}[-]", UserDataModel.level);

			APLabel.text = string.Format("[ffd11b]{0}[-]/{1}", model.stamina, model.staminaMax);

			// クローズドベータ告知ポップアップ
			if(!model.shopEnable)
			{
				PopupWarningClosedBataWindow();
			}
		}

		ShopViewCreateObjects();
		// The rows were just added, so UIGrid is asked to lay them out again; the template is then
		// hidden so it does not appear as a row.
		ShopViewGrid.GetComponent<UIGrid>().repositionNow = true;
		ShopViewBase.SetActive(false);

		// Callbacks are positional: the first two slots are left null, then purchase success,
		// purchase error, consume success and consume error.
		Singleton<PurchaseManager>.Instance.AddAllPurchaseFinishCallBack(null, null, OnGetFinishPurchaseSuccess, OnGetFinishPurchaseError
		                                                                             , OnGetFinishConsumeSuccess, OnGetFinishConsumeError);
		
		SubInit();
	}

	/// <summary>
	/// Rebuilds the inventory view from model.shopViewList: clones made by an earlier run are
	/// destroyed first, then one clone of ShopViewBase is added per entry.
	/// </summary>
	void ShopViewCreateObjects()
	{
		// ショップ商品情報エリアCopyを全削除（バグで増えてしまっているかもしれないので）
		foreach (Transform child in ShopViewBase.transform.parent)
		{
			// The template is kept because it is the source for every new clone.
			if (child.gameObject != ShopViewBase)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
		
		// Clones are added under the template's parent, so they sit beside it and are removed
		// again on the next rebuild.
		for (int i = 0, n = model.shopViewList.Length; i < n; i++)
		{
			GameObject copyItem = NGUITools.AddChild(ShopViewBase.transform.parent.gameObject, ShopViewBase);
			if(copyItem != null)
			{
				ShopViewBaseController ctrl = copyItem.GetComponent<ShopViewBaseController>();
				ctrl.nameLabel.text = model.shopViewList[i].name;
				string numColor = "ffd11b";
				// A maxNum of 0 means no cap. An entry at or over its cap shows its count in red,
				// e.g. num 99 with maxNum 99 gives a red "99個", while num 5 with maxNum 0 stays
				// yellow.
				if(model.shopViewList[i].maxNum != 0
				   && model.shopViewList[i].num >= model.shopViewList[i].maxNum)
				{
					numColor = "ff0000";
					ctrl.numLabel.text = string.Format("[ff0000]{0}[-]個", model.shopViewList[i].num);
				}
				else
				{
					ctrl.numLabel.text = string.Format("[ffd11b]{0}[-]個", model.shopViewList[i].num);
				}
				
				// アイテム画像設定
				TextureModel iconModel = TextureListModel.GetTextureModel("item/icon", model.shopViewList[i].img + ".png");
				if(iconModel != null)
				{
					Texture2D itemTex = iconModel.Texture;
					ctrl.iconTexture.mainTexture = itemTex;	
				}
				
				copyItem.SetActive(true);
			}
		}

		// ショップ商品情報エリアが多い場合は、スクロールバーを表示
		if(model.shopViewList.Length >= 6)
		{
			ScrollBar.SetActive(true);
		}
		else
		{
			ScrollBar.SetActive(false);
		}
	}

	/// <summary>
	/// Refreshes counts in place rather than rebuilding: each entry is matched to rows whose name
	/// label equals the entry name, so an entry with no matching row changes nothing and duplicate
	/// names update every match.
	/// </summary>
	void UpdateShopViewObjects(ShopViewListModel[] shopViewList)
	{
		BoostItemInfoDataModel Item_m = Singleton<DataBase>.Instance.GetModel<BoostItemInfoDataModel>();
		
		for (int i = 0; i < shopViewList.Length; i++)
		{
			string shopName = shopViewList[i].name;
		
			foreach (Transform child in ShopViewGrid.transform)
			{
				ShopViewBaseController ctrl = child.gameObject.GetComponent<ShopViewBaseController>();
				if(ctrl.nameLabel.text == shopName)
				{
					if(shopViewList[i].maxNum != 0
					   && shopViewList[i].num >= shopViewList[i].maxNum)
					{
						ctrl.numLabel.text = string.Format("[ff0000]{0}[-]個", shopViewList[i].num);
					}
					else
					{
						ctrl.numLabel.text = string.Format("[ffd11b]{0}[-]個", shopViewList[i].num);
					}
				}
			}
			// 強化アイテム所持数更新
			if(shopViewList[i].type == 12)
			{
				foreach(BoostItemInfoData dt in Item_m.boostItemInfoData)
				{
					if(dt.boostItemMstId == shopViewList[i].id)
					{
						dt.num =  shopViewList[i].num;
					}
				}
			}
		}
	}

	///////////////////////////////////////////////

	public void OnGetFinishPurchaseSuccess(string msg)
	{
		// 課金処理成功したので購入処理行う
		// 再度shopAPIを叩いてアイテム情報取得
		
		if(NGUICamera != null)
		{
			// Sets the mask to the Default layer only; this undoes the popup-layer mask that
			// OnBuyButtonClicked leaves in place while the store purchase runs.
			NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");	// Drag無効
		}
		
		// Tells OnReceiveFinishConsume that this refresh follows a real purchase, so it lowers the
		// item's purchase limit.
		isPurchaseSuccess = true;
		
		// 購入が確定したら、消費を行う
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<ShopTopRes>("/shop?market=" + marketId, OnReceiveFinishConsume);
		// Fetches the shop state again; OnReceiveFinishConsume applies the reply.
		Singleton<APIManager>.Instance.StartConnection(api);
	}
	/// <summary>
	/// Asks PurchaseManager to run consumption again instead of refreshing the page.
	/// </summary>
	public void OnGetFinishPurchaseError(string msg)
	{
		// ConsumeProduct処理が失敗したか、オフラインなので再度ConsumeProductする
		Singleton<PurchaseManager>.Instance.requestConsumeProduct();
	}
	/// <summary>
	/// The consume callbacks refresh just like a purchase success, but they leave isPurchaseSuccess
	/// alone, so no limit is changed.
	/// </summary>
	public void OnGetFinishConsumeSuccess(string msg)
	{
		if(NGUICamera != null)
		{
			NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");	// Drag無効
		}
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<ShopTopRes>("/shop?market=" + marketId, OnReceiveFinishConsume);
		Singleton<APIManager>.Instance.StartConnection(api);
	}
	public void OnGetFinishConsumeError(string msg)
	{
		if(NGUICamera != null)
		{
			NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");	// Drag無効
		}
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<ShopTopRes>("/shop?market=" + marketId, OnReceiveFinishConsume);
		Singleton<APIManager>.Instance.StartConnection(api);
	}
	/// <summary>
	/// On success with a shopTop it stores the model, rewrites the unit and stamina labels and
	/// inventory counts, and copies stone count, unit cap and stamina into UserDataModel. A failed
	/// reply is only logged.
	/// </summary>
	public void OnReceiveFinishConsume(ShopTopRes res)
	{
		if(res.header.IsSuccess())
		{
			if(res.shopTop != null)
			{
				Singleton<DataBase>.Instance.SetModel<ShopTopModel>(res.shopTop);
				
				UnitLabel.text = string.Format("[ffd11b]{0}[-]", res.shopTop.maxUnit);
				
				APLabel.text = string.Format("[ffd11b]{0}[-]/{1}", res.shopTop.stamina, res.shopTop.staminaMax);
				
				UpdateShopViewObjects(res.shopTop.shopViewList);
				
				UserDataModel UserInfo = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
				if(UserInfo != null)
				{
					UserInfo.coin = res.shopTop.summonStoneNum;
					UserInfo.maxUnit = res.shopTop.maxUnit;
					UserInfo.stamina = res.shopTop.stamina;
					UserInfo.staminaMax = res.shopTop.staminaMax;
					Singleton<DataBase>.Instance.SetModel<UserDataModel>(UserInfo);
				}
			}
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}

		// Runs whether or not the server call succeeded, so a purchase-limited item is decremented
		// once per successful purchase even if the refresh failed.
		if(isPurchaseSuccess)
		{
			isPurchaseSuccess = false;
			
			// 購入した商品が買えなくなるア商品であれば、「WebAPIの完了アクション」で、商品が買えないようにしておく
			if (_selectedPurchase != null)
			{
				ShopBaseController ctrl = _selectedPurchase.GetComponent<ShopBaseController>();
				// Only items flagged with isPurchaseLimit are changed; other products stay buyable
				// without any change.
				if (ctrl != null && ctrl.isPurchaseLimit)	// 回数制限商品？
				{
					ctrl.DecrementPurchaseLimit();
				}
			}
		}
	}
	
	////////////////////////////////////////////////
	
	public void SubInit()
	{
		// Rebuilds the product grid: old rows are removed, then one row per productList entry is
		// created, given its model, and wired to OnItemBaseClicked.
		ClearGrid();

		foreach(ProductListModel prod in model.productList)
		{
			GameObject go = CreateScrollItem();
			
			ShopBaseController ctrl = go.GetComponent<ShopBaseController>();
			ctrl.model = prod;
			// The row's _init is set to false right after its model is assigned.
			ctrl._init = false;
			// The subscription lives on the row, so ClearGrid destroying the row also drops the
			// handler.
			ctrl.onPurchaseClicked += OnItemBaseClicked;
			
			if(!model.shopEnable)
			{
				ctrl.UnregistPurchaseButton();
			}
		}
		
		if(Grid != null && Grid.GetComponent<UIGrid>() != null)
		{
			Grid.GetComponent<UIGrid>().repositionNow = true;
		}
		// Marks the page as built so OnEnable skips Init until OnDisable clears this again.
		_init = true;
	}
	
	public GameObject CreateScrollItem() 
	{
		// NGUITools.AddChild instantiates the prefab under Grid, so ClearGrid's loop over Grid's
		// children finds it.
		return NGUITools.AddChild(Grid.gameObject, ShopBasePrefab);
	}
	
	/////////////////////////////////////////////////

	/**
	 * TOPページボタン
	 */
	public void OnHomeButtonClicked()
	{
		// Colliderを無効化
		HomeButton.GetComponent<BoxCollider>().enabled = false;
		// カメラとかを無効化
		if(NGUICamera != null)
		{
			// Masking both input and rendering to LAYER_NONE stops the page from reacting or
			// drawing during the transition, and the disabled collider stops a second tap.
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
			NGUICamera.gameObject.GetComponent<Camera>().cullingMask = 1 << Config.LAYER_NONE;
		}
		// Topページへ遷移
		Singleton<PageSwitchManager>.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new HomePagePretask(true), null);
	}

	// チュートリアル専用　スキップしてきた時にボタン登録できていないので少し遅延させる
	IEnumerator ButtonRegistration()
	{
		// Registration waits one second before binding the home button, for the tutorial skip case
		// described above.
		yield return new WaitForSeconds(1.0f);
		
		RegistUIButton(HomeButton, "OnHomeButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
	}
	
	/**
	 * 戻る<前のページ>ボタン
	 */
	public void OnReturnButtonClicked()
	{
		// カメラとかを無効化
		if(NGUICamera != null)
		{
			// Input and rendering are cut before the switch, as on the home button.
			NGUICamera.gameObject.GetComponent<Camera>().cullingMask = 1 << Config.LAYER_NONE;
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}

		// 前のページ情報取得
		string historyName = PageRoot.PopHistory();

		// Discards overlay pages from the history. E.g. if the pops return "footer_menu_page" and
		// then "summon_top_page", the first is dropped and the page switches to summon_top_page
		// with SummonTopPagePretask; a null stops the loop.
		for(; historyName != null && historyName == "conversation_page"
		    || historyName == "login_bonus_list_page" || historyName == "tutorial_overlay_page" || historyName == "footer_menu_page";)
		{
			historyName = PageRoot.PopHistory();
		}

	    // An empty history falls back to the home page.
	    if (historyName == null)
	    {
	        historyName = "home_page";
	    }
		
		// 前のページ毎の個別処理
		if(historyName.Equals("unit_detail_page"))
		{
			historyName = "area_page";
		}
		ConnectionTask pretask = null;
		if(historyName.Equals("home_page"))
		{
			pretask = new HomePagePretask(true);
		}
		else if(historyName.Equals("present_box_page"))
		{
			pretask = new PresentBoxPagePretask();
		}
		else if(historyName.StartsWith("area_page"))
		{
			BattleSelectedModel battleSelected = BattleSelectedModel.Get();
			
			int fieldId = battleSelected.fieldId;
			int worldId = battleSelected.worldId;
			pretask = new AreaPagePretask(fieldId, worldId);
			historyName = "area_page";
			
		}
		else if(historyName.Equals("quest_selection_page"))
		{
			BattleSelectedModel battleSelected = BattleSelectedModel.Get();
			
			int areaId = battleSelected.areaId;
			pretask = new QuestSelectionPagePretask(areaId, false);
		}
		else if(historyName.Equals("summon_top_page"))
		{
			pretask = new SummonTopPagePretask();
		}
		else if(historyName.Equals("events/event_quest_top_page"))
		{
			pretask = new EventQuestTopPagePretask();
		}
		else if(historyName.Equals("events/daily_quest_detail_page"))
		{
			pretask = new DailyQuestDatailPagePretask();
		}
		else if(historyName.Equals("events/event_quest_detail_page"))
		{
			pretask = new EventQuestDetailPagePretask();
		}
		else if(historyName.Equals("item_list_page"))
		{
			pretask = new ItemListPagePretask();
		}
		else
		{
			// Unlisted pages are still switched to, with a null pretask.
			Debug.LogError("未対応ページ：" + historyName);
		}
		// ページ遷移
		Singleton<PageSwitchManager>.Instance.SwitchPage(historyName, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, pretask, null);	// 落とし先に設定されているキャッシュを消して、指定されたページにsceneを読み込む
		
		// ポスト処理
		PageRoot.PopHistory();
	}

	/**
	* 課金流通網取引法・全額返金承ります規約
	*/
	public void OnWarningButton_1_Clicked()
	{
		// Webページを開く
		if(NetUICon != null && NGUICamera != null)
		{
			// Runs only when both NetUICon and the camera exist. It opens the webview overlay,
			// blocks page input, moves the footer to the default layer, and sets a CloseCallback
			// that undoes all three.
			GameObject webviewObj = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			WebviewUIController webviewCon = webviewObj.GetComponent<WebviewUIController>();
			webviewCon.SetFrameActive(true);
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;	// Drag無効
			FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);		// フッター無効化
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			webviewCon.CloseCallback = delegate() { 
				NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;	// Drag有効
				FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);		// フッター有効化
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			};
			
			//Webview開いてるInfoの表示設定
			webviewCon.LabelTitle.text = WebviewConfig.MENU_COMMERCIAL_RULE_TEXT;
			
			WebviewLoader loader = webviewCon.GetComponent<WebviewLoader>();
			// The same margin values are used for both legal pages.
			loader.SetMargins(12, 68, 18, 20);
			
			WebviewLoader.LoadURL(WebviewConfig.URL_MENU_COMMERCIAL_RULE);
		}
	}

	/**
	 * 資金決済法
	 */
	public void OnWarningButton_2_Clicked()
	{
		// Webページを開く
		if(NetUICon != null && NGUICamera != null)
		{
			// Same flow as OnWarningButton_1_Clicked with a different title and URL.
			GameObject webviewObj = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			WebviewUIController webviewCon = webviewObj.GetComponent<WebviewUIController>();
			webviewCon.SetFrameActive(true);
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;	// Drag無効
			FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);		// フッター無効化
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			webviewCon.CloseCallback = delegate() {
				NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;	// Drag有効
				FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);		// フッター有効化
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			};
			
			//Webview開いてるInfoの表示設定
			webviewCon.LabelTitle.text = WebviewConfig.MENU_FUND_SETTLEMENT_TEXT;
			
			WebviewLoader loader = webviewCon.GetComponent<WebviewLoader>();
			loader.SetMargins(12, 68, 18, 20);
			
			WebviewLoader.LoadURL(WebviewConfig.URL_MENU_FUND_SETTLEMENT);
		}
	}
	
	public void OnItemBaseClicked(GameObject sender)
	{
		// Recorded before any checks, so ProcessPurchaseItem acts on this row even when no popup
		// could be shown.
		_selectedPurchase = sender;
		
		ShopBaseController ctrl = sender.GetComponent<ShopBaseController>();
		
		if(ctrl != null && ctrl.model != null)
		{
			ctrl.UpdatePopUpType();
			
			bool popupDisp = false;
			switch(ctrl.popupType)
			{
				case PopupType.Normal:			// "このアイテムを購入しますか？"
					if(BuyItemWindow.Window != null)
					{
						BuyItemWindow.ItemTitle.text = ctrl.TitleLabel.text;
						BuyItemWindow.ExplainLabel.text = ctrl.model.outline;
						string strText = "このアイテムを購入しますか？";
						// A positive limit adds a second line, e.g. purchaseLimit 3 gives
						// "(あと3個購入可能です)"; 0 or less adds nothing.
						if(0 < ctrl.model.purchaseLimit)
						{
							strText += "\n" + string.Format("[A00002](あと{0}個購入可能です)[-]", ctrl.model.purchaseLimit);
						}
						BuyItemWindow.PurchaseInfoLabel.text = strText;
						
						TextureModel iconModel = TextureListModel.GetTextureModel("item", ctrl.model.img);
						if(iconModel != null)
						{
							Texture2D itemTex = iconModel.Texture;
							BuyItemWindow.ItemTexture.mainTexture = itemTex;	
						}
						
						BuyItemWindow.Window.SetActive(true);
						popupDisp = true;
					}
					break;
				case PopupType.Pack:
					if(BuyItemPackWindow.Window != null)
					{
						BuyItemPackWindow.ItemTitle.text = ctrl.TitleLabel.text;
						BuyItemPackWindow.ExplainLabel.text = ctrl.model.outline;
						string strText = "このアイテムを購入しますか？";
						// Pack windows write the limit into PurchaseLimitLabel, and when there is
						// no positive limit the label keeps whatever text it had before.
						if(0 < ctrl.model.purchaseLimit)
						{
							BuyItemPackWindow.PurchaseLimitLabel.text = string.Format("[A00002](あと{0}個購入可能です)[-]", ctrl.model.purchaseLimit);
						}

						UserDataModel UserInfo = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
						if(UserInfo != null)
						{
							// Shows the user's current unit cap against the fixed 200.
							BuyItemPackWindow.PossessionNumLabel.text = string.Format("[ffd11b]{0}[-]/{1}", UserInfo.maxUnit, 200);
						}
						
						TextureModel iconModel = TextureListModel.GetTextureModel("item", ctrl.model.img);
						if(iconModel != null)
						{
							Texture2D itemTex = iconModel.Texture;
							BuyItemPackWindow.ItemTexture.mainTexture = itemTex;	
						}

						BuyItemPackWindow.Window.SetActive(true);
						popupDisp = true;
					}
					break;
				case PopupType.Error:
					if(BuyErrorWindow.Window != null)
					{
						BuyErrorWindow.Title.text = ctrl.TitleLabel.text;
						BuyErrorWindow.ErrorLabel.text = ctrl.errorPopUpMessage;
						BuyErrorWindow.Window.SetActive(true);
						popupDisp = true;
					}
					break;
			}
			
			// Input is narrowed only if a window actually opened, so a missing window leaves the
			// page usable.
			if(popupDisp)
			{
				// ウインドウ表示中はドラッグ制限
				if(NGUICamera != null)
				{
					NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;	// Drag無効
				}
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			}
		}
	}

	public void OnBuyButtonClicked(GameObject sender)
	{
		// The purchase starts before the popups close; its result comes back through the
		// PurchaseManager callbacks registered in Init.
		ProcessPurchaseItem();
		
		if(BuyItemWindow.Window != null)
		{
			BuyItemWindow.Window.SetActive(false);
		}
		if(BuyItemPackWindow.Window != null)
		{
			BuyItemPackWindow.Window.SetActive(false);
		}
		if(BuyErrorWindow.Window != null)
		{
			BuyErrorWindow.Window.SetActive(false);
		}

		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		if(NGUICamera != null)
		{
			// The mask stays on the popup layer while the store purchase runs; the purchase
			// success and consume callbacks set it back to Default.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;	// Drag無効
		}
	}
	
	/// <summary>
	/// Closes all three popups, whichever one is open, and restores page input and the footer layer
	/// without starting a purchase.
	/// </summary>
	public void OnPopupBuyItemNoButtonClicked()
	{
		if(BuyItemWindow.Window != null)
		{
			BuyItemWindow.Window.SetActive(false);
		}
		if(BuyItemPackWindow.Window != null)
		{
			BuyItemPackWindow.Window.SetActive(false);
		}
		if(BuyErrorWindow.Window != null)
		{
			BuyErrorWindow.Window.SetActive(false);
		}
		
		if(NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;	// Drag有効
		}

		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	//**********************************************************
	
	public void OnReceiveMonthlyPaid(MonthlyPaidRes res)
	{
		// Stores the monthly-paid model and shows its value; a failure is only logged, and the age
		// checks below still run.
		if(res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<MonthlyPaidModel>(res.monthlyPaid);
			MonthlyPaidLabel.text = res.monthlyPaid.monthlyPaid.ToString();
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
		
		
		// 年齢確認書関連 ＋ 購入処理
		int checkedDays = (int)System.DateTime.Now.Subtract(LastCheckAgeDate).TotalDays;								// 年齢チェックしてから何日か計算

		// 固定値にしちゃう！テスト用
		UserAge = 30;
		
		// 年齢確認処理
		if(UserAge == 0)												// 年齢判定まだしていない
		{
			// Age 0 means no verification is on record, so the first panel is shown.
			PopupWarningWindow();
			Verification_1.SetActive(true);
			Verification_2.SetActive(false);
			Verification_3.SetActive(false);
		}
		else
		{
			// checkedDays is the whole number of days since LastCheckAgeDate (the cast truncates,
			// e.g. 91.7 gives 91). Re-verification needs more than 90 days and day-of-month 10, so
			// 95 days on the 9th skips this branch.
			if(90 < checkedDays && System.DateTime.Now.Day == 10)		// 年齢判定してから３ヶ月以上経過＋毎月の特定日(10日)
			{
				PopupWarningWindow();
				Verification_1.SetActive(true);
				Verification_2.SetActive(false);
				Verification_3.SetActive(false);
			}
			else if(UserAge < 20)														// ユーザーの年齢が２０歳未満なので３pop表示
			{
				// Under 20 the panel goes straight to Verification_3.
				PopupWarningWindow();
				Verification_1.SetActive(false);
				Verification_2.SetActive(false);
				Verification_3.SetActive(true);
			}
			else 
			{
				// Otherwise the purchase starts immediately.
				Debug.Log("App内課金処理");
				ProcessPurchaseItem();
			}
		}
	}
	
	//**********************************************************

	public void ProcessPurchaseItem()
	{
		// Returns silently with no selection or no ShopBaseController; otherwise its productId
		// goes to PurchaseManager, whose result arrives through the callbacks registered in Init.
		if (_selectedPurchase == null) return ;		// 現在選択している
			
		ShopBaseController ctrl = _selectedPurchase.GetComponent<ShopBaseController>();
		if(ctrl == null) return ;					// ShopBaseController持ってない
		
		string product_id = ctrl.model.productId;	// 購入する商品のID
			
		// App内課金処理
		Singleton<PurchaseManager>.Instance.requestPurchase(product_id);
	}
	
	private IEnumerator DebugProcessPurchaseItem()
	{
		yield return new WaitForSeconds(1.0f);
		
		if(NGUICamera != null)
		{
			NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");	// Drag無効
		}
		
		isPurchaseSuccess = true;
		
		// 購入が確定したら、消費を行う
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<ShopTopRes>("/shop?market=" + marketId, OnReceiveFinishConsume);
		Singleton<APIManager>.Instance.StartConnection(api);
	}
	
	//**********************************************************
	
	// クローズドベータ告知ポップアップ
	
	public void PopupWarningClosedBataWindow()
	{
		// The camera mask is narrowed to the 2dPOPUP layer even if the popup object is missing;
		// OnPopupWornClosedBataBackButtonClicked restores it.
		if(PopupWornClosedBata != null)
		{
			PopupWornClosedBata.SetActive(true);
			WornCloseBetaLabel.text = model.message;
		}
		
		if(NGUICamera != null)
		{
			NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
	}
	
	/// <summary>
	/// Shows the age panel container and limits input to the popup layer; the caller then picks
	/// which Verification panel is visible.
	/// </summary>
	public void PopupWarningWindow()
	{
		if(WarningWindow != null)
		{
			WarningWindow.SetActive(true);
		}
		
		if(NGUICamera != null)
		{
			NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
		
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}
	
	//***********************
	
	public void OnButton20Clicked()								///// 年齢 20歳以上
	{
		// Stamps the check date, saves locally and to the server, then moves to Verification_3.
		UserAge = 20;
		UserRangeId = 3;	//UserAge20以上はid = 3 (User20以下はAppConfig参照)
		
		LastCheckAgeDate = System.DateTime.Now;					// 年齢確認書更新日時
		
		SaveAgeVerification();

		Verification_1.SetActive(false);
		Verification_2.SetActive(false);
		Verification_3.SetActive(true);
	}
	
	public void OnButton19Clicked()								///// 年齢 19歳以下
	{
		// Ages 19 and 16 differ only in range ID (2 and 1); both move to Verification_2.
		UserAge = 19;
		UserRangeId = 2;

		LastCheckAgeDate = System.DateTime.Now;					// 年齢確認書更新日時
		
		SaveAgeVerification();
		
		Verification_1.SetActive(false);
		Verification_2.SetActive(true);
		Verification_3.SetActive(false);
	}
	
	public void OnButton16Clicked()								///// 年齢 16歳以下
	{
		UserAge = 16;
		UserRangeId = 1;
		
		LastCheckAgeDate = System.DateTime.Now;					// 年齢確認書更新日時
		
		SaveAgeVerification();
		
		Verification_1.SetActive(false);
		Verification_2.SetActive(true);
		Verification_3.SetActive(false);
	}
	
	public void OnButtonPermitClicked()								///// 同意する ボタンクリック
	{
		// Agreeing moves from Verification_2 to Verification_3.
		Verification_1.SetActive(false);
		Verification_2.SetActive(false);
		Verification_3.SetActive(true);
	}

	public void OnButtonNoPermitClicked()							///// 同意しない ボタンクリック
	{
		// Declining closes the panel and restores input without purchasing.
		if(WarningWindow != null)
		{
			WarningWindow.SetActive(false);
		}
		
		if(NGUICamera != null)
		{
			NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	public void OnOKButtonClicked()									///// OK ボタンクリック
	{
		// The only age-panel button that goes on to purchase, after restoring input and footer.
		if(WarningWindow != null)
		{
			WarningWindow.SetActive(false);
		}
		
		if(NGUICamera != null)
		{
			NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		
		Debug.Log("App内課金処理");
		ProcessPurchaseItem();
	}
	
	public void OnCancelButtonClicked()								///// キャンセル ボタンクリック
	{
		// Same close steps as declining; no purchase.
		if(WarningWindow != null)
		{
			WarningWindow.SetActive(false);
		}
		
		if(NGUICamera != null)
		{
			NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	/////////////////////////////////////////////////
	
	// ウィンドウ表示
	
	/**
	 * スタミナ回復ボタン押下
	 */
	public void OnBuyEneryButtonClicked()
	{
		// Ignored unless both windows are closed, so a second tap or the other window's button
		// cannot stack popups.
		if(energyWindowState == PopupState.None
		   && unitWindowState == PopupState.None)
		{
			energyWindowState = PopupState.Open;
			
			// 回復ウィンドウを出す
			if(EnergyWindow != null)
			{
				// Resets the window to its question view, since a previous use may have left it
				// showing the result view.
				EnergyWindow.SetActive(true);
				EneryBeforeLabel.SetActive(true);
				EneryAfterLabel.SetActive(false);
				EneryNoButton.SetActive(true);
				EneryYesButton.SetActive(true);
				EneryCloseButton.SetActive(false);
			}

			// ウインドウ表示中はドラッグ制限
			if(NGUICamera != null)
			{
				NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
			}
			
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		}
	}
	
	/**
	 * ユニット拡大ボタン押下
	 */
	public void OnBuyUnitButtonClicked()
	{
		// Same guard as the stamina window.
		if(energyWindowState == PopupState.None
		   && unitWindowState == PopupState.None)
		{
			unitWindowState = PopupState.Open;
			
			// 拡大ウィンドウを出す
			if(UnitWindow != null)
			{
				UnitWindow.SetActive(true);
				UnitBeforeLabel.SetActive(true);
				UnitAfterLabel.SetActive(false);
				UnitNoButton.SetActive(true);
				UnitYesButton.SetActive(true);
				UnitCloseButton.SetActive(false);
			}

			// ウインドウ表示中はドラッグ制限
			if(NGUICamera != null)
			{
				NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
			}
			
			// Previews a gain of two from the cached model, e.g. maxUnit 50 shows "50 ≫ 52".
			UnitBeforeLabel.GetComponent<UILabel>().text = string.Format("{0} ≫ [0b7a02]{1}[-]"
			                                                             , model.maxUnit, (model.maxUnit + 2));
			
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		}
	}

	///////////////////////////
	
	// ウィンドウ：スタミナ回復
	
	public void OnEneryCloseButtonClicked()													// 回復ウィンドウ：最終メッセージ 閉じるボタン押下時
	{
		// Accepted in Open or ProcessEnd, so Close works both before and after the request.
		if(energyWindowState == PopupState.Open
		   || energyWindowState == PopupState.ProcessEnd)
		{
			if(EnergyWindow != null)
			{
				EnergyWindow.SetActive(false);
			}

	        if (NGUICamera != null)
	        {
	            NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
	        }

	        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			
			energyWindowState = PopupState.None;
		}
	}
	
	public void OnEneryNoButtonClicked()													// 回復ウィンドウ：キャンセルボタン押下時
	{
		// Valid only while Open; after the reply the No button is hidden and only Close remains.
		if(energyWindowState == PopupState.Open)
		{
			if(EnergyWindow != null)
			{
				EnergyWindow.SetActive(false);
			}
			
	        if (NGUICamera != null)
	        {
	            NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
	        }
	        
	        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			
			energyWindowState = PopupState.None;
		}
	}

	/**
	 * スタミナ回復の確認OKボタンを押した時
	 */
	public void OnEneryYesButtonClicked()													// 回復ウィンドウ：回復ボタン押下時
	{
		// Sends /shop/recovery_stamina, with OnReceiveStaminaRec handling the reply; the delegate
		// passed to StartConnection calls UpdateLabel, which fetches /shop again.
		if(energyWindowState == PopupState.Open)
		{
			//スタミナ回復処理
			MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<StaminaRecRsltRes>("/shop/recovery_stamina", OnReceiveStaminaRec);
			Singleton<BasicConnectionUtility>.Instance.StartConnection(api,
				delegate()
				{
					UpdateLabel();
				}
			);
		}
	}

	/**
	 * スタミナ回復ウィンドウ：回復した
	 */
	public void OnReceiveStaminaRec(StaminaRecRsltRes res)
	{
		// Success writes the new stamina into the AP label and UserDataModel; failure puts the
		// server message into the After label.
		if(res.header.IsSuccess())
		{
			APLabel.text = string.Format("[ffd11b]{0}[-]", res.staminaRecRslt.afterStamina);
			UserDataModel UserInfo = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
			if(UserInfo != null)
			{
				UserInfo.stamina = res.staminaRecRslt.afterStamina;
				UserInfo.staminaMax = res.staminaRecRslt.staminaMax;
				Singleton<DataBase>.Instance.SetModel<UserDataModel>(UserInfo);
			}
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			EneryAfterLabel.GetComponent<UILabel>().text = res.header.errorMessage;
		}
		
		// Either way the window switches to its result view and only Close remains.
		EneryBeforeLabel.SetActive(false);
		EneryAfterLabel.SetActive(true);
		EneryNoButton.SetActive(false);
		EneryYesButton.SetActive(false);
		EneryCloseButton.SetActive(true);
		
		energyWindowState = PopupState.ProcessEnd;
	}

	///////////////////////////
	
	// ウィンドウ：ユニット枠拡大
	
	public void OnUnitCloseButtonClicked()													// 拡大ウィンドウ：最終メッセージ 閉じるボタン押下時
	{
		// Also turns the Yes/No colliders back on, because OnUnitYesButtonClicked disables them
		// while the request runs.
		if(unitWindowState == PopupState.Open
		   || unitWindowState == PopupState.ProcessEnd)
		{
			if(UnitWindow != null)
			{
				UnitWindow.SetActive(false);
			}

	        if (NGUICamera != null)
	        {
	            NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
	        }
	        UnitYesButton.GetComponent<BoxCollider>().enabled = true;
			UnitNoButton.GetComponent<BoxCollider>().enabled = true;
	
	        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			
			unitWindowState = PopupState.None;
		}
	}
	
	public void OnUnitNoButtonClicked()														// 拡大ウィンドウ：キャンセルボタン押下時
	{
		// Valid only while Open, like the stamina window's No.
		if(unitWindowState == PopupState.Open)
		{
			if(UnitWindow != null)
			{
				UnitWindow.SetActive(false);
			}
			
	        if (NGUICamera != null)
	        {
	            NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
	        }
	        
	        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			
			unitWindowState = PopupState.None;
		}
	}
	
	public void OnUnitYesButtonClicked()													// 拡大ウィンドウ：拡大ボタン押下時
	{
		if(unitWindowState == PopupState.Open)
		{
			// The disabled collider marks a request in flight, so a repeated tap returns here
			// until Close re-enables it.
			if(!UnitYesButton.GetComponent<BoxCollider>().enabled)
			{
				return;
			}
			UnitYesButton.GetComponent<BoxCollider>().enabled = false;
			UnitNoButton.GetComponent<BoxCollider>().enabled = false;

			if(NetUICon != null)
			{
				// The loading icon stays up until OnReceiveUnitExp turns it off.
				NetUICon.SetNetUIActive(NetUIController.NetUIType.InPageLoading_Type, true);
			}

			//ユニット所持枠拡大処理
			MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<UnitExpRsltRes>("/shop/exec_unit_exp", OnReceiveUnitExp);
			Singleton<BasicConnectionUtility>.Instance.StartConnection(api,
				delegate()
				{
					UpdateLabel();
				}
			);
		}
	}
	
	//----------------------------------------------------------
	
	// クローズドベータ告知ポップアップ 戻るボタン
	
	public void OnPopupWornClosedBataBackButtonClicked()
	{
		//ここでポップアップ消します。
		NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		// Restores the Default-layer mask set aside by PopupWarningClosedBataWindow and hides the
		// notice.
		PopupWornClosedBata.SetActive(false);
	}
	
	/**
	 * ユニット拡大ウィンドウ：拡大した
	 */
	public void OnReceiveUnitExp(UnitExpRsltRes res)
	{
		if(res.header.IsSuccess())
		{
			// Success shows a two-line message with the new cap and updates UnitLabel and
			// UserDataModel.
			UnitAfterLabel.GetComponent<UILabel>().text = string.Format("ユニット所持枠を追加し、{0}所持枠が[0b7a02]{1}[-]に増えました。"
			                                                            , Environment.NewLine, res.unitExpRslt.afterMaxUnit);
			
			UnitLabel.text = string.Format("[ffd11b]{0}[-]", res.unitExpRslt.afterMaxUnit);
			UserDataModel UserInfo = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
			if(UserInfo != null)
			{
				UserInfo.maxUnit = res.unitExpRslt.afterMaxUnit;
				Singleton<DataBase>.Instance.SetModel<UserDataModel>(UserInfo);
			}
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			// The server text passes through UILabelUtility.ReplaceNewLine with "nl" before it is
			// shown.
			String work = UILabelUtility.ReplaceNewLine(res.header.errorMessage, "nl");
			UnitAfterLabel.GetComponent<UILabel>().text = work;
		}
		
		UnitBeforeLabel.SetActive(false);
		UnitAfterLabel.SetActive(true);
		UnitNoButton.SetActive(false);
		UnitYesButton.SetActive(false);
		UnitCloseButton.SetActive(true);
		
		//通信中アイコン表示オフ
		NetUICon.SetNetUIActive(NetUIController.NetUIType.InPageLoading_Type, false);

		// With the state at ProcessEnd only the Close handler changes the window again.
		unitWindowState = PopupState.ProcessEnd;
	}

	/////////////////////////////////////////////////

	/**
	 * 画面表示更新
	 */
	private void UpdateLabel()
	{
		//現状の情報をShopAPIを通して取得する
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<ShopTopRes>("/shop?market=" + marketId, OnReceiveShopTop);
		// Refreshes the page from the server; OnReceiveShopTop applies the reply.
		Singleton<APIManager>.Instance.StartConnection(api);
	}

	private void OnReceiveShopTop(ShopTopRes res)
	{
		if(res.header.IsSuccess())
		{
			// Only a successful reply replaces the stored model; the field is re-read from
			// DataBase either way, so on failure the labels show the previous values.
			Singleton<DataBase>.Instance.SetModel<ShopTopModel>(res.shopTop);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
		
		model = Singleton<DataBase>.Instance.GetModel<ShopTopModel>();
		
		if(model != null)
		{
			UnitLabel.text = string.Format("[ffd11b]{0}[-]", model.maxUnit);
			
			APLabel.text = string.Format("[ffd11b]{0}[-]/{1}", model.stamina, model.staminaMax);
			
			UpdateShopViewObjects(model.shopViewList);

			// The missing amount is passed on, e.g. 45 of 60 gives 15; full stamina removes the
			// notification.
			if(model.staminaMax > model.stamina)
			{
				LocalNotificationUtility.SetStaminaNotification(model.staminaMax - model.stamina);
			}
			else
			{
				LocalNotificationUtility.RemoveStaminaNotification();
			}
			
			UserDataModel UserInfo = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
			if(UserInfo != null)
			{
				// Keeps UserDataModel in step with the shop reply, as OnReceiveFinishConsume does.
				UserInfo.coin = model.summonStoneNum;
				UserInfo.maxUnit = model.maxUnit;
				UserInfo.stamina = model.stamina;
				UserInfo.staminaMax = model.staminaMax;
				Singleton<DataBase>.Instance.SetModel<UserDataModel>(UserInfo);
			}
		}
	}
	
	private void ClearGrid()
	{
        // Destroy takes effect only at the end of the frame, so DetachChildren empties Grid at
        // once and the rows SubInit adds next are the only children UIGrid positions.
        if (Grid != null)
        {
            foreach (Transform child in Grid.transform)
            {
                Destroy(child.gameObject);
            }
            Grid.transform.DetachChildren();
        }
	}
	
	// 年齢確認書をセーブする
	private void SaveAgeVerification()
	{
		// The date is stored with ToLongDateString, so only the day is kept, written in the
		// current culture's long date format.
		PlayerPrefs.SetInt("UserAge", UserAge);
		PlayerPrefs.SetString("LastCheckAgeDate", LastCheckAgeDate.ToLongDateString());
		
		PlayerPrefs.Save();									// 確実に保存する
		
		SaveAgeVerificationToServer();						// 年齢確認書内容をサーバーにセーブする
	}
	
	// ユーザーの年齢範囲をサーバー送信する
	private void SaveAgeVerificationToServer()
	{
		//状態を送信する
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<EmptyRes>("/UserAgeCertification/execInputAgeRange?id=" + UserRangeId, OnReceiveSaveRange);
		// The reply goes to OnReceiveSaveRange, which only logs a failure.
		Singleton<APIManager>.Instance.StartConnection(api);
	}
	
	public void OnReceiveSaveRange(EmptyRes res)
	{
		// A success needs no further action.
		if(res.header.IsSuccess())
		{
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	
	// 年齢確認書をロードする
	private void ReadAgeVerification()
	{
		// ローカル戻す
		UserAge = PlayerPrefs.GetInt("UserAge", 0);			// ユーザーの年齢(ローカルからリードする)

		DateTime.TryParse(PlayerPrefs.GetString("LastCheckAgeDate", "Tuesday, 1 January 2014"), out LastCheckAgeDate);		// 年齢他確認した日
	}
	
	////////////////////////////////////////
	
	[System.Serializable]
	public class BuyItemWindowContents					// 通常商品購入
	{
		/// <summary>
		/// Window is shown and hidden as a whole, the Yes/No buttons are bound in Awake, and
		/// OnItemBaseClicked fills ItemTitle, ExplainLabel, PurchaseInfoLabel and ItemTexture.
		/// </summary>
		public GameObject	Window							= null;
		public GameObject	YesButton						= null;
		public GameObject	NoButton						= null;
		
		public UITexture	ItemTexture						= null;

		public UILabel	Title							= null;
		public UILabel	ItemTitle						= null;
		public UILabel	ExplainLabel					= null;
		public UILabel	PurchaseInfoLabel				= null;
		public UILabel	PurchaseLimitLabel				= null;
	}

	/// <summary>
	/// Pack variant: the limit text goes into PurchaseLimitLabel, and PossessionNumLabel shows the
	/// unit cap.
	/// </summary>
	[System.Serializable]
	public class BuyItemPackWindowContents				// パック商品購入
	{
		public GameObject	Window							= null;
		public GameObject	YesButton						= null;
		public GameObject	NoButton						= null;
		
		public UITexture	ItemTexture						= null;

		public UILabel	Title							= null;
		public UILabel	ItemTitle						= null;
		public UILabel	ExplainLabel					= null;
		public UILabel	PurchaseInfoLabel				= null;
		public UILabel	PurchaseLimitLabel				= null;
		public UILabel	PossessionNumLabel				= null;
	}

	/// <summary>
	/// Has only an OK button, bound in Awake to the same handler that closes every purchase popup.
	/// </summary>
	[System.Serializable]
	public class BuyErrorWindowContents				// エラーウインドウ (ユニット拡大ウィンドウ)
	{
		public GameObject	Window							= null;
		public GameObject	OkButton						= null;

		public UILabel	Title							= null;
		public UILabel	ErrorLabel						= null;
	}
}
