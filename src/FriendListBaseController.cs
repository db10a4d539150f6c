using UnityEngine;

/// <summary>
/// A row of the friend list: the friend's data and leader unit; tapping it opens the friend's
/// profile, and its cancel button asks the page to remove the friend.
/// </summary>
public class FriendListBaseController : FriendInfoBaseController
{
	public GameObject FriendCancelButton;

	public FriendDataModel FriendData;

	public delegate void OnFriendCancel(GameObject sender);

	/// <summary>
	/// Called with this row when its cancel button is tapped.
	/// </summary>
	public event OnFriendCancel onFriendCancelCb;

	private UnitBaseController unitController;

	void Awake()
	{
		RegistUIButton(gameObject, "OnFriendListInfoClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		if (FriendCancelButton != null) {
			RegistUIButton(FriendCancelButton, "OnFriendCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
	}

	/// <summary>
	/// A fresh leader icon replaces the previous one each time the row is shown.
	/// </summary>
	void OnEnable()
	{
		Transform unitRoot = transform.FindChild("Unit");
		if (UnitBase == null || unitRoot == null) return;
		foreach (Transform child in unitRoot) {
			Destroy(child.gameObject);
		}
		GameObject c = NGUITools.AddChild(unitRoot.gameObject, UnitBase);
		c.SetActive(true);
		unitController = c.GetComponent<UnitBaseController>();
	}

	public override void Init()
	{
		_init = true;
		if (FriendData == null) return;

		LastLoginLabel.text = UIControllerUtility.DiffTimeToString(FriendData.userData.updateDate);
		UserNameLabel.text = FriendData.userData.name + string.Empty;
		UserLv.text = FriendData.userData.level.ToString();
		HPNum.text = FriendData.leaderUnitData.baseHp + string.Empty;
		ATKNum.text = FriendData.leaderUnitData.baseAttack + string.Empty;
		DEFNum.text = FriendData.leaderUnitData.baseDefense + string.Empty;
		SkillName.text = FriendData.leaderUnitData.unitMst.leaderSkill.name;
		SkillDetail.text = UILabelUtility.ReplaceNewLine(FriendData.leaderUnitData.unitMst.leaderSkill.statement, string.Empty);

		if (unitController != null) {
			if (isShowTexture) {
				unitController.UnitModel = FriendData.leaderUnitData;
			} else {
				unitController.UnitModelNotDrawTexture = FriendData.leaderUnitData;
			}
			// Taps on the icon go to the row's own profile button.
			unitController.gameObject.collider.enabled = false;
			unitController.showType = UnitBaseController.ShowPropertyType.Lv;
			unitController.Init();
		}
	}

	void OnFriendCancelButtonClicked()
	{
		if (onFriendCancelCb != null) {
			onFriendCancelCb(gameObject);
		}
	}

	void OnFriendListInfoClicked()
	{
		MenuPlayerinfoPagePretask pretask = new MenuPlayerinfoPagePretask(true, FriendData.userData.uid);
		// The profile page disposes of the textures itself.
		pretask.SetUnloadTextureAll(false, false);
		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_playerinfo_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, pretask);
	}
}
