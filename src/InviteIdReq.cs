/// <summary>
/// Body of /menu/receive_invite: the inviting player's invite id.
/// </summary>
public class InviteIdReq
{
	public string inviteId;

	public InviteIdReq(string inviteId)
	{
		this.inviteId = inviteId;
	}
}
