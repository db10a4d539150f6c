/// <summary>
/// None is 0, so a default value means no friend unit is attached.
/// </summary>
public enum FriendType
{
	None,
	Helper,
	FromParty1,
	FromParty2
}
