using UnityEngine;

/// <summary>
/// Lowest app version per platform that offers invitations.
/// </summary>
public class InviteValidVersionModel : ScriptableObject
{
	public string android;
}
