using UnityEngine;

public class FriendListModel : ScriptableObject
{
	public FriendDataModel[] applyFriendList;
	public FriendDataModel[] applyingFriendList;
	public int friendApplyCount;
	public FriendDataModel[] friendList;

	public enum eFriendType
	{
		FRIEND_TYPE
	}

	/// <summary>
	/// Number of friends the list shows: a real user, not disabled, whose leader passes the filter.
	/// </summary>
	public int FriendListVisibleLength
	{
		get
		{
			int n = 0;
			if (friendList != null) foreach (FriendDataModel f in friendList) if (IsVisible(f)) n++;
			return n;
		}
	}

	/// <summary>
	/// The index-th shown entry of the list of that type, or null.
	/// </summary>
	public FriendDataModel GetVisibleItem(int index, eFriendType type)
	{
		FriendDataModel[] list = friendList;
		if (list != null)
			foreach (FriendDataModel f in list)
				if (IsVisible(f) && index-- == 0) return f;
		return null;
	}

	static bool IsVisible(FriendDataModel f)
	{
		return f.userData != null && f.userData.uid != 0 && !f.isDisable && (f.leaderUnitData == null || f.leaderUnitData.isVisible);
	}
}
