/// <summary>
/// Header of every response: status 0 is success, any other status carries the server's message.
/// </summary>
public class MsgPackDataHeader
{
	public const int STATUS_SUCCESS = 0;
	// The server is under maintenance: the body is a MaintenanceRes.
	public const int STATUS_MAINTENANCE = 503;

	public int status;
	public string errorMessage;

	public bool IsSuccess()
	{
		return status == STATUS_SUCCESS;
	}
}
