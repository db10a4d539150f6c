using UnityEngine;

public class UserNameReq : ScriptableObject
{

}
