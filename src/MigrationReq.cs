/// <summary>
/// Body of /migration/exec/: the id and password of the data to take over.
/// </summary>
public class MigrationReq
{
	public string migrationId;
	public string password;

	public MigrationReq(string migrationId, string password)
	{
		this.migrationId = migrationId;
		this.password = password;
	}
}
