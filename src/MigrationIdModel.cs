using UnityEngine;

/// <summary>
/// A data migration id.
/// </summary>
public class MigrationIdModel : ScriptableObject
{
	public string migrationId;
}
