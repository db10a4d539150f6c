/// <summary>
/// Body of /user/saveName.
/// </summary>
public class UserNameReq
{
	public string name;

	public UserNameReq(string name)
	{
		this.name = name;
	}
}
