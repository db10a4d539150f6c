using UnityEngine;

/// <summary>
/// The party slot being edited, handed between the party edit, unit choice and card selection screens.
/// </summary>
public class PartyEditRuntimeModel : ScriptableObject
{
	/// <summary>
	/// Values of editMode; they are also the "from" values of the party edit pretasks.
	/// </summary>
	public static class EditMode
	{
		public const int QuestAssist = 2;
		public const int JointQuestAssist = 3;
	}

	public int editMode;
	public PartyModel CurrentPartyModel;
	public JointPartyModel CurrentJointPartyModel;
	public PartyUnitModel CurrentUnitModel;
	public UnitSimpleModel UnitModel;
	public int SelectPartyIndex;
	public int SelectUnitIndex;
	public bool IsLeader;
	public bool IsLastUnit;
	// Edited parties not yet sent; null when nothing changed.
	public PartyModel[] saveParties;
}
