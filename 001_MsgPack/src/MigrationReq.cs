using UnityEngine;

public class MigrationReq : ScriptableObject
{

}
