using UnityEngine;

public class InviteIdReq : ScriptableObject
{

}
