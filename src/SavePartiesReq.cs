/// <summary>
/// Body of /party/saveParties and /party/saveJointParties.
/// </summary>
public class SavePartiesReq
{
	public PartyModel[] parties;

	public SavePartiesReq(PartyModel[] parties)
	{
		this.parties = parties;
	}
}
