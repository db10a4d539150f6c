/*
 * Fills one row of the friend search result list from FriendData and handles taps on it. OnEnable
 * finds the result page controller and rebuilds the unit icon under the "Unit" child. Init writes
 * the labels and hands the leader unit to that icon, so it has to run after OnEnable. Taps on the
 * row open the player info page, and taps on the request button raise OnFriendRequestCb. Both
 * kinds of tap are ignored while the page controller reports isWorking.
 */
using UnityEngine;

/// <summary>
/// ポップアップ表示のフレンド一覧要素コントローラーベース
/// </summary>
public class FriendSearchResultBaseController : FriendInfoBaseController
{
    public GameObject FriendRequestButton;

    public FriendDataModel FriendData;

	/// <summary>
	/// ページコントローラー
	/// </summary>
	FriendSearchResultPageController fsrpc;

    /// <summary>
    /// ユニットコントローラー
    /// </summary>
    UnitBaseController unitController;

    void Awake()
    {
        // ウィンドウ開くボタンのイベントを登録
        RegistUIButton(gameObject, "OnFriendListInfoClicked", UIButtonMessage.Trigger.OnClick, 0.5f);

        //フレンド申請ボタンのイベントを登録
        if (FriendRequestButton != null)
        {
            RegistUIButton(FriendRequestButton, "OnFriendRequestButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
    }

    void Start()
    {
    }

    void OnEnable()
    {
		// The page controller is searched for once and cached for the click handlers.
		if(fsrpc == null) { fsrpc = FindObjectOfType(typeof(FriendSearchResultPageController)) as FriendSearchResultPageController; }
        if (UnitBase != null) {
            // Old icon children are destroyed before a fresh copy of UnitBase is added, so
            // re-enabling does not stack icons.
            if(transform.FindChild("Unit").gameObject != null) {
                foreach(Transform child in transform.FindChild("Unit")) {
                    Destroy(child.gameObject);
                }
            }
            GameObject c = NGUITools.AddChild(transform.FindChild("Unit").gameObject, UnitBase);
            c.SetActive(true);
            unitController = c.GetComponent<UnitBaseController>();
        }
    }

    public override void Init()
    {
        _init = true;
        //データベースから指定しているIDのデータを取ってくる
        if (FriendData != null) {

			// The last login is shown as a time difference from the user's updateDate.
			string diffTimeStr = UIControllerUtility.DiffTimeToString(FriendData.userData.updateDate);
			
			LastLoginLabel.text = diffTimeStr;

			UserNameLabel.text = FriendData.userData.name + string.Empty;

			HPNum.text = FriendData.leaderUnitData.baseHp + string.Empty;

			ATKNum.text = FriendData.leaderUnitData.baseAttack + string.Empty;

			DEFNum.text = FriendData.leaderUnitData.baseDefense + string.Empty;

			UserLv.text = FriendData.userData.level.ToString();

            SkillName.text = FriendData.leaderUnitData.unitMst.leaderSkill.name;

            SkillDetail.text = UILabelUtility.ReplaceNewLine(FriendData.leaderUnitData.unitMst.leaderSkill.statement, string.Empty);
            
			// If OnEnable made no unit controller, CreateInfo does nothing.
			CreateInfo(unitController);
        }
    }

    void CreateInfo(UnitBaseController c)
    {
        if (c != null) {
			// isShowTexture chooses between the setter that draws the texture and the one that
			// does not.
			if (isShowTexture) {
				c.UnitModel = FriendData.leaderUnitData;
			} else {
				c.UnitModelNotDrawTexture = FriendData.leaderUnitData;
			}
			// Switching off the icon's collider means the unit icon itself takes no taps.
			c.gameObject.collider.enabled = false;
			c.showType = UnitBaseController.ShowPropertyType.Lv;
			c.Init();

			this.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// ShowTexture
	/// </summary>
	public void ShowTexture (float panelY) {
		// 指定したY座標より下に行ったらロードしない
		float myPos = this.transform.localPosition.y + 525f;
		// Loads only rows whose y is at most 525 units below panelY. For example, with
		// localPosition.y at −700 and panelY at −100, myPos is −175, and −175 − (−100) = −75, so
		// the row is skipped.
		if ((myPos - panelY) < 0f) {
			return;
		}
		TextureModel t = null;
        
		if (FriendData)
		{
			t = TextureListModel.GetTextureModel("unit/icon" , FriendData.leaderUnitData.unitMst.img + ".png");
		}
        
			Transform obj = this.transform.FindChild("Unit/UnitBase(Clone)");
			// The texture is set only when the icon has none yet, so repeated calls leave an
			// existing texture alone.
			if (t != null && obj.GetComponent<UnitBaseController>().UnitTexture.mainTexture == null) {
				obj.GetComponent<UnitBaseController>().UnitTexture.mainTexture = t.Texture;
			}
	}
    
    public void OnFriendRequestButtonClicked()
    {
        // Request taps are dropped while the result page controller is busy.
        if (fsrpc.isWorking) {
            return;
        }

        GameObject obj = gameObject;
        if (OnFriendRequestCb != null) {
            OnFriendRequestCb(obj);
        }

    }

    void OnFriendListInfoClicked()
    {
        if (fsrpc.isWorking) {
            return;
        }



		// Opens the player info page for this friend's uid.
		MenuPlayerinfoPagePretask pretask = new MenuPlayerinfoPagePretask(true, FriendData.userData.uid);
		// テクスチャはPage側で破棄する
		pretask.SetUnloadTextureAll(false, false);
        Singleton<PageSwitchManager>.Instance.SwitchPage("menu_playerinfo_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, pretask);
    }

	/// <summary>
	/// コールバック
	/// </summary>
	public delegate void OnFriendRequest(GameObject sender);

    /// <summary>
    /// コールバック
    /// </summary>
    public event OnFriendRequest OnFriendRequestCb;
}
