/*
 * Builds and runs the pentagram page. Each time the page is enabled it reads the pentagram and
 * user models from the DataBase singleton and removes the old nodes and lines. It then lights the
 * ring backgrounds, sets the attribute sliders, creates one node for each ability and draws the
 * lines between them. Tapping a node fills a shared popup and remembers that ability's data id.
 * Confirming sends the id to the server, and the replies refresh the user model and rebuild the
 * whole pentagram. Popups and the help webview block taps on the pentagram by changing the
 * camera's event mask, and closing them restores it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PentagramPageController : UIControllerBase {

    /// <summary>
    /// These are the values of the static PageSettings field, which OnReturnButtonClicked reads to
    /// choose where the return button leads.
    /// </summary>
    public const int DEFAULT_SETTINGS = 0;
    public const int MENU_SETTINGS = 1;
    public const int HOME_SETTINGS = 2;
    public const int SUMMON_SETTINGS = 3;

    public GameObject PentagramCamera;
    public GameObject FrontCamera;
    public UIPanel MainPanel;
    public GameObject PopupPanel;
    public GameObject PopupYesButton;
    public GameObject PopupNoButton;
    public GameObject PopupOKButton;
    public UILabel AbilityCondition;
    public UILabel AbilityEffect;
    public UILabel AbilityName;
    public UILabel CannotLabel;
    public UILabel APLabel;
    public UILabel ErrorMsg;
    public GameObject HelpButton;
    public GameObject HelpPopup;
    public GameObject HelpCancelButton;
    public GameObject HelpCommonButton;
    public GameObject HelpMovieButton;
	public GameObject APResetPopup;
	public GameObject APResetOKButton;
    public GameObject ReturnButton;

    /// <summary>
    /// Parts and Effects are indexed by limitRingMstId / 10, and AbilityRoots by area - 1, so each
    /// array needs an entry for every area the server sends.
    /// </summary>
    public GameObject[] Parts;
    public GameObject[] Effects;
    public GameObject[] AbilityRoots;
    public GameObject PentagramBase;
    public GameObject LineBase;
    /// <summary>
    /// Sliders and AttributLabel are indexed by attribute - 1, so they need one entry per attribute
    /// value the server returns.
    /// </summary>
    public UISlider[] Sliders;
    public UILabel[] AttributLabel;
    public UILabel UserName;
    public UILabel UserRank;
    public UILabel UserAP;

    [HideInInspector]
    public NetUIController NetUICon;

    /// <summary>
    /// Slider fill for attribute levels 1 to 15, indexed by level - 1; for example, level 3 reads
    /// index 2 and gives 0.27.
    /// </summary>
    private float[] sliderNum = new float[]{0.16f,0.22f,0.27f,0.33f,0.38f,0.44f,0.50f,0.55f,0.60f,0.65f,0.72f,0.78f,0.84f,0.88f,1.0f};
    private PentagramTopModel pentagram;
    private UserDataModel userdata;
    /// <summary>
    /// abilityDic and abilityGameObjectDic are keyed by abilityMstId, and ringDic by
    /// limitRingMstId. clearAbility empties all three before each rebuild.
    /// </summary>
    private Dictionary<int, UserAbilityDetailModel> abilityDic = new Dictionary<int, UserAbilityDetailModel>();
    /// <summary>
    /// Maps an attribute level (1 to 15) to the start point of a line drawn from that slider level.
    /// It is filled once in Awake and never cleared.
    /// </summary>
    private Dictionary<int, Vector3> attributeDic = new Dictionary<int, Vector3>();
    private Dictionary<int, bool> ringDic = new Dictionary<int, bool>();
    private Dictionary<int, GameObject> abilityGameObjectDic = new Dictionary<int, GameObject>();
    /// <summary>
    /// Indexed by conditionType - 1 for condition types 1 to 5 when the popup's condition text is
    /// built.
    /// </summary>
    private string[] attributeString = new string[]{"火", "水", "風", "光", "闇"};


    /// <summary>
    /// This is static, so a value set by the page that opens this one survives the page switch. The
    /// return button sets it back to DEFAULT_SETTINGS.
    /// </summary>
    public static int PageSettings = 0;
	/// <summary>
	/// Holds the userAbilityDataId of the last tapped node, which OnPopupYesButtonClicked sends to
	/// the server.
	/// </summary>
	private int tempId;
    public static int pentagramBGMToPlay;
	
	private void Awake() {
        if (MainPanel != null) {
            // Keeps a clip height of 640 units and makes the width follow the screen aspect. The
            // math is integer, so a 1920x1080 screen gives 1228800 / 1080 = 1137.
            MainPanel.clipRange = new Vector4(MainPanel.clipRange.x, MainPanel.clipRange.y, (Screen.width * 640) / Screen.height, 640);
        }
        if (ReturnButton != null)
        {
            RegistUIButton(ReturnButton, "OnReturnButtonClicked");
        }
        if (this.PopupYesButton != null) {
			RegistUIButton(this.PopupYesButton, "OnPopupYesButtonClicked");
		}
		if (this.PopupNoButton != null) {
			RegistUIButton(this.PopupNoButton, "OnPopupNoButtonClicked");
		}
        if (HelpButton != null) {
            RegistUIButton(HelpButton, "OnHelpButtonClicked");
        }
        if (HelpCancelButton != null) {
            RegistUIButton(HelpCancelButton, "OnHelpCancelButtonClicked");
        }
        if (HelpCommonButton != null) {
            RegistUIButton(HelpCommonButton, "OnHelpCommonButtonClicked");
        }
        if (HelpMovieButton != null) {
            RegistUIButton(HelpMovieButton, "OnHelpMovieButtonClicked");
        }
        if (PopupOKButton != null) {
            RegistUIButton(PopupOKButton, "OnPopupOKButtonClicked");
        }
        if (APResetOKButton != null) {
            RegistUIButton(APResetOKButton, "OnAPResetOKButtonClicked");
        }
        // attributeDic is filled here because Awake runs once per instance, while Init runs on
        // every enable and would otherwise add duplicate keys.
        initDic();
    }

	// Use this for initialization
	private void Start()
	{
		if (NetUICon == null) {
			NetUICon = FindObjectOfType<NetUIController>();
		}
	}
	
	// Update is called once per frame
	private void Update () {
        // Repeats the Awake sizing every frame, scaled by the camera's orthographicSize and
        // computed in float. A size of 1 reproduces the Awake width without rounding.
        MainPanel.clipRange = new Vector4(MainPanel.clipRange.x, MainPanel.clipRange.y, (Screen.width * 640 * PentagramCamera.camera.orthographicSize / Screen.height), 640 * PentagramCamera.camera.orthographicSize);
	}
	
	private void OnEnable()
	{
        SetAtlasTexture();
		Init();
		string beforePage = PageRoot.PeekHistory();

		// The AP reset notice appears only when the page before this one in the history was the
		// summon top page.
		if(beforePage != null && beforePage.Equals("summon_top_page")) {
			ShowAPResetPopup();
		}
	}
	private void Init () {
		this.pentagram = Singleton<DataBase>.Instance.GetModel<PentagramTopModel>();
		this.userdata = Singleton<DataBase>.Instance.GetModel<UserDataModel>();

        // If either model has not been loaded, the page keeps whatever it last drew.
        if (this.pentagram != null && this.userdata != null) {
			showStatus();
			
			// The order matters. clearAbility must empty ringDic before showBackground adds to it
			// again, or Add would throw on the second Init. showBackground must fill ringDic
			// before createAbility, because CheckInOpenArea reads it.
			clearAbility();
            // LineBase is turned on while lines are copied so that each copy is created active. It
            // is then turned off so the template itself stays hidden.
            LineBase.SetActive(true);
            showBackground();
			showSliders();
			createAbility();
            LineBase.SetActive(false);

		}

	}

	private void showBackground()
	{
		foreach (UserLimitRingModel l in this.pentagram.userLimitRingList)
        {
            // Add throws if the list repeats a limitRingMstId, so ids must be unique within one
            // response.
            ringDic.Add(l.limitRingMstId, (l.status == 1) ? true : false);
			
			// The tens digit selects the part and the units digit selects the ring. For example,
			// 23 turns on "Sprite_bg_on3" under Parts[2] and scales Effects[2] to 100.
			int x = l.limitRingMstId / 10;
			int y = l.limitRingMstId % 10;
			
			if(l.status == 0) {
                Parts[x].transform.FindChild("Sprite_bg_on" + y).gameObject.SetActive(false);
			} else {
				Parts[x].transform.FindChild("Sprite_bg_on" + y).gameObject.SetActive(true);
				// Each open ring overwrites the effect scale, so the last open ring in list order
				// decides it.
				if(y == 1) {
					Effects[x].transform.localScale = new Vector3(40f, 40f, 0);
				} else if (y == 2) {
					Effects[x].transform.localScale = new Vector3(70f, 70f, 0);
				} else if (y == 3) {
					Effects[x].transform.localScale = new Vector3(100f, 100f, 0);
				}
			}
		}
	}
	
	private void clearAbility()
	{
		foreach (GameObject root in AbilityRoots) {
			// Destroy only takes effect at the end of the frame. DetachChildren empties the roots
			// at once, so the nodes created next are not mixed with the dying ones.
			foreach (Transform chile in root.transform) {
				Destroy(chile.gameObject);
			}
			root.transform.DetachChildren();
		}
		this.abilityDic.Clear();
        this.ringDic.Clear();
		this.abilityGameObjectDic.Clear();
			
	}
	
	private void createAbility()
	{
		//生成每个认知领域的节点
		foreach (UserAbilityDetailModel a in this.pentagram.userAbilityDetailList)
		{
            //生成一个节点
			GameObject obj = NGUITools.AddChild(AbilityRoots[a.area-1], PentagramBase);
			// The model and the dimmed flag must be set before Init, which reads them.
			obj.GetComponent<PentagramBaseController>().model = a;
		    if(!CheckInOpenArea(a)) {
		        obj.GetComponent<PentagramBaseController>().black = true;
            }

			obj.GetComponent<PentagramBaseController>().Init();
            RegistUIButton(obj, "OnAbilityClicked");
            abilityGameObjectDic.Add(a.abilityMstId, obj);
            abilityDic.Add(a.abilityMstId, a);
        }
        
        // Lines are drawn in a second pass because a type-6 condition looks up another ability in
        // abilityDic, which the first pass must have filled completely.
        foreach (UserAbilityDetailModel a in this.pentagram.userAbilityDetailList)
        {
            if (CheckInOpenArea(a)) {
                createLine(a);
            } else {
                createLine(a, true);
            }
		}
	}

    //创建一条由自己为终点的线
	private void createLine(UserAbilityDetailModel ability, bool black = false)
    {
        // Type 1 to 5 conditions start the line at an attribute-level point; type 6 starts it at
        // another ability's position. Any other type leaves buttom at zero, so the line starts at
        // the root's origin.
        if (ability.abilityConditionList != null) {

            foreach (AbilityConditionDetailModel condition in ability.abilityConditionList) {
				
				//创建一条线
				Vector3 buttom = Vector3.zero;
				

                //判断是关联节点是否记载职业节点
				if(condition.conditionType <= 5) {
				    //如果节点有两条及以上线并且已打开，就不再绘制属性熟练度发出的线(外部节点除外)
					if(ability.abilityConditionList.Length >= 2 && ability.abilityMstId > 40
                        || ability.abilityMstId == 8 || ability.abilityMstId == 16 || ability.abilityMstId == 24
						|| ability.abilityMstId == 32 || ability.abilityMstId == 40) {
						continue;
					}
					
					//建立了条件关联的节点显示x为正，在绘制linebase的时候就会以左右侧的连接点绘制
                    //直接获取关联的节点，计算绘制
					attributeDic.TryGetValue(condition.conditionValue, out buttom);
					
					
					// attributeDic points have positive x. They are mirrored for nodes on the left
					// side, and for centre nodes (positionx 0) whose area is at least the
					// condition type, except area 5 with type 1.
					if(ability.positionx < 0) {
						buttom = new Vector3(buttom.x *-1, buttom.y, 0);
					} else if ( ability.positionx == 0 && ability.area >= condition.conditionType) {
						if(ability.area == 5 && condition.conditionType == 1) {

						} else {
							buttom = new Vector3(buttom.x *-1, buttom.y, 0);
						}
					}
				} else if(condition.conditionType == 6){
                    //派生节点的线，如果此节点有两天线，且是外部节点，则继续绘制线
					if(ability.abilityConditionList.Length >= 2 && ability.abilityMstId <= 40
                        && ability.abilityMstId != 8 && ability.abilityMstId != 16 && ability.abilityMstId != 24
						&& ability.abilityMstId != 32 && ability.abilityMstId != 40) {
						continue;
					}
					UserAbilityDetailModel model = null;
					abilityDic.TryGetValue(condition.conditionValue, out model);
					buttom = new Vector3((float)model.positionx, (float)model.positiony, 0);
				}
				
				Vector3 top = new Vector3((float)ability.positionx, (float)ability.positiony, 0);
				
				// Lines go under the ability's own area root, so they share its transform with the
				// nodes.
				drawOneLine(AbilityRoots[ability.area - 1], buttom, top, ability.status, black);
			}
		}
	}

	private void drawOneLine(GameObject root, Vector3 from, Vector3 to, int status, bool black = false)
	{
		GameObject line = NGUITools.AddChild(root, LineBase);
        GameObject sprite_line = line.transform.FindChild("Sprite_Line").gameObject;

        // The sprite is placed at the midpoint, rotated to the angle of the to-from vector, and
        // stretched to its length. For example, from (30,40) to (0,0) gives the midpoint (15,20),
        // width 50 and an angle of about 53.13 degrees.
        float x = from.x - to.x;
        float y = from.y - to.y;

        float angle = Mathf.Atan2(y, x) * Mathf.Rad2Deg;

        sprite_line.transform.localPosition = new Vector3((from.x + to.x)/2, (from.y + to.y)/2, 0);
        sprite_line.transform.localRotation = Quaternion.Euler(0, 0, angle);

        UISprite sp = sprite_line.GetComponent<UISprite>();

        if (sp != null) {
            sp.width = (int) Mathf.Sqrt(x * x + y * y);
        }
        // A status of 0 draws the "line_off" sprite. Any other status draws "line_new".
        if (status == 0) {
            sp.spriteName = "line_off";
        } else {
            sp.spriteName = "line_new";
        }
        // The dark grey tint marks lines into abilities whose ring is not open.
        if (black) {
            sp.color = new Color(0.2f, 0.2f, 0.2f);
        }
	}

	private void showSliders()
	{
		foreach (UserAttributeDetailModel a in this.pentagram.userAttributeData)
		{
			// Level 0 or below empties the slider. A level above 15 would run past the end of
			// sliderNum.
			if(a.attributeLevel > 0) {
		    	Sliders[(a.attribute - 1)].value = sliderNum[a.attributeLevel - 1];
			} else {
				Sliders[(a.attribute - 1)].value = 0;
			}
		}
	}

    private void showStatus() {
        foreach (UserAttributeDetailModel a in this.pentagram.userAttributeData)
        {
            // The empty-string concatenation turns the integer level into text.
            AttributLabel[(a.attribute - 1)].text = string.Empty + a.attributeLevel;
        }
        UserName.text = this.userdata.name;
        UserRank.text = "プレーヤーランク:" + this.userdata.level;
        UserAP.text = " AP:" + this.userdata.ap;
    }

	private void initDic()
	{
        attributeDic.Add(1, new Vector3(128, 179, 0));
        attributeDic.Add(2, new Vector3(182, 251, 0));
        attributeDic.Add(3, new Vector3(241, 329, 0));
        attributeDic.Add(4, new Vector3(288, 395, 0));
        attributeDic.Add(5, new Vector3(345, 473, 0));
        attributeDic.Add(6, new Vector3(392, 540, 0));
        attributeDic.Add(7, new Vector3(450, 620, 0));
        attributeDic.Add(8, new Vector3(501, 686, 0));
        attributeDic.Add(9, new Vector3(550, 760, 0));
        attributeDic.Add(10, new Vector3(605, 830, 0));
        attributeDic.Add(11, new Vector3(656, 903, 0));
        attributeDic.Add(12, new Vector3(707, 977, 0));
        attributeDic.Add(13, new Vector3(757, 1052, 0));
        attributeDic.Add(14, new Vector3(818, 1124, 0));
        attributeDic.Add(15, new Vector3(864, 1194, 0));
	}

	//click callback
	public void OnAbilityClicked(GameObject sender)
	{
        // Reads the model from the tapped node's controller, which createAbility or
        // OnReceiveProcessAbility set.
        UserAbilityDetailModel model = sender.GetComponent<PentagramBaseController>().model;

		AbilityName.text = model.abilityName;

		APLabel.text = "消費AP:" + model.abilityCostAp;
		
		AbilityEffect.text = "効果:" + model.abilityStatement;
		
		AbilityCondition.text = "条件:";
		
		//判断受眼睛是否已经获得了，如果没获得，显示灵视不可
		CannotLabel.enabled = (model.status == 0) ? true : false;

        // Only the data id is kept. The Yes button sends it without looking at the node again.
        tempId = model.userAbilityDataId;

		//如果建立过条件，显示它的名字
        if (model.abilityConditionList != null)
        foreach (AbilityConditionDetailModel condition in model.abilityConditionList)
        {
            //如果关联的是职业节点
			if(condition.conditionType <= 5) {

				// Each condition adds a line followed by a newline and seven spaces, so the next
				// condition is indented beneath the first.
				AbilityCondition.text += attributeString[condition.conditionType-1] + "熟練度"
                     + condition.conditionValue + System.Environment.NewLine + "       ";
			} else {
			    //描述关联是派生节点
				UserAbilityDetailModel model2 = null;
				// If the referenced ability is missing from abilityDic, that condition adds
				// nothing to the text.
				abilityDic.TryGetValue(condition.conditionValue, out model2);
                if (model2 != null) {
					AbilityCondition.text += model2.abilityName + System.Environment.NewLine + "       ";
				}
				
			}
			
		}
		
		//判断是是否可以灵光一现
		PopupYesButton.SetActive( (model.status == 1) ? true : false );
		PopupNoButton.SetActive( (model.status == 1) ? true : false );
		PopupOKButton.SetActive( (model.status == 1) ? false : true );
		PopupPanel.SetActive(true);
		// Cleared here so that a failure reply for this popup can write its own message.
		ErrorMsg.text = string.Empty;
		
		//modify eventreceivermask ignore pentagramcamera contact
		PentagramCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        HelpButton.SetActive(false);
	}

	public void OnReturnButtonClicked () {
        // The first-pentagram tutorial takes precedence over PageSettings. It records the tutorial
        // step on the server before moving on to the conversation page.
        if (TutorialManager.IsFirstPentagram())
        {
            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.PentagramEnd, (api) =>
            {
                Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
                {
                    Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page",
                        PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                        new TutorialConversationPagePretask(TutorialManager.TutorialStatus.PentagramEnd, false));
                },
                PageSwitchManager.Effect.None);
            });
        }
        else if (PageSettings == MENU_SETTINGS)
        {
            // PageSettings is reset before each switch, so the next visit falls back to the player
            // info page unless the caller sets it again.
            PageSettings = DEFAULT_SETTINGS;
            Singleton<PageSwitchManager>.Instance.SwitchPage("menu_top_page",
                PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new MenuPagePretask());
        }
        else if (PageSettings == HOME_SETTINGS)
        {
            PageSettings = DEFAULT_SETTINGS;
            Singleton<PageSwitchManager>.Instance.SwitchPage("home_page",
                PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new HomePagePretask(false));
        }
        else if (PageSettings == SUMMON_SETTINGS)
        {
            PageSettings = DEFAULT_SETTINGS;
            Singleton<PageSwitchManager>.Instance.SwitchPage("summon_top_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new SummonTopPagePretask());
        } else {

		    Singleton<PageSwitchManager>.Instance.SwitchPage("menu_playerinfo_page",
				PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
				new MenuPlayerinfoPagePretask());
		}
	}
    
    //让用户确认激活该节点
	public void OnPopupYesButtonClicked () {
        
        // The request carries only the remembered data id. The loading overlay stays up until
        // OnReceiveProcessAbility hides it.
        string path = "/pentagram/processAbility?data_id=" + tempId;
        Debug.Log("TempID:" + tempId);
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<ProcessAbilityRes>(path, OnReceiveProcessAbility);
        Singleton<APIManager>.Instance.StartConnection(api);
        if(NetUICon != null) {
			NetUICon.SetNetUIActive(NetUIController.NetUIType.InPageLoading_Type, true);
		}
	}
	
	private void OnReceiveProcessAbility(ProcessAbilityRes res)
	{
		if (res.header.IsSuccess()) {
	        Debug.Log("success");
			GameObject obj = null;
			
			// Updates only the tapped node right away. The pentagram reply requested below
			// rebuilds every node later.
			abilityGameObjectDic.TryGetValue(res.abilityDetail.abilityMstId, out obj);
			if (obj != null) {
				PentagramBaseController bc = obj.GetComponent<PentagramBaseController>();
				bc.model = res.abilityDetail;
				bc.Init();
			}
			// Removing the cached unit list and party models makes the pages that use them reload
			// from the server.
			Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
			Singleton<DataBase>.Instance.DeleteModel<PartyModel[]>();

            ErrorMsg.text = "このアビリティを獲得しました。";
			
			// Both requests are started without waiting; the pentagram reply calls Init, which reads
			// the user model, and the user reply redraws the status, so the AP shown is the new one
			// whichever reply arrives first.
			MsgPackDataAPI api1 = MsgPackDataAPI.CreateConnection<UserDataRes>("/user", OnReceiveUserInfo);
			MsgPackDataAPI api2 = MsgPackDataAPI.CreateConnection<PentagramTopRes>("/pentagram/top", OnReceivePentagramTop);
			Singleton<APIManager>.Instance.StartConnection(api1);
			Singleton<APIManager>.Instance.StartConnection(api2);
			
			Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
			Singleton<DataBase>.Instance.DeleteModel<PartyModel[]>();
		} else {
		    Debug.Log("failed");
			// Writes the server message only if the popup's message is still empty.
			if (ErrorMsg.text.Equals(string.Empty)) {
				ErrorMsg.text = res.header.errorMessage;
            }
            Debug.Log(string.Empty + res.header.status);
            Debug.Log(string.Empty + res.header.errorMessage);
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}

        // On both success and failure the popup ends with only the OK button, so the result is
        // acknowledged before closing.
        PopupYesButton.SetActive(false);
        PopupNoButton.SetActive(false);
        PopupOKButton.SetActive(true);
		if(!PopupPanel.activeSelf) {
			PopupPanel.SetActive(true);
		}

		if(NetUICon != null) {
			NetUICon.SetNetUIActive(NetUIController.NetUIType.InPageLoading_Type, false);
		}

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

	}

	/// <summary>
	/// api获取认知领域的结果
	/// </summary>
	/// <param name="res">Res.</param>
	private void OnReceivePentagramTop(PentagramTopRes res){
		if(res.header.IsSuccess()){
			// Stores the new model first, because Init reads the pentagram from the DataBase
			// rather than from this reply.
			Singleton<DataBase>.Instance.SetModel<PentagramTopModel>(res.pentagramTop);
			this.Init();
		} else{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	/// <summary>
	/// api获取用户信息的结果
	/// </summary>
	/// <param name="res">Res.</param>
	private void OnReceiveUserInfo(UserDataRes res){
		if(res.header.IsSuccess()){
			Singleton<DataBase>.Instance.SetModel<UserDataModel>(res.user);
			// Updates both the DataBase and the local copy, so showStatus and later Init calls see
			// the new AP.
			this.userdata = res.user;
			showStatus();
		}else{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	
	//关闭PopupPanel，相当于"取消" 或者点击屏幕
	public void OnPopupNoButtonClicked () {
		// Hides the popup, returns pentagram taps to the "Default" layer, puts the footer back on
		// its own layer and shows help again. OnPopupOKButtonClicked does the same.
		this.PopupPanel.SetActive(false);
		PentagramCamera.GetComponent<UICamera>().eventReceiverMask = (1 << UnityEngine.LayerMask.NameToLayer("Default"));

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        HelpButton.SetActive(true);
	}

	public void OnPopupOKButtonClicked () {
		this.PopupPanel.SetActive(false);
		PentagramCamera.GetComponent<UICamera>().eventReceiverMask = (1 << UnityEngine.LayerMask.NameToLayer("Default"));

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        HelpButton.SetActive(true);
	}

    public void OnHelpButtonClicked() {
        // Help is ignored while the AP reset popup is open, so the two overlays never share the
        // event mask.
        if (APResetPopup.activeSelf)
        {
			return;
		}
		
        PentagramCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        this.HelpPopup.SetActive(true);
    }

    public void OnHelpCancelButtonClicked() {
        this.HelpPopup.SetActive(false);
        PentagramCamera.GetComponent<UICamera>().eventReceiverMask = (1 << UnityEngine.LayerMask.NameToLayer("Default"));
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    public void OnHelpCommonButtonClicked() {
        HelpPopup.SetActive(false);

        // This branch does nothing unless both NetUICon and PentagramCamera are set. In that case
        // it hides the help popup and opens the webview with taps on both the pentagram and the
        // footer blocked.
        if (NetUICon != null && PentagramCamera != null) {
            PentagramCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
            GameObject netUIObj = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
            WebviewUIController webCtrl = netUIObj.GetComponent<WebviewUIController>();
            webCtrl.SetFrameActive(true);
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE);
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            // On close the footer is restored at once, but pentagram taps return only after a
            // one-second delay.
            webCtrl.CloseCallback = delegate() {
                StartCoroutine(EnablePentagramCameraWithDelay(1.0f));
                FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU);
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
            };
            webCtrl.LabelTitle.text = WebviewConfig.MENU_HELP_TEXT;
            var loader = webCtrl.GetComponent<WebviewLoader>();
                    loader.SetMargins(12, 68, 18, 20);

            WebviewLoader.LoadURL(WebviewConfig.URL_MENU_HELP);
        }
    }

    private IEnumerator EnablePentagramCameraWithDelay(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // If help was reopened during the delay, the mask stays blocked.
        if (!HelpPopup.activeSelf)
        {
            PentagramCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        }
    }

    public void OnHelpMovieButtonClicked()
    {
        HelpPopup.SetActive(false);
        PentagramCamera.GetComponent<UICamera>().eventReceiverMask = (1 << UnityEngine.LayerMask.NameToLayer("Default"));
        // Reset to 0 before switching to the tutorial pentagram page, which runs with it.
        pentagramBGMToPlay = 0;
        Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_pentagram_page",
            PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
            new TutorialPentagramPagePretask());
    }

	public void ShowAPResetPopup() {
		// Blocks pentagram taps until OnAPResetOKButtonClicked closes the popup.
		APResetPopup.SetActive(true);
		PentagramCamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}

	public void OnAPResetOKButtonClicked() {
		APResetPopup.SetActive(false);
		this.PentagramCamera.GetComponent<UICamera>().eventReceiverMask = (1 << UnityEngine.LayerMask.NameToLayer("Default"));
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

    /// <summary>
    /// 检测该节点是否还在活动范围内
    /// </summary>
    /// <param name="ability"></param>
    /// <returns></returns>
    bool CheckInOpenArea(UserAbilityDetailModel ability) {
        
        // Maps the ability to a ringDic key of (area - 1) * 10 + ring. For example, area 3 and id
        // 100 fall in ring 2 and read key 22.
        int area = ability.area - 1; // start from 0
        int ring = 0;
        int abilityId = ability.abilityMstId;
        
        // Ids of 0 or less and ids above 240 count as closed.
        if (abilityId <= 0) {
            return false;
        }
        
        //is old ability
        if (abilityId <= 40) {
            ring = 1;
            bool state = false;
            // A ring missing from ringDic leaves state false, so its abilities are shown dimmed.
            ringDic.TryGetValue(area * 10 + ring, out state);
            return state;
        } else if(abilityId <= 125) {
            ring = 2;
            bool state = false;
            ringDic.TryGetValue(area * 10 + ring, out state);
            return state;
        } else if (abilityId <= 240) {
            ring = 3;
            bool state = false;
            ringDic.TryGetValue(area * 10 + ring, out state);
            return state;
        }
        
        return false;
        
    }
}
