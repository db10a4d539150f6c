using UnityEngine;

public class UserCommentReq : ScriptableObject
{

}
