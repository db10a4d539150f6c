/*
 * Holds the invite config and a flag for whether inviting is enabled.
 */
using UnityEngine;

public class MenuDataModel : ScriptableObject
{
	public InviteConfigModel inviteConfig;
	public bool inviteEnabled;
}
