/*
 * Holds two MigrationIdModel values, migrationData and migrationLog.
 */
using UnityEngine;

public class MigrationInfoModel : ScriptableObject
{
	public MigrationIdModel migrationData;
	public MigrationIdModel migrationLog;
}
