using UnityEngine;

/// <summary>
/// The unit picked on a list, read by the detail, enhancement, evolution and image pages.
/// </summary>
public class UnitSelectedModel : ScriptableObject
{
	public GameObject unit;
	public GameObject dotUnit;
	public string senderObjectName;
	public UnitSimpleModel unitModel;
	public UnitSimpleModel unitModelBeforeEvo;
	public UnitMstModel unitMstModel;
	public CollectionDetailModel collectionModel;
	public bool fromSummon;
}
