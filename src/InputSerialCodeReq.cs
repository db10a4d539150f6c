/// <summary>
/// Body of /serial_code/input_serial_code: the event the code is for and the code.
/// </summary>
public class InputSerialCodeReq
{
	public int eventId;
	public string serialCode;

	public InputSerialCodeReq(int eventId, string serialCode)
	{
		this.eventId = eventId;
		this.serialCode = serialCode;
	}
}
