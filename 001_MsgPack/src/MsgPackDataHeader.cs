/// <summary>
/// Header of every response: status 0 is success, any other status carries the server's message.
/// </summary>
public class MsgPackDataHeader
{
	public const int STATUS_SUCCESS = 0;

	public int status;
	public string errorMessage;

	public bool IsSuccess()
	{
		return status == STATUS_SUCCESS;
	}
}
