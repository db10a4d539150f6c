using UnityEngine;

/// <summary>
/// Holds evolution material data and label references; it has no behaviour of its own.
/// </summary>
public class EvolutionMaterialBaseController : MonoBehaviour {

	public EvolutionMaterialData materiaData;

    public UILabel nameLabel;
	public UILabel noteLabel;
	public UISprite materialBckground;

    public GameObject Hint;

    // Use this for initialization
    void Awake()
    {
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }
}
