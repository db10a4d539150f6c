using UnityEngine;

/// <summary>
/// The partner chosen before a battle, kept while the party choice and edit screens are open.
/// </summary>
public class PartyRuntimeModel : ScriptableObject
{
	public int Uid;
	public int UnitDataId;
	public bool ShowPartner;
	public bool isFriend;

	/// <summary>
	/// Returns the stored instance, creating and storing one on first use.
	/// </summary>
	public static PartyRuntimeModel Get()
	{
		var instance = Singleton<DataBase>.Instance.GetModel<PartyRuntimeModel>();
		if (instance == null) {
			instance = CreateInstance<PartyRuntimeModel>();
			Singleton<DataBase>.Instance.SetModel<PartyRuntimeModel>(instance);
		}
		return instance;
	}
}
