using UnityEngine;

public class InputSerialCodeReq : ScriptableObject
{

}
