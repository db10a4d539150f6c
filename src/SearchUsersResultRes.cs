/*
 * Response whose searchUsersResult holds SearchUsersResultModel entries, not FriendDataModel ones.
 */
using UniLinq;
using UnityEngine;


public  class SearchUsersResultRes : BaseMsgPackDataRes
{
	public SearchUsersResultModel[] searchUsersResult;
}
