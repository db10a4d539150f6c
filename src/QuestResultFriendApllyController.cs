/*
 * Shows the quest result step that offers to send a friend request to the battle partner stored in
 * the DataBase. Init fills the confirmation popup from the BattlePartnerModel and loads the leader
 * unit icon in the background. OK and Cancel ignore clicks until the load callback sets
 * textureDownloadFinished. OK sends an apply_friend request, and the reply swaps the confirmation
 * popup for a result popup; its back button, like Cancel, blocks UI input and invokes GoNext.
 * Update watches the NetUIController error popup, blocks input on the NGUI camera while it is
 * shown and restores input afterwards.
 */
using UnityEngine;
using System.Collections;

public class QuestResultFriendApllyController : QuestResultStepController
{
	public GameObject ConfirmPopupPanel;
	public GameObject ConfirmOKButton;
	public GameObject ConfirmCancelButton;
	public UITexture ConfirmUnitTexture;
	public UILabel ConfirmNameLabel;
	public UILabel ConfirmUserRankLabel;
	public UILabel COnfirmLastLoginLabel;
	public GameObject UnitInfo;
	public GameObject UnitBase;

	public GameObject ResultPopupPanel;
	public GameObject ResultBackButton;
	public UILabel ResultTitle;
	public UILabel ResultMess;


	/// <summary>
	/// Read from the DataBase in Init. Its uid is sent with the request, and its leader unit feeds
	/// the icon.
	/// </summary>
	private BattlePartnerModel partnerUserData;
	private NetUIController NetUICon;
	/// <summary>
	/// Set only by OnTextureSownloadFinished. Both confirm buttons ignore clicks while it is false.
	/// </summary>
	private bool textureDownloadFinished = false;
	/// <summary>
	/// True while Update has blocked input for an error popup, so the mask is restored once when
	/// the popup closes.
	/// </summary>
	private bool errorPopupBlocking = false;


	public override bool IsSkip()
	{
		bool ret = false;
		BattlePartnerModel userData = Singleton<DataBase>.Instance.GetModel<BattlePartnerModel>();

		if(userData == null)
		{
			ret = true;
		}

		// When a partner exists, the result page's quick-skip state is cleared before this step is
		// shown.
		if(!ret)
		{
			resultPageController.SendMessage("SetQuickSkipState", false, SendMessageOptions.DontRequireReceiver);
		}

		return ret;
	}


    private void Awake()
    {
		// All three buttons are registered under this one check on the two confirm buttons.
		if(ConfirmOKButton != null && ConfirmCancelButton != null)
        {
			RegistUIButton(ConfirmOKButton, "OnConfirmOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			RegistUIButton(ConfirmCancelButton, "OnConfirmCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			RegistUIButton(ResultBackButton, "OnResultBackButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		
		Init();
        StartCoroutine(EnableCamera());
    }

	private void OnEnable()
	{
		// Found once and cached, since Update dereferences it every frame.
		if(NetUICon == null)
		{
			NetUICon = GameObject.FindObjectOfType<NetUIController>();
		}
	}


	private void Update()
	{
		// While an error popup is up, events reach no layer, so the step's buttons cannot be
		// pressed beneath it.
		if(NetUICon.ErrorPopUpState())
		{
			resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			errorPopupBlocking = true;
		}
		else if(errorPopupBlocking)
		{
			resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
			errorPopupBlocking = false;
		}
	}

    /// <summary>
    /// Waits one second, then lets the NGUI camera deliver events to the 2D popup and default
    /// layers.
    /// </summary>
    private IEnumerator EnableCamera()
    {
        yield return new WaitForSeconds(1);
        if (resultPageController.NGUICamera != null)
        {
            resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
        }
    }

	private void Init()
	{
		partnerUserData = Singleton<DataBase>.Instance.GetModel<BattlePartnerModel>();

		if(partnerUserData != null)
		{
			string lastLoginDate = UIControllerUtility.DiffTimeToString(partnerUserData.userData.updateDate);
			COnfirmLastLoginLabel.text = lastLoginDate;
			ConfirmNameLabel.text = partnerUserData.userData.name;
			ConfirmUserRankLabel.text = partnerUserData.userData.level.ToString();

			// Instantiates the UnitBase prefab under UnitInfo. Its UnitBaseController is filled
			// once the icon texture has loaded.
			GameObject gType = NGUITools.AddChild(UnitInfo, UnitBase);
			UnitBaseController type = gType.GetComponent<UnitBaseController>();

			if(type != null)
			{
				type.gameObject.SetActive(false); //activeになっていないとオブジェクトの消去を待ってから処理してしまう
				// Queues the leader unit's icon from unit/icon, named by its img plus .png.
				// StartLoad calls back when loading ends.
				BackgroundLoader.AddTexture ("unit/icon", partnerUserData.leaderUnit.img + ".png", false);

				BackgroundLoader.StartLoad(() =>
				{
					OnTextureSownloadFinished(type);
				});
			}
		}
		//エラー対策
		else
		{
			// Without partner data, the confirmation is replaced by the result popup with an error
			// message, so only the back button leaves the step.
			ConfirmPopupPanel.SetActive(false);
			ResultPopupPanel.SetActive(true);
			ResultTitle.text = "フレンド申請エラー";
			ResultMess.text = "パートナーデータが不正のため\nフレンド申請できません。";
		}
	}

	private void OnTextureSownloadFinished(UnitBaseController c)
	{
		// Reactivates the icon, gives it the leader unit model and initialises it, then lets the
		// confirm buttons work.
		c.gameObject.SetActive(true);
		c.PartyModel = partnerUserData.leaderUnit;
		c.Init();
		textureDownloadFinished = true;
	}
	
	
	private void OnConfirmOKButtonClicked()
	{
		//BackgroundLoader.cs上で通信、NGUIのどっちを先に受け取るか
		if(!textureDownloadFinished)
		{
			return;
		}

		// Colliders are disabled so the request cannot be sent twice. They stay off, because the
		// reply closes this popup.
		ConfirmOKButton.GetComponent<BoxCollider>().enabled = false;
		ConfirmCancelButton.GetComponent<BoxCollider>().enabled = false;

		int uid = partnerUserData.userData.uid;
		// The partner uid goes in the query string, so uid 12345 gives
		// /friend/apply_friend?friend_uid=12345. The empty response is handled by
		// OnReceiveFriendActionResult.
		MsgPackDataAPI msgAPI = MsgPackDataAPI.CreateConnection<EmptyRes>("/friend/apply_friend?friend_uid=" + uid, OnReceiveFriendActionResult);
		Singleton<BasicConnectionUtility>.Instance.StartConnection(msgAPI, null, PageSwitchManager.Effect.InPageLoading);
	}
	
	private void OnReceiveFriendActionResult(EmptyRes res)
	{
		ConfirmPopupPanel.SetActive(false);
		ResultPopupPanel.SetActive(true);

		if(res.header.IsSuccess())
		{
			ResultTitle.text = "申請完了";
			ResultMess.text = "フレンド申請をしました。";
		}
		else
		{
			// On failure, the server's errorMessage becomes the popup text.
			string failedReason = res.header.errorMessage;
			ResultTitle.text = "申請エラー";
			ResultMess.text = failedReason;
			
		}		
	}
	
	private void OnResultBackButtonClicked()
	{
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		GoNext.Invoke();
	}
	
	private void OnConfirmCancelButtonClicked()
	{
		//BackgroundLoader.cs上で通信、NGUIのどっちを先に受け取るか
		if(!textureDownloadFinished)
		{
			return;
		}

		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		GoNext.Invoke();
	}
}
