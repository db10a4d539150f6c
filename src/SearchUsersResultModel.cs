/*
 * An empty ScriptableObject type that declares no members.
 */
using UnityEngine;

public class SearchUsersResultModel : ScriptableObject
{

}
