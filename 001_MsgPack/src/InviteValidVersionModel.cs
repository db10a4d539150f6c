using UnityEngine;

public class InviteValidVersionModel : ScriptableObject
{
	public string android;
}
