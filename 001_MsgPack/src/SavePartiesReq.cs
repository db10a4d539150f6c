using UnityEngine;

public class SavePartiesReq : ScriptableObject
{

}
