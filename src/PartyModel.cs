using UnityEngine;

public class PartyModel : ScriptableObject
{
	public int leaderChanged;
	public int partyChanged;
	public int partyDataId;
	public string partyName;
	public PartyUnitModel[] partyUnit;
	public int saveBattle;

	/// <summary>
	/// A working copy whose units are copies too, so edits leave this model as it is.
	/// </summary>
	public PartyModel Clone()
	{
		PartyModel copy = (PartyModel)Instantiate(this);
		if (partyUnit != null)
			copy.partyUnit = System.Array.ConvertAll(partyUnit, u => u == null ? null : (PartyUnitModel)Instantiate(u));
		return copy;
	}
}
