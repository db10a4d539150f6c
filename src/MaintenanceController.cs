/*
 * Builds the maintenance screen each time it is enabled. It picks a random background, fills the
 * start and end time digit sprites and the message from the stored MaintenanceModel, rebuilds one
 * GameBox card per app, and binds dynamic fonts. When the model reports the service closed, it
 * opens a web view and blocks input underneath. Update scrolls the card panel periodically. The
 * reload button logs in again and then switches to the login page with the maintenance flags
 * cleared.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;

public class MaintenanceController : UIControllerBase
{
	/// <summary>
	/// Seconds between automatic scroll steps in Update.
	/// </summary>
	private const int MOVE_TIME = 5;

	List<string> BackgroundTextureNameList = new List<string>();

	[Serializable]
	public class SpriteStartDate
	{
		public UISprite H0;
		public UISprite H1;
		public UISprite M0;
		public UISprite M1;
	};
	
	[Serializable]
	public class SpriteEndDate
	{
		public UISprite H0;
		public UISprite H1;
		public UISprite M0;
		public UISprite M1;
	};


	public GameObject ReloadButton;
	public UITexture Background;
	public UILabel AttentionMessage;
	public GameObject GameBoxPrefab;
	public GameObject DraggablePanel;
	public UIGrid GameBoxUIGrid;
	[HideInInspector]
	public List<GameObject> GameBoxList;
	public SpriteStartDate StartDate;
	public SpriteEndDate EndDate;
	private float timer;
	public NetUIController NetUICon;
	public UICamera NGUICamera;

	private void Awake ()
	{
		// File names looked up under the "bg/maintenance" category by SetBackgroundTexture.
		BackgroundTextureNameList.Add("bg_chijou.jpg");
		BackgroundTextureNameList.Add("bg_mei.jpg");
		BackgroundTextureNameList.Add("bg_seirei.jpg");
		BackgroundTextureNameList.Add("bg_tenjyo.jpg");

		AttentionMessage.text = string.Empty;

		if (ReloadButton != null)
			RegistUIButton (ReloadButton, "OnReloadButtonClicked", UIButtonMessage.Trigger.OnClick);
	}
	
	private void OnEnable(){
		// This runs on every enable, so the screen is rebuilt from the current model each time it
		// is shown.
		CreateMaintenance();
		initWebview();
	}
	
	private void Start ()
	{	
	}
	
	// Update is called once per frame
	private void Update ()
	{
		timer += Time.deltaTime;
		// A step moves the spring target 600 units left, but only while the SpringPanel is idle;
		// the timer resets either way. Starting from 60 with 3 cards, the limit is 60 - 1799 =
		// -1739, so the targets go -540, -1140, then -1740, which is below the limit and is reset
		// to 60.
		if (timer > MOVE_TIME) {
			SpringPanel draggablePanel = DraggablePanel.GetComponent <SpringPanel> ();
			if (!draggablePanel.enabled) {
				Vector3 pos = draggablePanel.target;
				pos.x -= 600;
				if (pos.x < (60 - ((600 * GameBoxList.Count) - 1))) {
					pos.x = 60;
				}
				SpringPanel.Begin (DraggablePanel, pos, 10);
			}
			timer = 0;
		}
	}
	
	private void initWebview(){
		
		if(Singleton<DataBase>.Instance.GetModel<MaintenanceModel>().isClosed == false){
			return;
		}

		if(NetUICon == null){
			NetUICon = FindObjectOfType<NetUIController>();
		}
		if(NetUICon != null && NGUICamera != null){
			// The event masks and footer layer changed below are restored in CloseCallback, so
			// closing the web view makes the screen clickable again.
			GameObject netUI = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			WebviewUIController webViewCon = netUI.GetComponent<WebviewUIController>();
			webViewCon.SetFrameActive(true);
			webViewCon.CloseButton.SetActive(false);
			webViewCon.SetReturnButton();
			
			//カメラをクリックできないようにする
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
			//フッターもクリックできない
			FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
			//フッターをWEBレイアウトの上に表示
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			
			//close時の処理
			webViewCon.CloseCallback = () => {
				
				//カメラマスクを元に戻す
				NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
				//フッター元に戻す
				FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
				//フッターを元に戻す
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
				
				//メッセージを取得しなおし
				var msgPackAPI = MsgPackDataAPI.CreateConnection<HomeDataRes>("/home/getInfoNews/");
				Singleton<APIManager>.Instance.StartConnection(msgPackAPI);
			};
			
			webViewCon.LabelTitle.text =  Singleton<DataBase>.Instance.GetModel<MaintenanceModel>().title;
			var webViewLoader = webViewCon.GetComponent<WebviewLoader>();
			webViewLoader.SetMargins(12, 68, 18, 20);
			WebviewLoader.LoadURL(WebviewConfig.URL_CLOSE);
		}
	}

	public void OnReloadButtonClicked()
	{
		// The finish callback is registered between Logout and ReLogin. When it runs,
		// OnFinishReLogin clears both maintenance flags and reloads the login page.
		Singleton<LoginManager>.Instance.Logout();
		Singleton<LoginManager>.Instance.AddLoginOnFinishCallBack(OnFinishReLogin);
		Singleton<LoginManager>.Instance.ReLogin();
	}

	public void OnFinishReLogin()
	{
		Singleton<PageSwitchManager>.Instance.isViewMaintenance = false;
		Singleton<PageSwitchManager>.Instance.isMaintenance = false;
		Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "login_page", PageSwitchManager.Effect.Loading, new LoginPagePretask(true));
	}
	
	public void SetBackgroundTexture(){
		// Random.Range with int arguments excludes the maximum, so any list entry can be picked.
		// If no texture model is found, the background is left unchanged.
		int idx = UnityEngine.Random.Range(0, BackgroundTextureNameList.Count);
		string background = BackgroundTextureNameList[idx];
		TextureModel backgroundModel = TextureListModel.GetTextureModel("bg/maintenance", background);
		if(backgroundModel != null){
			Background.mainTexture = backgroundModel.Texture;
		}
	}
	
	public void CreateMaintenance()
	{
		SetBackgroundTexture();

		MaintenanceModel curMaintenance = Singleton<DataBase>.Instance.GetModel<MaintenanceModel>();
		if(curMaintenance != null)
		{
			// Digits come from characters 0, 1, 3 and 4, skipping index 2, so "09:30" yields
			// sprite names "0", "9", "3", "0". Each string needs at least five characters.
			StartDate.H0.spriteName = curMaintenance.dispStartTime.Substring(0, 1);
			StartDate.H1.spriteName = curMaintenance.dispStartTime.Substring(1, 1);
			StartDate.M0.spriteName = curMaintenance.dispStartTime.Substring(3, 1);
			StartDate.M1.spriteName = curMaintenance.dispStartTime.Substring(4, 1);
			
			EndDate.H0.spriteName = curMaintenance.dispEndTime.Substring(0, 1);
			EndDate.H1.spriteName = curMaintenance.dispEndTime.Substring(1, 1);
			EndDate.M0.spriteName = curMaintenance.dispEndTime.Substring(3, 1);
			EndDate.M1.spriteName = curMaintenance.dispEndTime.Substring(4, 1);
			
			AttentionMessage.text = curMaintenance.message;
			
			// Cards from an earlier enable are hidden and destroyed before the list is replaced,
			// so repeated enables do not stack cards.
			foreach(GameObject gameBox in GameBoxList)
			{
				gameBox.SetActive(false);
				Destroy(gameBox);
			}
			GameBoxList = new List<GameObject>();
			
			foreach(DaldatraAppsModel daldatraAppModel in curMaintenance.daldatraApps)
			{
				// Cards are named with a zero-padded running count: GameBox00, GameBox01, and so
				// on.
				var item = GameObjectUtility.AddChild("GameBox" + GameBoxList.Count.ToString("00"), GameBoxUIGrid.gameObject, GameBoxPrefab);
				var itemController = item.GetComponent<GameBoxController>();
				itemController.labelGameName.text = daldatraAppModel.appName;
				itemController.labelDescription.text = daldatraAppModel.comment;
				
				TextureModel tempTextureIcon = TextureListModel.GetTextureModel("daldatra_apps", daldatraAppModel.iconImg);
				if(tempTextureIcon != null)
					itemController.textureIcon.mainTexture = tempTextureIcon.Texture;
				
				itemController.storeUrl.iOS		= daldatraAppModel.link.ios;
				itemController.storeUrl.Android	= daldatraAppModel.link.android;
				
				item.SetActive(true);
				GameBoxList.Add(item);
			}
			GameBoxUIGrid.Reposition();
		}
		
		setFont();
	}
	
	private void setFont()
	{
		// Without the FontNameList text resource, no font is bound and no FontModel is stored.
		TextAsset fontListText = Resources.Load("FontNameList") as TextAsset;
		if(fontListText == null)
		{
			return;
		}
		
		UnityEngine.Object[] objs = Resources.LoadAll("Font");
		if(objs.Length > 0)
		{
			// Every loaded GameObject is added, including those without a UIFont, and the model stores
			// the whole list.
			List<GameObject> fontObjList = new List<GameObject>();
			foreach(var obj in objs)
			{
				var fontObj = obj as GameObject;
				if(fontObj == null)
				{
					continue;
				}
				fontObjList.Add(fontObj);
				var uiFont = fontObj.GetComponent<UIFont>();
				if(uiFont == null)
				{
					continue;
				}
				
				// Each line is read as "font object name,asset bundle name". The first line whose
				// name matches supplies the bundle, and a dynamic font that is already set is
				// kept.
				using(StringReader sr = new StringReader(fontListText.text))
				{
					while(sr.Peek() >= 0)
					{
						var fontNameList = sr.ReadLine().Split(',');
						var tempUIFont 			= fontNameList[0];
						var tempAssetBundleName = fontNameList[1];
						if(fontObj.name == tempUIFont)
						{
							if(uiFont.dynamicFont == null)
							{
								var font = AssetbundleListModel.getAssetBundle<Font>("font", tempAssetBundleName);
								uiFont.dynamicFont = font;
							}
							break;
						}
					}
				}
			}
			// The list holds every loaded GameObject, including those without a UIFont, and it is
			// stored in DataBase on each call.
			FontModel fontModel = ScriptableObject.CreateInstance<FontModel>();
			fontModel.fontObjList = fontObjList;
			Singleton<DataBase>.Instance.SetModel<FontModel>(fontModel);
		}
	}
}
