using UnityEngine;

public class MigrationPasswordReq : ScriptableObject
{

}
