using UnityEngine;

/// <summary>
/// Settings of the invitation campaign.
/// </summary>
public class InviteConfigModel : ScriptableObject
{
	public string dpend;
	public string dpstart;
	public int inviteMaxCount;
	public string message;
	public string pageInfo;
	public InviteValidVersionModel validVersion;
}
