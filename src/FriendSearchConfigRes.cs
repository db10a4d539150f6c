using UniLinq;
using UnityEngine;


/// <summary>
/// Response carrying one FriendSearchConfigModel in searchConfig.
/// </summary>
public  class FriendSearchConfigRes : BaseMsgPackDataRes
{
	public FriendSearchConfigModel searchConfig;
}
