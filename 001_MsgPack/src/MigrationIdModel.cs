using UnityEngine;

public class MigrationIdModel : ScriptableObject
{
	public string migrationId;
}
