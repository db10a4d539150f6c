using UniLinq;
using UnityEngine;


/// <summary>
/// Response whose searchUsersResult holds FriendDataModel entries, unlike SearchUsersResultRes's
/// same-named field.
/// </summary>
public  class FriendSearchResultRes : BaseMsgPackDataRes
{
	public FriendDataModel[] searchUsersResult;
}
