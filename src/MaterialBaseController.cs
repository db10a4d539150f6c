using UnityEngine;

/// <summary>
/// Holds references for a material entry. It has no behaviour of its own; other code fills in the
/// fields.
/// </summary>
public class MaterialBaseController : MonoBehaviour {
	public UILabel		nameLabel;
	public UILabel		noteLabel;
	public UITexture	materialTexture;
	public MateriaData	materiaData;
	public GameObject	grayOut;
	public GameObject	Hint;
	public UILabel		grayOutReason;

	void Awake () {
	}
	
	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}

	void OnEnable()
	{

	}

	void OnDisable()
	{

	}
}
