using UnityEngine;

/// <summary>
/// Base of a row showing another player (friend list, search results): name, level, last login,
/// leader unit status and skill, with a status/skill switch.
/// </summary>
public abstract class FriendInfoBaseController : UIControllerBase
{
	public UILabel UserNameLabel;
	public UILabel LastLoginLabel;
	public UILabel UserLv;
	public UILabel HPNum;
	public UILabel ATKNum;
	public UILabel DEFNum;
	public UILabel SkillName;
	public UILabel SkillDetail;
	public GameObject StatusContainer;
	public GameObject SkillContainer;
	// Template of the leader unit icon, cloned under the row's "Unit" child.
	public GameObject UnitBase;

	/// <summary>
	/// false sets the leader unit without its icon texture, which is loaded later.
	/// </summary>
	public bool isShowTexture;

	protected bool _init;

	/// <summary>
	/// Fills the row from its player data.
	/// </summary>
	public abstract void Init();

	/// <summary>
	/// "status" shows the status block, "skill" the leader skill block.
	/// </summary>
	public void SwitchContainer(string type)
	{
		if (StatusContainer != null) StatusContainer.SetActive(type == "status");
		if (SkillContainer != null) SkillContainer.SetActive(type == "skill");
	}
}
