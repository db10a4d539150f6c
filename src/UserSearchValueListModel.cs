/*
 * Pairs a search value with its label.
 */
using UnityEngine;

public class UserSearchValueListModel : ScriptableObject
{
	public string label;
	public int value;
}
